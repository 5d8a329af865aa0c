// Stand-in for the Unity engine's LayerMask (UnityEngine): a 32-bit layer mask and the layer names.
// The project's layer table is engine data that is not here: the engine's built-in layers keep their
// numbers, and any other name gets the next free user layer (8 and up) the first time it is asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();
		static int s_NextUserLayer = 8;

		static LayerMask()
		{
			AddLayer(0, "Default");
			AddLayer(1, "TransparentFX");
			AddLayer(2, "Ignore Raycast");
			AddLayer(4, "Water");
			AddLayer(5, "UI");
		}

		static void AddLayer(int layer, string name)
		{
			s_Names[layer] = name;
			s_Layers[name] = layer;
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer)) return layer;
				if (s_NextUserLayer > 31) return -1;
				layer = s_NextUserLayer++;
				AddLayer(layer, layerName);
				return layer;
			}
		}
	}
}
