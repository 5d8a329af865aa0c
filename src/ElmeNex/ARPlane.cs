/*
 * Shows one detected plane anchor: the object is placed at the anchor's transform, and a sprite
 * with a collider is sized to the anchor's extent and offset by its center. An optional texture is
 * scaled by the extent relative to planeSize. Select and Unselect switch the sprite between
 * selectionColor and the color it had in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
 using UnityEngine.XR.iOS;


namespace ElmeNex {

	public class ARPlane : MonoBehaviour 
	{

		public SpriteRenderer planeSprite;

		public Transform planeTexture;
		private BoxCollider boxCollider;

		public Color selectionColor;

		private Color originalColor;

		public float planeSize =1;

		public ARPlaneAnchor AnchorData;

		private void Awake()
		{
			// The BoxCollider must be on the sprite's object, because SetAnchorData resizes it.
			boxCollider = planeSprite.GetComponent<BoxCollider>();
			this.originalColor = this.planeSprite.color;
		}

		private void OnDestroy()
		{
			
		}

		public void SetLayerRecursively(Transform _who, int _layer)
		{
			_who.gameObject.layer = _layer;

			// GetComponentsInChildren includes _who itself, which is skipped here.
			foreach (Transform child in _who.GetComponentsInChildren<Transform>())
			{
				if (child == _who.transform)
				{ 
					continue;
				}

				this.SetLayerRecursively(child, _layer);
			}
		}

		public void SetAnchorData(ARPlaneAnchor _anchorData)
		{
			
			this.AnchorData = _anchorData;

			this.transform.position = UnityARMatrixOps.GetPosition(this.AnchorData.transform);
			this.transform.rotation = UnityARMatrixOps.GetRotation(this.AnchorData.transform);

			var plane = this.planeSprite.transform;

			// Extent x and z set the sprite's width and height; the collider gets a depth of 0.01.
			this.planeSprite.size = new Vector2(this.AnchorData.extent.x, this.AnchorData.extent.z);
			this.boxCollider.size = new Vector3(this.AnchorData.extent.x, this.AnchorData.extent.z, 0.01f);

			// The center's z is negated for the sprite's local offset; the texture gets the same
			// offset.
			var position = new Vector3(this.AnchorData.center.x, this.AnchorData.center.y, -this.AnchorData.center.z);
			plane.localPosition = position;

			if (planeTexture != null)
			{ 
				// Example: extent.x of 2 with planeSize 0.5 gives an x scale of 4; planeSize must
				// not be 0.
				planeTexture.transform.localScale = new Vector3(this.AnchorData.extent.x / this.planeSize, 1, this.AnchorData.extent.z / this.planeSize);
				planeTexture.transform.localPosition = position;
				this.Animate();
			}
		}

		public void Select()
		{
			this.planeSprite.color = this.selectionColor;
		}

		public void Unselect()
		{
			this.planeSprite.color = this.originalColor;
		}

		public void Remove()
		{
			// Destroys the whole object; the caller removes the dictionary entry.
			Destroy(this.gameObject);
		}

		public void Toggle(bool _toggle)
		{
			this.gameObject.SetActive(_toggle);
		}

		public void Animate()
		{
			if (planeTexture != null)
			{
			}
		}


	}
}
