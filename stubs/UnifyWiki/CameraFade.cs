// Stand-in for the public CameraFade script (CameraFade): a full-screen overlay colour on the camera. It keeps the
// overlay colour and fades it to the new colour over the given time on the frame loop; nothing is drawn.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	Color currentColor = new Color(0f, 0f, 0f, 0f);
	Color fromColor = new Color(0f, 0f, 0f, 0f);
	Color targetColor = new Color(0f, 0f, 0f, 0f);
	float fadeDuration;
	float fadeElapsed;
	bool fading;

	public void SetScreenOverlayColor(Color newScreenOverlayColor)
	{
		currentColor = newScreenOverlayColor;
		targetColor = newScreenOverlayColor;
		fading = false;
	}

	public void StartFade(Color newScreenOverlayColor, float fadeDuration)
	{
		if (fadeDuration <= 0f)
		{
			SetScreenOverlayColor(newScreenOverlayColor);
			return;
		}
		fromColor = currentColor;
		targetColor = newScreenOverlayColor;
		this.fadeDuration = fadeDuration;
		fadeElapsed = 0f;
		fading = true;
	}

	void Update()
	{
		if (!fading)
		{
			return;
		}
		fadeElapsed += Time.deltaTime;
		float t = fadeElapsed >= fadeDuration ? 1f : fadeElapsed / fadeDuration;
		currentColor = new Color(
			fromColor.r + (targetColor.r - fromColor.r) * t,
			fromColor.g + (targetColor.g - fromColor.g) * t,
			fromColor.b + (targetColor.b - fromColor.b) * t,
			fromColor.a + (targetColor.a - fromColor.a) * t);
		if (t >= 1f)
		{
			fading = false;
		}
	}
}
