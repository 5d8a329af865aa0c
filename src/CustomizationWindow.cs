using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tint customization of one fighter: a 3D preview of the fighter beside its colour slots. In shop
/// mode tints are bought; in free mode (used by the tutorial) they are not.
/// </summary>
public class CustomizationWindow : GFFWindow
{
	private const string FIGHTER_THUMBNAIL_CONFIG_ID = "FIGHTER_WINDOW_3D";

	public enum UIMode
	{
		None,
		FreeMode,
		ShopMode
	}

	public delegate void TutorialStageHandler();
	public event TutorialStageHandler OnTutorialStageFinished;

	public CustomizationDetailView detailView;
	public RebornButton resetButton;
	public RebornButton restartButton;
	public List<ColorSlot> colorSlots = new List<ColorSlot>();

	public UIMode Mode { get; set; }

	/// <summary>
	/// The fighter being customized.
	/// </summary>
	public FighterData Fighter { get; private set; }

	/// <summary>
	/// The 3D fighter shown in the preview.
	/// </summary>
	public GameObject FighterGO { get; private set; }

	private string fighterAsyncId = string.Empty;
	private bool waitingTutorialColor;

	/// <summary>
	/// Opens on the fighter; a mode other than None replaces the current one. With _focusHead the
	/// preview starts on the fighter's head.
	/// </summary>
	public void OpenWithFighter(FighterData _fighter, bool _focusHead, UIMode _mode)
	{
		Fighter = _fighter;

		if (_mode != UIMode.None)
		{
			Mode = _mode;
		}

		base.Open();

		if (detailView != null)
		{
			detailView.ActiveModule(this, true);

			if (_focusHead)
			{
				detailView.FocusHead(true);
			}
		}
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);

		waitingTutorialColor = false;
		RemoveFighter();
	}

	public void ToggleResetAndRestartButtons(bool _show)
	{
		if (resetButton != null)
		{
			resetButton.gameObject.SetActive(_show);
		}

		if (restartButton != null)
		{
			restartButton.gameObject.SetActive(_show);
		}
	}

	/// <summary>
	/// Selects the first colour slot and raises OnTutorialStageFinished once a colour is applied
	/// to it.
	/// </summary>
	public void TutorialSelectSlotAndWaitForColorPress()
	{
		if (colorSlots.Count == 0)
			return;

		colorSlots[0].isOn = true;
		waitingTutorialColor = true;
	}

	/// <summary>
	/// Called by a slot that went back to its original tint.
	/// </summary>
	public void OnResetSlot(ColorSlot _slot)
	{
		if (resetButton == null)
			return;

		bool anyModified = false;
		foreach (ColorSlot slot in colorSlots)
		{
			if (slot != _slot && slot.IsModified)
			{
				anyModified = true;
				break;
			}
		}

		resetButton.interactable = anyModified;
	}

	/// <summary>
	/// Loads the fighter's 3D model (once) and renders it at the size of the destination rect.
	/// </summary>
	public void InstantiateAndRenderFighter(FighterData _fighter, RectTransform _renderDestination, Action<GameObject, Texture> _callback)
	{
		ObjectRenderer.Instance.DestroyInstantiatedObject();
		RemoveFighter();

		fighterAsyncId = _fighter.id + "_CUSTOMIZATION";
		bool isAdventureFighter = _fighter.type != FighterTypes.HERO;

		FighterManager.Instance.InstantiateAsyncFighter(fighterAsyncId, _fighter, isAdventureFighter, false, (go, y) =>
		{
			fighterAsyncId = string.Empty;
			FighterGO = go;
			FighterGO.name = _fighter.id;

			ObjectRenderer.Instance.ShowPlane = true;
			Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, _renderDestination);

			OrbitalObject orbitalFighter = FighterGO.AddComponent<OrbitalObject>();
			orbitalFighter.ToggleRotateArroundCenterOfMass();

			Animator fighterAnimator = FighterGO.GetComponent<Animator>();
			if (fighterAnimator != null)
			{
				fighterAnimator.enabled = true;
			}

			// Same camera values as the fighter window, so the preview looks the same.
			Texture texture = ObjectRenderer.Instance.OpenInstantiated(FighterGO, FIGHTER_THUMBNAIL_CONFIG_ID, (int)size.x, (int)size.y, 15, 10, 30);

			_callback.Invoke(FighterGO, texture);
		}, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
	}

	private void Update()
	{
		if (waitingTutorialColor && colorSlots.Count > 0 && colorSlots[0].IsModified)
		{
			waitingTutorialColor = false;

			if (OnTutorialStageFinished != null)
			{
				OnTutorialStageFinished();
			}
		}
	}

	private void RemoveFighter()
	{
		if (!string.IsNullOrEmpty(fighterAsyncId))
		{
			FighterManager.Instance.RemoveAsyncRequest(fighterAsyncId);
			fighterAsyncId = string.Empty;
		}

		if (FighterGO != null)
		{
			Destroy(FighterGO);
		}

		FighterGO = null;
	}
}
