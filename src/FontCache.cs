/*
 * Fills font glyph caches at startup. For each font, Awake builds a rich-text string with the
 * requested characters at every size from 8 to 30, plus the digits, plus and minus at the three
 * big sizes. It puts that string into a temporary Text under this object, and DelayedDisable
 * destroys those objects at the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class FontCache : MonoBehaviour
{
	private const string k_requestedChars =
		            "QWERTYUIOPASDFGHJKLÑZXCVBNM" +
		            ";:_*1234567890'¡!·$%&/()=?¿" +
		            "qwertyuiopasdfghjklñzxcvbnm+-";

	private const string k_numbersOnly = "1234567890+-";

	private const int k_minSize = 8;
	private const int k_maxSize = 30;

	private int[] m_bigFonts = {39, 42, 67};

	public Font[] fonts;

	void Awake()
	{
		var strBuilder = new StringBuilder(5000);
		var removeList = new List<GameObject>(fonts.Length);
		for (int fIdx = 0; fIdx < fonts.Length; ++fIdx)
		{
			var fVal = fonts[fIdx];
			// Inclusive range, so 23 sizes per font.
			for (int i = k_minSize; i <= k_maxSize; i++)
			{
				strBuilder.Append("<size=");
				strBuilder.Append(i);
				strBuilder.Append(">");
				strBuilder.Append(k_requestedChars);
				strBuilder.Append("</size>");
			}

			for (int i = 0; i < m_bigFonts.Length; ++i)
			{
				strBuilder.Append("<size=");
				strBuilder.Append(m_bigFonts[i]);
				strBuilder.Append(">");
				strBuilder.Append(k_numbersOnly);
				strBuilder.Append("</size>");
			}

			var go = new GameObject("Cache Text");
			go.transform.parent = transform;
			var textGO = go.AddComponent<Text>();
			textGO.supportRichText = true;
			textGO.text = strBuilder.ToString();
			textGO.font = fVal;
			removeList.Add(go);
		}
		StartCoroutine(DelayedDisable(removeList));
	}

	IEnumerator DelayedDisable(List<GameObject> _list)
	{
		// Waiting for the end of the frame lets the texts exist through one rendered frame before
		// they are destroyed.
		yield return new WaitForEndOfFrame();
		for (int j = 0; j < _list.Count; j++)
		{
			Destroy(_list[j]);
		}
		_list.Clear();
	}
}
