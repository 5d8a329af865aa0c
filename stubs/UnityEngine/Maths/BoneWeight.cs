// Stand-in for the Unity engine's BoneWeight (UnityEngine): up to four bone influences on one vertex.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct BoneWeight
	{
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}
}
