/*
 * Keeps a skill point pool clamped between 0 and maxSkillPoints. Points come from deaths, from
 * turns in which some fighter acted, and from new rounds. Every change goes through
 * ModifySkillPoints, which raises OnPointsModified. Initialize must run first to set the fighter
 * count and hook kill and turn-end events; OnDisable drops the turn-end hook.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// cada vez que un personaje muere, añadimos 3 puntos.
/// cada vez que un enemigo muere, añadimos 5 puntos.
/// cada turno en el que algun personaje haya actuado, añadimos tantos puntos como personajes del jugador queden.
/// </summary>
public class SkillPointsManager : MonoBehaviour
{
	/// <summary>
	/// Receives the clamped new total, the total before the change, and whether UI feedback should
	/// be suppressed.
	/// </summary>
	public delegate void HandleSkillPointsModified(int _newQuantity, int _oldQuantity, bool _silently);
	public event HandleSkillPointsModified OnPointsModified;

	public bool cheat;
	public int maxSkillPoints = 999;

	public int[] skillPointsToAddInRounds;
	public int initialSkillPointsForeachFighter = 2;

	public int pointsToAddWhenPlayerFighterIsKilled = 3;
	public int pointsToAddWhenEnemyFighterIsKilled = 5;

	public int minSkillPointsAtStart = 6;

	public int SkillPoints
	{
		get; private set;
	}

	private int playerFighters;


	void Awake ()
	{
		// Outside debug builds the cheat flag is forced off unless the developer menu is enabled.
		if (UnityEngine.Debug.isDebugBuild == false && DeveloperMenu.DeveloperMenuEnabled == false)
		{
			cheat = false;
		}
	}

	void OnDisable()
	{
		TurnsManager.OnTurnEnd -= HandleOnTurnEnd;
	}

	/// <summary>
	/// Points held before the call are carried over after the base grant. Example: two fighters at
	/// 2 each give 4, round 0 tops this up to 6, and 3 carried points make 9.
	/// </summary>
	public void Initialize(AbstractFighter[] _playerFighters, AbstractFighter[] _enemyFighters, bool _addPointsBasedOnFighters, int _roundIndex = 0)
	{
		playerFighters = _playerFighters.Length;
		int skillPoints = SkillPoints;
		SkillPoints = 0;

		if(_addPointsBasedOnFighters)
		{
			AddSkillPoints(playerFighters * initialSkillPointsForeachFighter, true);
			if(_roundIndex == 0 && SkillPoints < minSkillPointsAtStart)
			{
				ModifySkillPoints(minSkillPointsAtStart - SkillPoints, true);
			}
		}
		
		AddSkillPoints(skillPoints, true);

		for (int i = 0; i < _playerFighters.Length; i++)
		{
			// Removing before adding keeps a repeated Initialize from subscribing the handler
			// twice.
			_playerFighters[i].MyLifeModule.OnKill -= HandleOnPlayerFighterKilled;
			_playerFighters[i].MyLifeModule.OnKill += HandleOnPlayerFighterKilled;
		}

		for (int i = 0; i < _enemyFighters.Length; i++)
		{
			_enemyFighters[i].MyLifeModule.OnKill -= HandleOnEnemyKilled;
			_enemyFighters[i].MyLifeModule.OnKill += HandleOnEnemyKilled;
		}

		if (cheat)
		{
			AddSkillPoints(maxSkillPoints, true);
		}

		TurnsManager.OnTurnEnd -= HandleOnTurnEnd;
		TurnsManager.OnTurnEnd += HandleOnTurnEnd;
	}

    public void IncreasePointsForNewRound(int _roundIndex)
    {
        // Round numbers map to the array one-based and are clamped: round 0 or 1 reads entry 0,
        // and rounds past the end read the last entry.
        _roundIndex = Mathf.Clamp(_roundIndex - 1, 0, skillPointsToAddInRounds.Length - 1);
        int pointsToAdd = skillPointsToAddInRounds[_roundIndex];
        AddSkillPoints(pointsToAdd, false);
    }
        

	void HandleOnPlayerFighterKilled (GameObject _who)
	{
		// The handler unsubscribes itself so that a fighter is rewarded only once.
		_who.GetComponent<AbstractFighter>().MyLifeModule.OnKill -= HandleOnPlayerFighterKilled;

		// This count sets the reward paid at each turn end.
		playerFighters--;
		AddSkillPoints(pointsToAddWhenPlayerFighterIsKilled);
	}

	void HandleOnEnemyKilled (GameObject _who)
	{
		_who.GetComponent<AbstractFighter>().MyLifeModule.OnKill -= HandleOnEnemyKilled;

		AddSkillPoints(pointsToAddWhenEnemyFighterIsKilled);
	}

	void HandleOnTurnEnd()
	{
		bool fighterSkillUsedOnTurn = false;
		// Every fighter in combat is checked, enemies included, but the reward equals the
		// surviving player fighters.
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
		for (int i = 0; i < fighters.Length; i++)
		{
			if (fighters[i].DidSomethingOnLastTurnStep)
			{
				fighterSkillUsedOnTurn = true;
				break;
			}
		}

		if (fighterSkillUsedOnTurn)
		{
			AddSkillPoints(playerFighters);
		}
	}

	public void AddSkillPoints(int _skillPoints, bool _silently = false)
	{
		// The absolute value means a negative argument still adds points.
		ModifySkillPoints(Mathf.Abs(_skillPoints), _silently);
	}

	public void SubstractSkillPoints(int _skillPoints)
	{
		// With cheat on, spending costs nothing.
		if (cheat)
		{
			return;
		}

		ModifySkillPoints(-Mathf.Abs(_skillPoints));
	}

	public void ResetSkillPoints()
	{
		ModifySkillPoints(-SkillPoints);
	}

	public float GetProgress()
	{
		// Fraction of the cap, from 0 to 1.
		return SkillPoints / (float)maxSkillPoints;
	}

	void ModifySkillPoints(int _skillPointsToAdd, bool _silently = false)
	{
		int currentSkillPoints = SkillPoints;
		SkillPoints += _skillPointsToAdd;
		// Clamped after adding, so 995 plus 10 with a cap of 999 stores 999. The event fires even
		// when the total does not change.
		SkillPoints = Mathf.Clamp(SkillPoints, 0, maxSkillPoints);

		if (OnPointsModified != null)
		{
			OnPointsModified(SkillPoints, currentSkillPoints, _silently);
		}
	}
}
