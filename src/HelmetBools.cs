/*
 * Holds inspector flags saying whether a helmet hides the beard and the hair.
 */
using UnityEngine;

public class HelmetBools : MonoBehaviour {
    #region PUBLIC FIELDS
    public bool hideBeard;
    public bool hideHair;
    #endregion
}
