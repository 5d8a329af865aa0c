/*
 * Presents a point's marker: tints the first material of a mesh, toggles the team-target object,
 * and shows the attack indicator with a material chosen by the stored owner.
 */
using UnityEngine;

public class ClanWarsCapturePointVisualModel : MonoBehaviour
{
	public CapturePointVisualModelType typeOfModel;

    [SerializeField] private MeshRenderer coloredMeshRenderer; 
    [SerializeField] private GameObject targetObject;
    [SerializeField] private GameObject canBeAttacked;
    [SerializeField] private Material   canBeAttackedMaterial;
    [SerializeField] private Material isMineMaterial;

    private CapturePointOwner owner;
    

	public void SetVisualColors(Color _color)
	{
		coloredMeshRenderer.materials[0].color = _color;
	}
    
    public void SetAsTeamTarget(bool _isTarget)
    {
        targetObject.SetActive(_isTarget);
    }

    public void SetOwner(CapturePointOwner _owner)
    {
        owner = _owner;
    }
	
	/// <summary>
	/// The material depends on the owner from the last SetOwner call, so that call must come first:
	/// an owned point gets isMineMaterial and any other gets canBeAttackedMaterial. The indicator
	/// needs a SpriteRenderer.
	/// </summary>
	public void CanBeAttacked(bool _toggle)
	{
        canBeAttacked.SetActive(_toggle);

        Material material = isMineMaterial;

        if (owner == CapturePointOwner.MYTEAM)
        {
            material = isMineMaterial;
        }
        else
        {
         material = canBeAttackedMaterial;
        }

        canBeAttacked.GetComponent<SpriteRenderer>().material = material;
	}
}
