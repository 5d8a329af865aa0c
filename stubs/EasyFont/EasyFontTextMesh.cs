// Stand-in for Easy Font's text mesh (EasyFontTextMesh): keeps its text and alpha; draws nothing.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	[SerializeField]
	string text = string.Empty;

	[SerializeField]
	float alpha = 1f;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void ChangeAlpha(float newAlpha)
	{
		alpha = newAlpha;
	}
}
