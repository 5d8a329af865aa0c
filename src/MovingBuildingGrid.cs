/*
 * Draws a rectangular placement grid of four lines and a bottom sprite under a building being
 * moved, tinted by whether the spot is free. Setup scales per-unit distances once and records the
 * holder transform. Attach reparents and sizes the grid for a footprint and resets the colour.
 * SetAvailablePlace recolours it and Detach parks it.
 */
using UnityEngine;

public class MovingBuildingGrid : MonoBehaviour
{
	//grid lines
	public SpriteRenderer line0;
	public SpriteRenderer line1;
	public SpriteRenderer line2;
	public SpriteRenderer line3;
	
	public Transform bottom;

	//does color of bottom of the grid change when the selected position is not available
	public bool tintBottom;
	
	//unit are bigger in city scenes, original values at 0.5, created for bedroom
	private float DISTANCE_PER_UNIT = 0.5f;
	private float SIZE_PER_UNIT = 3.125f;
	
	//colors
	public Color notAvailableColor = Color.red;
	
	//class managing
	private Transform originalTr;
	private bool isAvailable = true;
	private Color originalColor;
	
	public void Setup(Transform _transform, float _gridSquareSize)
	{
		// Runs once; repeated calls would otherwise multiply the unit constants again.
		if(originalTr != null) return;
		
		//change distance and size according to grid
		DISTANCE_PER_UNIT *= _gridSquareSize;
		// For example, a grid square size of 2 gives 1.0 distance and 6.25 size per unit.
		SIZE_PER_UNIT *= _gridSquareSize;
		
		originalTr = _transform;
		// Setup overwrites originalColor, so a colour given to SetOriginalColor before Setup is
		// lost.
		originalColor = Color.green;
		
		Detach();
	}
	
	public void Attach(Transform _parent, int _xSize, int _ySize)
	{
		gameObject.SetActive(true);
		
		transform.parent = _parent;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		
		//line position
		Vector3 pos = new Vector3(0.0f, 0.0f, _ySize * DISTANCE_PER_UNIT);
		// With xSize 3, ySize 2 and the scaled values above, line0 and line3 sit at z = ±2 and
		// line1 and line2 at x = ±3. The lines are 18.75 and 12.5 long, and the bottom is 18.75 by
		// 12.5.
		line0.transform.localPosition = pos;
		line3.transform.localPosition = -pos;

		pos = new Vector3(_xSize * DISTANCE_PER_UNIT, 0.0f, 0.0f);
		line1.transform.localPosition = pos;
		line2.transform.localPosition = -pos;
		
		//lines dimensions
		float x = (float)_xSize * SIZE_PER_UNIT;
		float y = (float)_ySize * SIZE_PER_UNIT;
		Vector3 lineSize = new Vector3(x, 0.3f, 1f);
		line0.transform.localScale = lineSize;
		line3.transform.localScale = lineSize;
		
		lineSize = new Vector3(y, 0.3f, 1f);
		line1.transform.localScale = lineSize;
		line2.transform.localScale = lineSize;
		
		//bottom
		bottom.transform.localScale = new Vector3(x, y, 1f);
		
		//default to available
		SetAvailablePlace(true, true);
	}
	
	public void Detach()
	{
		transform.parent = originalTr;
		gameObject.SetActive(false);
	}
	
	public void SetAvailablePlace(bool _isAvailable, bool _forced = false)
	{
		// Repeated calls with the same state skip repainting unless forced.
		if(isAvailable == _isAvailable && !_forced) return;
		
		isAvailable = _isAvailable;
		
		Color c = isAvailable ? originalColor : notAvailableColor;
		
		line0.color = c;
		line1.color = c;
		line2.color = c;
		line3.color = c;

		//change bottom color
		if (tintBottom)
		{
			SpriteRenderer bottomRenderer = bottom.GetComponent<SpriteRenderer>();
			Color currentColor = bottomRenderer.color;
			float currentAlpha = currentColor.a;
			
			currentColor = c;
			// The bottom keeps its own alpha; only its RGB follows the line colour.
			currentColor.a = currentAlpha;
			bottomRenderer.color = currentColor;
		}
	}

	public void SetOriginalColor(Color _newColor)
	{
		// The new colour shows only after the next change or forced call to SetAvailablePlace.
		originalColor = _newColor;
	}
}
