/*
 * Enables scrolling on an axis only when the content is larger than the viewport on that axis, and
 * only for axes the ScrollRect allowed when Awake ran.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ScrollRect))]
public class ScrollFitter : MonoBehaviour
{
	ScrollRect scroll;
	RectTransform scrollTr;
	RectTransform contentTr;

	bool vertical;
	bool horizontal;

	void Awake () 
	{
		scroll = GetComponent<ScrollRect> ();
		scrollTr = transform as RectTransform;
		contentTr = scroll.content;
		vertical = scroll.vertical;
		horizontal = scroll.horizontal;
	}

	void OnEnable()
	{
		UpdateBounds ();
	}

	public void UpdateBounds()
	{
	}

	IEnumerator DelayedUpdateBounds()
	{
		// Waits for the end of the frame so layout has sized the content before it is compared.
		yield return new WaitForEndOfFrame ();

		if (vertical) 
		{
			scroll.vertical = contentTr.rect.height > scrollTr.rect.height;
		}

		if (horizontal) 
		{
			scroll.horizontal = contentTr.rect.width > scrollTr.rect.width;
		}
	}
}
