/*
 * Scrolls the _Detail texture offset of this renderer's own material instance by speed units per
 * second.
 */
using UnityEngine;

public class WeaponUVAnim : MonoBehaviour {
	public Vector2 speed;

	Material material;
	Vector2 currentOffset;

	void Start () {
		material = GetComponent<Renderer>().material;
	}
	
	void Update () {
		currentOffset += speed * Time.deltaTime;

		material.SetTextureOffset("_Detail",currentOffset);
	}
}
