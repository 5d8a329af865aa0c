/*
 * Extends the scenario intro by switching the water material's "_LightDir" vector: the intro
 * direction is set after the base setup, and the end direction after the base restores camera and
 * fighters while the screen is black.
 */
using UnityEngine;
using Zalrinix.Hexagons;

public class ScenarioIntroZeusHand : ScenarioIntro
{
    private MeshRenderer m_waterRenderer;
    [SerializeField]
    private Vector4 m_lightDirIntro = new Vector4(0.5f, 0.5f, -2f, 0f);
    [SerializeField]
    private Vector4 m_lightDirEnd = new Vector4(-14f, 18f, -91f, 0f);

	public override void InitializeIntro()
	{
		base.InitializeIntro();

		GameObject[] introGameObject = GameObject.FindGameObjectsWithTag("IntroObject");
        for (int i = 0; i < introGameObject .Length; i++)
        {
            // If several tagged objects are named Water, the last one wins; if none is, the light
            // is left untouched.
            if (introGameObject[i].name == "Water")
            {
                m_waterRenderer = introGameObject[i].GetComponent<MeshRenderer>();
            }
        }

        if (m_waterRenderer != null)
        {
            m_waterRenderer.material.SetVector("_LightDir", m_lightDirIntro);
        }
    }

	protected override void IntroEnds()
	{
		base.IntroEnds();

        if (m_waterRenderer != null)
        {
            m_waterRenderer.material.SetVector("_LightDir", m_lightDirEnd);
        }
	}
}
