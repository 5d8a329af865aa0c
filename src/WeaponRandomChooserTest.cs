/*
 * The inspector button samples curve at evaluatedWeaponPower / levelPower - 1, so a power of 150
 * at level 100 evaluates at 0.5.
 */
using UnityEngine;
using AdvancedInspector;

public class WeaponRandomChooserTest : MonoBehaviour
{
	public float evaluatedWeaponPower;
	public float levelPower;
	[Inspect]
	public AnimationCurve curve;

	[Inspect]
	void EvaluateCurve(){
		float time = evaluatedWeaponPower / levelPower - 1;
		float area =curve.Evaluate(time);
	}
}
