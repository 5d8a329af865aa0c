/*
 * On start, gives the renderer another material's properties but keeps its own main, _MOSE and
 * bump textures; it can also spin the object.
 */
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
			// The copy is taken before overwriting, so the original textures are still readable
			// afterwards.
			Material originalMaterial = new Material(component.material);
			Material rendererMaterial = component.material;
			rendererMaterial.CopyPropertiesFromMaterial(materialToChangeTo);
			rendererMaterial.SetTexture("_MainTex", originalMaterial.GetTexture("_MainTex"));
			rendererMaterial.SetTexture("_MOSE", originalMaterial.GetTexture("_MOSE"));
			rendererMaterial.SetTexture("_BumpMap", originalMaterial.GetTexture("_BumpMap"));
		}
	}

	private void Update()
	{
		if (rotate)
		{
			// Speed is in degrees per second around local up, e.g. 100 turns it 100 degrees each
			// second regardless of frame rate.
			base.transform.Rotate(Vector3.up * Time.deltaTime * rotateSpeed, Space.Self);
		}
	}
}
