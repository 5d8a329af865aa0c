/*
 * Horizontal snapping carousel. While the user drags, any running snap is cancelled and the child
 * nearest the center marker is tracked. On drag end, the content is animated so that this child
 * lands on the center. Each Update clamps the content x to plus or minus half the content width
 * and restyles every ScrollWithSnapItems child. OnScrollIndexChange fires at the start of each
 * snap animation with the target index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;


[RequireComponent(typeof(EventTrigger))]
[RequireComponent(typeof(ScrollRect))]
public class ScrollWithSnap : MonoBehaviour
{
	public bool startingAtIndex=false;
	public int startingIndexAtCenter=0;//Index of Child content at center when Scroll starts

	[SerializeField]
	private bool avoidPreviousItem = false;

	[SerializeField]
	private RectTransform content = null;
	[SerializeField]
	private RectTransform center = null;

	[SerializeField]
	private float timeToAnimation = 0f;
	[SerializeField]
	private AnimationCurve animationCurve = null;

	float maxPosition;
	float minPosition;

	bool isScrollReady;
	bool neddToCalculate;
	bool isDragging;
	int minIndex;
	int previousIndex;

	ScrollWithSnapItems[] childs;

	float[] distance;
	float[] realDistance;


	public delegate void ScrollIndexChange(int _index);
	public event ScrollIndexChange OnScrollIndexChange;

	void Start()
	{
		isScrollReady = false;
		// Children are collected once here, so items added later are neither styled nor snapped
		// to.
		childs = content.GetComponentsInChildren<ScrollWithSnapItems> ();
        
        int numChildren = childs.Length;
 		distance = new float[ numChildren ];
		realDistance = new float[ numChildren ];

		AddScrollListener ();

		SetChildsAppereance ();

		isScrollReady = true;

		if (startingAtIndex)
		{
		GoToPositionInScroll (startingIndexAtCenter);
		}

	}
		
	void Update()
	{
        
		Vector3 tempPosition = content.transform.localPosition;

		// Clamp bounds come from the previous frame because CalculateMaxAndMinimun runs at the end
		// of Update; on the first frame both are 0.
		if (tempPosition.x > maxPosition) 
		{
			content.transform.localPosition = new Vector3 (maxPosition, tempPosition.y);
		} 
		else if (tempPosition.x < minPosition) 
		{
			content.transform.localPosition = new Vector3 (minPosition, tempPosition.y);
		}
              
		if (isDragging) 
		{
			// Cancels any snap animation so the drag controls the position.
			StopAllCoroutines ();
			SetChildsAppereance ();

			CalculateItemsDistance ();
		}

		if (neddToCalculate) 
		{
			neddToCalculate = false;
			float tempPosition2 = 0f;

			tempPosition2 = content.transform.position.x;
			// Adding the child's offset from the center moves it onto the center: with center x
			// 500 and child x 620, realDistance is -120 and the content shifts 120 left.
			tempPosition2 += realDistance[minIndex];
			Snap (tempPosition2);

			SetChildsAppereance ();
		}

        SetChildsAppereance();

        CalculateMaxAndMinimun ();
	}

	//Scroll to indexat the center of ScrollContent.
	public void GoToPositionInScroll(int _index)
	{
		if (!isScrollReady) 
		{
			return;
		}

		CalculateItemsDistance();
		minIndex = _index;

		// Indices past the end are clamped to the last child.
		if (minIndex >= childs.Length) 
		{
			minIndex = childs.Length-1;
		}

		float tempPosition = 0f;
		tempPosition = content.transform.position.x;
		tempPosition += realDistance[minIndex];
		Snap (tempPosition);

	}


	//Snap to a position, visible to the related code. Animation may not be finished (coroutine) yet though.
	void Snap(float _position)
	{
		StartCoroutine (AnimateScroll (_position));
	}

	void CalculateMaxAndMinimun()
	{
		maxPosition = content.GetComponent<RectTransform>().rect.width / 2f;
		minPosition = -maxPosition;
	}


	IEnumerator AnimateScroll(float _position)
	{
		if (OnScrollIndexChange != null) 
		{
			OnScrollIndexChange (minIndex);
		}

		float t = 0f;
		Vector3 initialPosition = content.transform.position;
		Vector3 newPosition = new Vector3 (_position, content.transform.position.y, content.transform.position.z);

		while (t < 1f) 
		{
			content.transform.position = Vector3.LerpUnclamped(initialPosition, newPosition, animationCurve.Evaluate(t));
			// Progress advances by deltaTime / timeToAnimation, so 0.5 s at 60 fps takes about 30
			// frames; the curve value is applied unclamped, so curves may overshoot before the
			// exact final position is set.
			t += Time.deltaTime/timeToAnimation;

			yield return null;
		}

		previousIndex = minIndex;

		content.transform.position = newPosition;

		SetChildsAppereance ();
	}

	void SetChildsAppereance()
	{
		for (int i = 0; i < childs.Length; i++) 
		{
			childs [i].SetAppereance ();
		}
	}

	void AddScrollListener()
	{
		EventTrigger tempTrigger = GetComponent<EventTrigger> ();

		EventTrigger.Entry dragStart = new EventTrigger.Entry ();
		// Drag fires on every pointer movement while dragging, so isDragging is set repeatedly.
		dragStart.eventID = EventTriggerType.Drag;
		dragStart.callback.AddListener ((data) => { OnStartDrag ((PointerEventData)data); });
		tempTrigger.triggers.Add (dragStart);

		EventTrigger.Entry dragEnd = new EventTrigger.Entry ();
		dragEnd.eventID = EventTriggerType.EndDrag;
		dragEnd.callback.AddListener ((data) => { OnStopDraging ((PointerEventData)data); });
		tempTrigger.triggers.Add (dragEnd);
	}

	//Here calculates all th child distance from the center.
	void CalculateItemsDistance()
	{
	    
		for (int i = 0; i < distance.Length; i++) 
		{
			distance [i] = Mathf.Abs(center.transform.position.x - childs[i].transform.position.x);
			realDistance[i] = (center.transform.position.x - childs[i].transform.position.x);
		}
		float tempMinDistance = 0f;

		tempMinDistance = Mathf.Min (distance);
		if (avoidPreviousItem) 
		{
			// When the nearest child is the previous one, it is masked with MaxValue so the next
			// nearest is chosen, forcing a move of at least one item.
			if (tempMinDistance == distance [previousIndex]) 
			{
				distance[previousIndex] = float.MaxValue;
			}
			tempMinDistance = Mathf.Min (distance);
		}

		// On equal distances, the highest matching index wins.
		for (int i = 0; i < childs.Length; i++) 
		{
			if (tempMinDistance == distance [i]) 
			{
				minIndex = i;
			}
		}
	}

	void OnStartDrag(PointerEventData _data)
	{
		isDragging = true;
	}

	void OnStopDraging(PointerEventData _data)
	{
		isDragging = false;
		neddToCalculate = true;
	}
}
