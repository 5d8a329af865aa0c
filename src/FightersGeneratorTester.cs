/*
 * Debug spawner: pressing Space generates AI fighter data for each configured entry and
 * instantiates the fighters asynchronously. Each fighter is then placed along the x axis from
 * position1, spaced by the distance between the two positions divided by the entry count.
 */
using System.Collections;
using UnityEngine;

public class FightersGeneratorTester : MonoBehaviour
{
	[System.Serializable]
	public class FighterGenerationInput
	{
		public FighterTypes type;
		public int power;
		public FighterPresetSO fighterPreset;
	}

	public FighterGenerationInput[] fighterGenerationInput;
	public Vector3 position1;
	public Vector3 position2;
	public bool enemies;
	public bool useIncrmentPower;
	public bool usePosePurchase = true;
    public string posePurchase = "PosePurchase0";
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			float distance = Vector3.Magnitude(position2 - position1);
			// Example: positions 10 units apart with 4 entries give a spacing of 2.5, so fighters
			// land at x offsets 0, 2.5, 5 and 7.5.
			float space = distance / fighterGenerationInput.Length;
			int power = 10;
			for (int i = 0; i < fighterGenerationInput.Length; i++)
			{
				FighterGenerationInput currentInput = fighterGenerationInput[i];

				if(useIncrmentPower){
					// Incremental power ignores the entry's own value: entry i gets i * 25, so the
					// first fighter gets 0.
					power = i * 25;
				}else{
					power = currentInput.power;
				}
				FighterData data = FighterManager.Instance.GenerateAIFighterData(currentInput.type, 0, power, false, 1, currentInput.fighterPreset, enemies);

				// The callback runs after the loop has moved on, so it captures this per-iteration
				// copy to keep each fighter in its own slot.
				int auxIndex = i;
				FighterManager.Instance.InstantiateAsyncFighter(i.ToString(), data, true, true, (arg1, arg2) =>
				{
					arg1.transform.position = position1 + Vector3.right * (space * auxIndex);
				}, null, new FIGHTER_PREFABS[] {
					FIGHTER_PREFABS.VISUAL,
					FIGHTER_PREFABS.STATS,
					FIGHTER_PREFABS.CITY	
				});
			}

		}
	}

    private IEnumerator SetMenuPose()
    {
        yield return new WaitForEndOfFrame();
        Animator[] animators = FindObjectsOfType<Animator>();
        foreach (Animator anim in animators)
        {
            if (anim.GetComponent<Weapon>() == null)
                anim.Play(posePurchase);
        }
    }

}
