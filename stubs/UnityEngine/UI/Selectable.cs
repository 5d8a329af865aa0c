// Stand-in for the Unity engine's Selectable and ColorBlock (UnityEngine.UI): the base of the interactive UI
// controls; keeps interactable, target graphic, transition and colours.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic { get; set; }

		public Transition transition { get; set; } = Transition.ColorTint;

		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}
	}

	public struct ColorBlock
	{
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
				c.colorMultiplier = 1f;
				return c;
			}
		}
	}
}
