/*
 * Floating widget that shows a snapshot and name over a training building.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GladiatorThumbnail : GFFUIFloat
{
    public Text gladiatorName;
    public Thumbnail thumbnail;

    public void Setup(TrainingBuilding _building, string _thumbId, string _fighterName, GameObject _obj, string _thumbType)
    {
        thumbnail.TakeSnapshot(_thumbId, _obj, _thumbType);
        gladiatorName.text = _fighterName;
        // Adjusts the label text for Arabic display after it is set.
        RebornLocalizationExt.ArabicFix(gladiatorName);
        Open(_building.transform);
    }
}
