/*
 * Pools FloatingLabel instances under a HUD canvas and can group labels that share a target.
 * GetLabelFromPool reuses any inactive label or instantiates one with its cameras set, and
 * ShowLabel enables it. AddLabelToGroup parents the label under a per-target group, and Update
 * keeps that group over its target each frame. When a grouped label finishes, it is moved back
 * under the manager, so a group holds only running labels.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class that manages floating labels
/// </summary>
public class FloatingLabelManager : MonoBehaviour
{
	static FloatingLabelManager instance;

	public static FloatingLabelManager Instance
	{
		get
		{
			// Finds the scene instance lazily on first access; Awake does not assign it.
			if (instance == null)
			{
				Instance = FindObjectOfType(typeof(FloatingLabelManager)) as FloatingLabelManager;
			}

			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public FloatingLabel floatingLabel;
	public RectTransform labelGroupPrefab;
	public Transform optionalLabelsParent;
	public Vector3 groupTargetOffsets;
	public int maxLabelsPerGroup;

	public Canvas canvas;
	Camera hudCamera;
	List<FloatingLabel> labelsList = new List<FloatingLabel>();
	Dictionary<Transform, RectTransform> labelGroups = new Dictionary<Transform, RectTransform>();
	List<Transform> groupsToRecycle = new List<Transform>();

	void Awake()
	{
		if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
		{
			hudCamera = canvas.worldCamera;
		}

		// Without a screen-space-camera canvas the manager deactivates itself, so it neither pools
		// nor shows labels.
		if (hudCamera == null)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// Groups are positioned only through ScreenResolutionChanger.RtCamera; while it is
		// missing, this frame skips both repositioning and cleanup.
		if (ScreenResolutionChanger.RtCamera == null)
		{
			return;
		}
		if (labelGroups.Count > 0)
		{
			foreach (KeyValuePair<Transform, RectTransform> item in labelGroups)
			{
				Transform targetTransform = item.Key;
				if (targetTransform != null)
				{
					RectTransform groupTransform = item.Value;
					Vector3 worldPoint = ScreenResolutionChanger.RtCamera.WorldToViewportPoint(targetTransform.position + groupTargetOffsets);
					groupTransform.position = ViewportToScreenPoint(worldPoint);
				}
				else
				{
					// Destroyed targets are collected here and removed after the loop, since
					// removing from the dictionary while enumerating it would throw.
					groupsToRecycle.Add(targetTransform);
				}
			}
		}

		if (groupsToRecycle.Count > 0)
		{
			foreach (Transform groupToRemove in groupsToRecycle)
			{
				labelGroups.Remove(groupToRemove);
			}
			groupsToRecycle.Clear();
		}
	}

	public FloatingLabel ShowLabel(string _text, Color _color, Transform _target, float _animTime, bool _group, params Sprite[] _images)
	{
		FloatingLabel label = GetLabelFromPool();

		label.EnableLabel(_text, _color, _target, _animTime, _images);

		if (_group)
		{
			AddLabelToGroup(_target, label);
		}


		return label;
	}

	public FloatingLabel ShowLabel(string _text, Transform _target, float _animTime, bool _group, params Sprite[] _images)
	{
		FloatingLabel label = GetLabelFromPool();

		label.EnableLabel(_text, _target, _animTime, _images);

		if (_group)
		{
			AddLabelToGroup(_target, label);
		}

		return label;
	}

	FloatingLabel GetLabelFromPool()
	{
		for (int i = 0; i < labelsList.Count; i++)
		{
			// Any inactive label is free, because labels deactivate themselves when they finish.
			if (!labelsList[i].gameObject.activeSelf)
			{
				return labelsList[i];
			}
		}

		FloatingLabel newLabel = Instantiate<FloatingLabel>(floatingLabel);
		if (optionalLabelsParent == null)
		{
			newLabel.transform.SetParent(transform, false);
		}
		else
		{
			newLabel.transform.SetParent(optionalLabelsParent, false);
		}
		labelsList.Add(newLabel);

		Camera labelCamera = ScreenResolutionChanger.RtCamera;
			
		if (labelCamera == null)
		{
			labelCamera = Camera.main;
		}

		newLabel.SetCameras(labelCamera, hudCamera);

		return newLabel;
	}

	void AddLabelToGroup(Transform _target, FloatingLabel _label)
	{
		if (labelGroupPrefab == null)
		{
			return;
		}

		RectTransform group = null;

		if (!labelGroups.ContainsKey(_target))
		{
			group = Instantiate<RectTransform>(labelGroupPrefab);
			group.transform.SetParent(this.transform, false);
			group.name = "Label Group " + _target.name;
			labelGroups.Add(_target, group);
		}
		else
		{
			group = labelGroups[_target];
		}

		// A full group first ends its oldest child; ForceFinish fires the finish handler, which
		// moves that label out of the group. Example: with a maximum of 3 and three children, the
		// first is forced out and the new label becomes the third.
		if (group.childCount >= maxLabelsPerGroup)
		{
			group.GetChild(0).GetComponent<FloatingLabel>().ForceFinish();
		}

		_label.InGroup = true;
		_label.transform.SetParent(group, false);
		// The handler unsubscribes itself, so each grouping leaves at most one pending
		// subscription.
		_label.OnAnimationFinished += HandleLabelOnAnimationFinished;
	}

	void HandleLabelOnAnimationFinished(FloatingLabel _label)
	{
		_label.OnAnimationFinished -= HandleLabelOnAnimationFinished;

		_label.transform.SetParent(this.transform, false);
	}

	Vector3 ViewportToScreenPoint(Vector3 _viewport)
	{
		if (hudCamera != null)
		{
			Vector3 ret = hudCamera.ViewportToWorldPoint(_viewport);
			// Unlike the label's own conversion, this flattens z to 0 on the canvas plane.
			ret.z = 0;
			return ret;
		}

		return new Vector3(_viewport.x * Screen.width, _viewport.y * Screen.height, 0);
	}
}
