using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Footprints on the arena floor: fighters report their steps, and the latest ones are kept
/// (oldest dropped first). Also holds the push marks prefab and colour fighters spawn when pushed.
/// </summary>
public class FighterFloorMarksController : MonoBehaviour
{
	public struct Step
	{
		public Vector3 point;
		public Vector3 forward;
		public float size;
	}

	public GameObject pushMarks;

	public Color pushMarksColor = Color.white;

	public int maxSteps = 64;

	private readonly Queue<Step> steps = new Queue<Step>();

	public void SetStep(Vector3 _point, Vector3 _forward, float _size)
	{
		Step step = new Step();
		step.point = _point;
		step.forward = _forward;
		step.size = _size;
		steps.Enqueue(step);

		while (steps.Count > maxSteps)
		{
			steps.Dequeue();
		}
	}
}
