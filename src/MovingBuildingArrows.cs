/*
 * Animates four arrows around a building being moved. Setup builds a single looping tween sequence
 * once and parks the arrows under a holder transform. Attach reparents them to a building, places
 * them outside its footprint and resumes the tween. Detach pauses it and returns the arrows to the
 * holder.
 */
using UnityEngine;

using DG.Tweening;

public class MovingBuildingArrows : MonoBehaviour {

	public Transform[] arrows;
	public float arrowSize = 3.0f; // arrow size in Unity units
    public Vector3 offset = new Vector3(0.0f, 5.0f, 0.0f);
	
	private Building myBuilding;
	private float squareSize;
	private Transform originalTr;
	//prevents tween to be created multiple times
	public void Setup(Transform _transform, float _squareSize)
	{
		// The guard makes Setup run only once, so the sequence is built a single time.
		if(originalTr != null) return;
		
		originalTr = _transform;
		squareSize = _squareSize;
		
		float duration = 0.7f;
		float dist = 1.0f;
		// Tagging the sequence with this lets DOTween.Play and Pause address it by id.
		Sequence sequence = DOTween.Sequence().SetId(this);
		sequence.Insert(0, arrows[0].DOLocalMove(Vector3.left * dist, duration).SetRelative().SetEase(Ease.InOutSine));
		sequence.Insert(0, arrows[1].DOLocalMove(Vector3.forward * dist, duration).SetRelative().SetEase(Ease.InOutSine));
		sequence.Insert(0, arrows[2].DOLocalMove(Vector3.right * dist, duration).SetRelative().SetEase(Ease.InOutSine));
		sequence.Insert(0, arrows[3].DOLocalMove(Vector3.back * dist, duration).SetRelative().SetEase(Ease.InOutSine));
		// Infinite yoyo loops push each arrow outward by dist over 0.7 seconds and back.
		sequence.SetLoops(-1, LoopType.Yoyo);
		
		// stop animation right away
		Detach();
	}
	
	public void Attach(Building _selectedBuilding)
	{
		myBuilding = _selectedBuilding;
		transform.parent = myBuilding.transform;
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(true);
		
		// For example, squareSize 2 and xSize 5 give x = 2, so the left arrow sits at (-5, 5, 0)
		// with arrowSize 3 and the default offset.
		float x = squareSize * myBuilding.xSize / 5.0f;
		float y = squareSize * myBuilding.ySize / 5.0f;
		
		arrows[0].localPosition = (Vector3.left * (x + arrowSize)) + offset;
		arrows[1].localPosition = (Vector3.forward * (y + arrowSize)) + offset;
		arrows[2].localPosition = (Vector3.right * (x + arrowSize)) + offset;
		arrows[3].localPosition = (Vector3.back * (y + arrowSize)) + offset;
		
		DOTween.Play(this);
	}
	
	public void Detach()
	{
		//this is not on the right way, the container of the tween doesn't exist anymore
		//so killing tween while catching erros
		try {
			DOTween.Pause(this);
			transform.parent = originalTr;
			gameObject.SetActive(false);
		}
		catch {}
	}
}
