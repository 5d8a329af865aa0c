using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clickable card for one statue: it shows its name, bonus range, icon, orb cost and build time,
/// and is greyed out when the statue's task cannot be created.
/// </summary>
public class GFFSculptorStatueInfo : RebornButton
{
	public Text statueTitle;
	public Text statueDescription;
	public Text timeCost;
	public Image statueImage;
	public Image border;
	public GFFOrbIconPair orbCost;
	public Material disabledMaterial;

	private SculptorStatue sculptorStatue;

	public float saturation = 1f;

	public SculptorStatue Statue
	{
		get
		{
			return sculptorStatue;
		}
		set
		{
			sculptorStatue = value;
		}
	}

	public void Initialize(SculptorStatue _sculptorStatue)
	{
		sculptorStatue = _sculptorStatue;
		// The title key is built from the enum names, so a BIG statue gives
		// "SCULPTOR_STATUE_BIG_<color>_NAME_SHORT".
		string titleKey = string.Format("SCULPTOR_STATUE_{0}_{1}_NAME_SHORT",
			sculptorStatue.orbSize, sculptorStatue.orbColor);

		statueTitle.text = RebornLocalization.Get(titleKey);
		statueTitle.ArabicFix();
		
		float minBonus = _sculptorStatue.minEffect * 100;
		float maxBonus = _sculptorStatue.maxEffect * 100;
		statueDescription.text = RebornLocalization.Get("STATUE_BONUS", minBonus + "%", maxBonus + "%");
		statueDescription.ArabicFix();

		statueImage.sprite = sculptorStatue.GetStatueIcon();

		orbCost.Set(_sculptorStatue.statueTaskProperty.orbCost);

		timeCost.text = Task<TaskTypes>.GetFormatedDate(_sculptorStatue.statueTaskProperty.timeInSeconds);

		string errorMessage = string.Empty;
		// The same CanCreateTask check used on click decides the look here; the error message is
		// ignored.
		if(Statue.statueTaskProperty.CanCreateTask(Statue, 0, out errorMessage))
		{
			// The border takes the orb color's hue and brightness, with its saturation replaced by
			// the saturation field.
			Color color = OrbManager.Instance.GetColor(sculptorStatue.orbColor);
			var colorHsbColor = new HSBColor(color);
			colorHsbColor.s = saturation;
			border.color = colorHsbColor.ToColor();
		}
		else
		{
			// When the task cannot be created, the image, border and orb icon switch to the
			// disabled material and the border turns grey.
			statueImage.material = disabledMaterial;
			border.material = disabledMaterial;
			border.color = Color.grey;
			orbCost.GetComponent<GFFOrbIconPair>().icon.material = disabledMaterial;
		}
	}
}
