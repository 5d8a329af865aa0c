/*
 * Once at Start, scatters bloodSplatQuantity splat prefabs picked at random, each placed within a
 * unit sphere of this object but pinned to height 0.05.
 */
using UnityEngine;

public class BloodSplat : MonoBehaviour
{
	public GameObject[] bloodSplat;
	public MinMax sizeVariation;
	public int bloodSplatQuantity;
	// Use this for initialization
	void Start ()
	{
		for (int i=0;i<bloodSplatQuantity;i++){
			Vector3 position = transform.position+ Random.insideUnitSphere;
			position.y = 0.05f;
			// Faces each splat along world up so it lies flat, then gives it a random spin of 0 to
			// 360 degrees and a random scale.
			Quaternion rotation = Quaternion.LookRotation (Vector3.up) * Quaternion.AngleAxis (Random.Range (0, 360), Vector3.forward);
			GameObject temp= Instantiate (bloodSplat [Random.Range (0, bloodSplat.Length)],position,rotation);
			temp.transform.localScale = temp.transform.localScale*Random.Range (sizeVariation.min, sizeVariation.max);
		}		
	}
}
