/*
 * Shows a floating button over a city obstacle that offers to remove it for its cost. Clicks open
 * a buy window, and a paid purchase asks CityManager to remove the obstacle and closes the button.
 * Opening and closing both push the shared next-click time 0.25 seconds ahead.
 */
using UnityEngine;

public class ObstacleSelectedButtons : GFFUIFloat
{
	//messages
	public string buyTitleKey;
	public string buyMessageKey;

	
	public UnityEngine.UI.Image resourceIcon;
	
	private RebornButton btn;
	private CityObstacle obstacle;

	protected override void Awake ()
	{
		// The button is fetched in Awake, which Unity runs before OnEnable subscribes to it.
		btn = GetComponent<RebornButton>();
		base.Awake ();
	}
	
	private void OnEnable()
	{
		btn.OnClickEvent += RemoveObstacleHandler;
	}
	
	private void OnDisable()
	{
		btn.OnClickEvent -= RemoveObstacleHandler;
	}
	
	public override void Open(Transform _obstacle)
	{
		base.Open (_obstacle);
		// Pushing NextClick forward ignores clicks arriving within 0.25 seconds of opening.
		GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
		
		// A null target still goes through base.Open before the button closes.
		if (_obstacle == null)
		{
			Close();
			return;
		}
		
		gameObject.SetActive(true);

		obstacle = _obstacle.GetComponent<CityObstacle>();
	}
	
	public override void Close()
	{
		gameObject.SetActive(false);
		GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
	}
	
	public void RemoveObstacleHandler(GameObject _source)
	{
		GFFBuySellWindow.Instance.Open(RebornLocalization.Get(buyTitleKey), RebornLocalization.Get(buyMessageKey), "Remove Obstacle", obstacle.cost, BoughAction);
	}
	
	private void BoughAction (bool _paid, int _hardCoins)
	{
		if (_paid)
		{
			// The hard coins reported by the buy window are passed on to the removal.
			CityManager.Instance.RemoveObstacle(obstacle, _hardCoins);
			Close();
		}
	}
}
