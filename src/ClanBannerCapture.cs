/*
 * Renders a UIClanBanner through a camera into the camera's target texture. Each capture stops any
 * running capture and starts a new coroutine. With banner data, the camera is enabled for exactly
 * one frame. With empty data, the camera stays off and the target is cleared to transparent at the
 * end of two consecutive frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClanBannerCapture : MonoBehaviour
{
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private UIClanBanner banner;

	private IEnumerator coroutine;

	private string bannerBase64 = string.Empty;

	public void SetDataAndCapture(string data)
	{
		bannerBase64 = data;
		banner.RefreshContent(data, 0);
		Capture();
	}

	public void SetDataAndCapture(ClanBanner data)
	{
		bannerBase64 = data.ToBase64();
		banner.RefreshContent(data, 0);
		Capture();
	}

	public void Capture()
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		coroutine = CaptureCoroutine();
		StartCoroutine(coroutine);
	}

	private IEnumerator CaptureCoroutine()
	{
		if (!string.IsNullOrEmpty(bannerBase64))
		{
			cam.enabled = true;
			yield return new WaitForEndOfFrame();
			cam.enabled = false;
			yield break;
		}
		cam.enabled = false;
		yield return new WaitForEndOfFrame();
		ClearTexture();
		yield return new WaitForEndOfFrame();
		ClearTexture();
	}

	private void ClearTexture()
	{
		// A single transparent pixel is stretched over the whole target by the blit.
		Texture2D texture2D = new Texture2D(1, 1, TextureFormat.ARGB32, mipChain: false);
		texture2D.SetPixels(new Color[1]
		{
			new Color32(0, 0, 0, 0)
		});
		texture2D.Apply();
		Graphics.Blit(texture2D, cam.targetTexture);
		Object.Destroy(texture2D);
	}
}
