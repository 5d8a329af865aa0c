using UnityEngine;

public class WeaponShowForWhatsNew : MonoBehaviour
{
	public Material materialToChangeTo;

	public bool rotate;

	public float rotateSpeed = 100f;

	private void Start()
	{
		Renderer component = GetComponent<Renderer>();
		if (component != null)
		{
			// Keeps the original textures, copies the other material settings from the given
			// material, then puts the three textures back.
			Material material = new Material(component.material);
			Material material2 = component.material;
			material2.CopyPropertiesFromMaterial(materialToChangeTo);
			material2.SetTexture("_MainTex", material.GetTexture("_MainTex"));
			material2.SetTexture("_MOSE", material.GetTexture("_MOSE"));
			material2.SetTexture("_BumpMap", material.GetTexture("_BumpMap"));
		}
	}

	private void Update()
	{
		if (rotate)
		{
			base.transform.Rotate(Vector3.up * Time.deltaTime * rotateSpeed, Space.Self);
		}
	}
}
