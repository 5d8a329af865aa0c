/*
 * Base for UI windows that share one static stack of open full-screen windows. Opening a stacked
 * window hides the one beneath it, or turns the city camera off if it is the first. Closing pops
 * the stack and reopens the window below through OpenFromStack, or turns the camera back on when
 * the stack empties. Pop-ups and windows with a parentWindow stay off the stack, and a child
 * closes when its parent raises OnClose. OnEnable uses the stack that Open creates, so a window
 * must be opened before any is enabled.
 */
using Reborn.Geometry;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DG.Tweening;

using GeneraUI;

public abstract class GFFWindow : MonoBehaviour
{
	public delegate void OnCloseHandler();

	public event OnCloseHandler OnClose;
	public event OnCloseHandler OnOpen;

	public GameObject background;
	public RebornButton closeButton;

	[HideInInspector]
	public GFFWindow parentWindow;
	public bool popUpWindow;

	protected GameObject instancedBackground;

	/// <summary>
	/// Shared by every window; it holds only parentless, non-pop-up windows, with the visible one
	/// on top.
	/// </summary>
	private static Stack<GFFWindow> openedWindowsStack;

	/// <summary>
	/// Hide sets this so OnDisable leaves the window on the stack and OnEnable does not push it
	/// again when it is reopened; Close clears it.
	/// </summary>
	protected bool hidden = false;

	[SerializeField]
	private bool m_lowFrameRate = true;

	[SerializeField]
	protected bool closeIfBackgroundIsClicked = true;

	public static event System.Action OnWindowsOpen = null;
	public static event System.Action OnWindowsClose = null;

	public bool IsOpened { get; protected set; }
	public bool IsClosing { get; protected set; }

	private bool m_mouseDown = false;

	/// <summary>
	/// Set while CloseAll runs; it stops OnDisable from reopening the window below each one it
	/// closes.
	/// </summary>
	public static bool closingAll = false;

	protected virtual void Awake()
	{
		gameObject.SetActive(false);

		if (background != null && instancedBackground == null)
		{
			instancedBackground = Instantiate(background);

			instancedBackground.GetComponent<RebornButton>().OnClickEvent += HandleBackgroundClicked;
			instancedBackground.transform.SetParent(transform, false);
			instancedBackground.transform.localPosition = Vector3.zero;

			// Moves the first child to the end childCount-1 times, so the background, added last,
			// becomes the first child and draws behind the content. For example, [A, B, BG]
			// becomes [B, BG, A] and then [BG, A, B].
			for (int i = 0; i < transform.childCount - 1; i++)
			{
				Transform child = transform.GetChild(0);
				child.SetParent(null, false);
				child.SetParent(transform, false);
			}
		}
	}

	public virtual void Open()
	{
		GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;

		if (GFFWindow.openedWindowsStack == null)
			GFFWindow.openedWindowsStack = new Stack<GFFWindow>();

		if (instancedBackground != null && !popUpWindow)
		{
			RenderTextureBackground renderTB = instancedBackground.GetComponent<RenderTextureBackground>();

			if (renderTB != null)
			{
				Texture currentTex = null;

				// The new window's render-texture background receives the texture of the window
				// currently on top, or null when the stack is empty.
				if (GFFWindow.openedWindowsStack.Count > 0)
				{
					GFFWindow peekWindow = GFFWindow.openedWindowsStack.Peek();

					if (peekWindow.instancedBackground != null)
					{
						RenderTextureBackground peekParentRenderTB = peekWindow.instancedBackground.GetComponent<RenderTextureBackground>();

						if (peekParentRenderTB != null)
						{
							currentTex = peekParentRenderTB.imageRT.texture;
						}
					}
				}

				if (OnWindowsOpen != null)
					OnWindowsOpen();

				if(!IsClosing) 
				gameObject.SetActive(true);

				renderTB.WindowOpened(currentTex);
			}
			else
			{
				if (OnWindowsOpen != null)
					OnWindowsOpen();

				gameObject.SetActive(true);
			}			
		}
		else 
		{
			if (OnWindowsOpen != null)
				OnWindowsOpen();

			gameObject.SetActive(true);

			if (instancedBackground != null)
			{
				RenderTextureBackground renderTB = instancedBackground.GetComponent<RenderTextureBackground>();

				if (renderTB != null && renderTB.imageRT != null)
				{
					// Pop-ups get a half-transparent black overlay with no material instead of a
					// render texture.
					renderTB.imageRT.color = new Color(0, 0, 0, 0.5f);
					renderTB.imageRT.material = null;
				}
			}
		}
		
		if (m_lowFrameRate)
		{
			BatterySaving.Mode = BatterySaving.FrameRateMode.Low;
		}

		if (OnOpen != null)
		{
			OnOpen();
		}
	}

	protected virtual void OpenFromStack()
	{
		Open();
	}

	public virtual void Close(bool _withAnimation = true)
	{
		GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
		hidden = false;		

		IsClosing = true;

		if (GFFWindow.OnWindowsClose != null)
			GFFWindow.OnWindowsClose();

		// OnClose fires while the window is still active, so child windows close before their
		// parent is deactivated.
		if (OnClose != null) {
			OnClose ();
		}

		// Both branches deactivate the window at once, so OnDisable pops the stack here, before
		// the frame-rate mode is reset.
		if (_withAnimation) CloseTweenFinished (); else
			CloseTweenFinished (); // EJEMPLO : NO SE ANIMA.

		if (m_lowFrameRate)
		{
			BatterySaving.Mode = BatterySaving.FrameRateMode.None;
		}
	}

	public static void CloseAll(GFFWindow _exceptThisOne = null) {
		bool closeWithAnim = true;
		closingAll = true;
		// Each pass relies on OnDisable popping the top. A null top window is dropped; an excluded or
		// closing one is set aside and pushed back once the loop ends. The windows below a skipped
		// one are hidden, so they take the forced close.
		Stack<GFFWindow> skippedWindows = new Stack<GFFWindow>();
		for (int i = (GFFWindow.openedWindowsStack==null?0:GFFWindow.openedWindowsStack.Count); i > 0; i--)
		{
			GFFWindow gffWindow = GFFWindow.openedWindowsStack.Peek();

			if (gffWindow == null) { GFFWindow.openedWindowsStack.Pop(); closeWithAnim = false; continue; }

			if (gffWindow == _exceptThisOne || gffWindow.IsClosing) { skippedWindows.Push(GFFWindow.openedWindowsStack.Pop()); closeWithAnim = false; continue; }

			if (closeWithAnim)
			{
				closeWithAnim = false;
				gffWindow.Close(true);
			}
			else
			{
				// SetActive(false) on an already inactive window fires no OnDisable. IsOpened is
				// therefore forced back to true and OnDisable is called directly. Close has just
				// cleared hidden, so the pop branch runs. For [W1, W2, W3] with W3 on top, W3
				// closes normally, W2 and W1 are popped this way, and the camera returns as W1
				// goes.
				gffWindow.Close(false);
				gffWindow.IsOpened = true;
				gffWindow.OnDisable();
			}
		}
		if (skippedWindows.Count > 0)
		{
			// Windows set aside remain stacked, so the city camera stays off.
			CameraBehaviour cameraBehaviour = CameraBehaviour.Instance;

			if (cameraBehaviour != null)
			{
				cameraBehaviour.ToggleCamera(false);
			}

			// Popping from the side stack puts the set-aside windows back in their original order.
			while (skippedWindows.Count > 0)
				GFFWindow.openedWindowsStack.Push(skippedWindows.Pop());
		}
		closingAll = false;
	}

	private void Hide()
	{
		hidden = true;

		CloseTweenFinished();
	}

	private void CloseTweenFinished()
	{
		gameObject.SetActive(false);
		IsClosing = false;
	}

	protected virtual void OnEnable()
	{
		if (IsOpened == false)
		{
			IsOpened = true;

			if (parentWindow != null)
			{
				parentWindow.OnClose += HandleParentOnClose;
			}

			if (closeButton != null)
			{
				closeButton.OnClickEvent += CloseHandler;
			}

			// The first stacked window turns the camera off; any later one hides the current top,
			// which stays on the stack below it.
			if (hidden == false && parentWindow == null && !popUpWindow)
			{
				if (openedWindowsStack.Count == 0)
				{
					CameraBehaviour cameraBehaviour = CameraBehaviour.Instance;

					if (cameraBehaviour != null)
					{
						cameraBehaviour.ToggleCamera(false);
					}
				}
				else
				{
					openedWindowsStack.Peek().Hide();
				}

				openedWindowsStack.Push(this);
			}
		}
	}

	protected virtual void HandleBackgroundClicked(GameObject _source)
	{
		if (closeIfBackgroundIsClicked)
		{
			// A background click closes every stacked window, not only this one, except windows
			// already closing or excluded.
			CloseAll(null);
		}
	}

	private void CloseHandler(GameObject _source)
	{
		Close(true);
	}

	protected virtual void OnDisable()
	{
		if (IsOpened == true)
		{
			IsOpened = false;

			if (parentWindow != null)
			{
				parentWindow.OnClose -= HandleParentOnClose;
			}

			if (closeButton != null)
			{
				closeButton.OnClickEvent -= CloseHandler;
			}

			if (hidden == false && parentWindow == null) 
			{
				if (GFFWindow.openedWindowsStack == null)
					return;

				if (popUpWindow == false)
				{
					// A count of 1 means this pop empties the stack, so the city camera is turned
					// back on first.
					if (openedWindowsStack.Count == 1)
					{
						CameraBehaviour cameraBehaviour = CameraBehaviour.Instance;

						if (cameraBehaviour != null)
						{
							cameraBehaviour.ToggleCamera(true);
						}
					}
			
					GFFWindow topStack = openedWindowsStack.Pop();

					if (topStack == null)
						return;

					// If windows remain, the new top is reopened unless CloseAll is running; if
					// none remain, the popped window's render-texture background is turned off.
					if (openedWindowsStack.Count > 0)
					{
						if (!closingAll)
							openedWindowsStack.Peek().OpenFromStack();
					}
					else if (topStack.instancedBackground != null)
					{
						RenderTextureBackground instance = topStack.instancedBackground.GetComponent<RenderTextureBackground>();

						if (instance != null)
						{
							instance.DisableRenderTexture();
						}
					}
				}
			}
		}
	}

	public static int GetOpenedWindows()
	{
		int res = 0;

		if (openedWindowsStack == null)
			res = 0;
		else
			res = openedWindowsStack.Count;

		return res;
	}

	public static GFFWindow GetCurrentOpenedWindow()
	{
		GFFWindow res = null;

		if (openedWindowsStack != null && openedWindowsStack.Count > 0)
		{
			res = openedWindowsStack.Peek();
		}
		return res;
	}

	private void HandleParentOnClose()
	{
		Close(false);
	}

	public void ToggleCloseIfBackgroundClicked(bool _toggle)
	{
		closeIfBackgroundIsClicked = _toggle;
	}

	/// <summary>
	/// Empties the shared stack and clears closingAll without closing or deactivating any window.
	/// </summary>
	public static void Reset()
	{
		if (openedWindowsStack != null)
			openedWindowsStack.Clear();
		GFFWindow.closingAll = false;
	}
}
