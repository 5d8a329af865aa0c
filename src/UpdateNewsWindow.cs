/*
 * Update-news window. Awake stores the last awakened instance statically for
 * OpenAutomaticallyIfNeeded. That method opens the window once per id by saving the id in the user
 * save game. Open slides the content in, loads the news image on demand and hooks the more-info
 * button. Close drops the image and unhooks the button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpdateNewsWindow : GFFWindow
{
	public string id = string.Empty;

	public RectTransform content;

	public RebornButton moreInfo;

	public string moreInfoUrl;

	public Image m_newsImage;

	public string m_newsImagePath = "HeroesFullBody/Xena";

	private static UpdateNewsWindow instance;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	public static void OpenAutomaticallyIfNeeded()
	{
		if (!(instance == null) && !(GameFSM.userSaveGame.currentUpdateNewsWindowId == instance.id))
		{
			// This id also needs Xena to be available. The id is not saved when skipped, so a
			// later call can still open it.
			if (instance.id == "280News" && !GameFSM.gameData.isXenaAvailable)
			{
				return;
			}
			GameFSM.userSaveGame.currentUpdateNewsWindowId = instance.id;
			instance.Open();
		}
	}

	public override void Open()
	{
		base.Open();
		// From() starts the content 1000 units below and moves it to its current position.
		content.DOLocalMove(Vector3.down * 1000f, 0.8f, false).From();
		if (m_newsImage.sprite == null && !string.IsNullOrEmpty(m_newsImagePath))
		{
			m_newsImage.sprite = Resources.Load<Sprite>(m_newsImagePath);
			if (m_newsImage.sprite != null)
			{
				m_newsImage.enabled = true;
			}
		}
		// Close removes this handler, so every Open must be matched by a Close or handlers pile
		// up.
		moreInfo.OnClickEvent += MoreInfo_OnClickEvent;
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
		// The sprite is only released when a path exists, meaning it could be reloaded on the next
		// Open.
		if (m_newsImage.sprite != null && !string.IsNullOrEmpty(m_newsImagePath))
		{
			m_newsImage.sprite = null;
			Resources.UnloadUnusedAssets();
		}
		moreInfo.OnClickEvent -= MoreInfo_OnClickEvent;
	}

	private void MoreInfo_OnClickEvent(GameObject _source)
	{
		Application.OpenURL(moreInfoUrl);
	}
}
