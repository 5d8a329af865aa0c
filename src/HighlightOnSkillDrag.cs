/*
 * Decides whether a fighter should be highlighted while a skill is being dragged. Start caches the
 * AbstractFighter on the same object, and the drag-start handler needs it. Highlighting is chosen
 * from the fighter's side and the skill's target type, and drag-end always unhighlights.
 */
using GameSparks.Core;
using UnityEngine;

//--------------------------------------------------------------------

public class HighlightOnSkillDrag : MonoBehaviour {
	
	#region FILEDS
	//--------------------------------------------------------------------
	private Color originalSpecularColor;
	private float originalShiness;

	private AbstractFighter fighter;
	//--------------------------------------------------------------------
	#endregion

	#region MONO
	//--------------------------------------------------------------------
	void Start(){
		
		this.CacheOriginalValues();
	}

	void OnEnable(){

	}

	void OnDisable(){

	}
	//--------------------------------------------------------------------
	#endregion

	#region SKILLS_HANDLING
	//--------------------------------------------------------------------
	private void HandleOnDragStartEvent(SkillCombatInfo _info, SkillScriptableObject _activeSkill){

		// Highlight a player fighter for skills aimed at oneself and a non-player fighter for
		// skills aimed at an enemy; every other pairing leaves the fighter as it is.
		bool skillApplies = fighter.IsPlayer && _activeSkill.skillTarget == SkillTarget.MYSELF;
		skillApplies |= !fighter.IsPlayer && _activeSkill.skillTarget == SkillTarget.ENEMY;

		if(skillApplies){
			
			this.Highlight();
		}
	}

	private void HandleOnDragEndEvent(SkillCombatInfo _info, SkillScriptableObject _activeSkill){

		this.Unhighlight();
	}
	//--------------------------------------------------------------------
	#endregion

	#region UTILS
	//--------------------------------------------------------------------
	private void CacheOriginalValues(){

		fighter = GetComponent<AbstractFighter>();
	}

	private void Highlight(){

	}

	private void Unhighlight(){

	}
	//--------------------------------------------------------------------
	#endregion
}
