// Stand-in for Camera Path Animator (CameraPathAnimator, CameraPath): paths are not flown here. Play ends the animation
// at once: it raises AnimationFinishedEvent and then, as the real animator does with linked paths, plays the animator of
// the path's nextPath. Custom path events are never raised.
using UnityEngine;

public class CameraPath : MonoBehaviour
{
	/// <summary>The path played after this one, or null.</summary>
	public CameraPath nextPath;
}

public class CameraPathAnimator : MonoBehaviour
{
	public delegate void AnimationFinishedEventHandler();
	public delegate void AnimationCustomEventHandler(string eventName);

	public event AnimationFinishedEventHandler AnimationFinishedEvent;
	public event AnimationCustomEventHandler AnimationCustomEvent;

	/// <summary>The object moved along the path.</summary>
	public Transform animationObject;

	public void Play()
	{
		if (AnimationFinishedEvent != null)
		{
			AnimationFinishedEvent();
		}
		CameraPath path = GetComponent<CameraPath>();
		if (path != null && path.nextPath != null)
		{
			CameraPathAnimator next = path.nextPath.GetComponent<CameraPathAnimator>();
			if (next != null)
			{
				next.Play();
			}
		}
	}
}
