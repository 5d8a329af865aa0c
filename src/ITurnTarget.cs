using System;
using UnityEngine;

/// <summary>
/// Something that takes steps in the turns manager's order (fighters).
/// </summary>
public interface ITurnTarget
{
	/// <summary>
	/// Raised by a target that was not ready when its step came, once it becomes ready.
	/// </summary>
	event EventHandler OnReadyToStartStep;

	bool IsPlayer { get; }

	GameObject GetGameObject();

	bool IsIdle();

	bool IsDead();

	float GetInitiative();

	bool SkipMyTurn();

	bool ReadyToStartStep();

	void DoStartStepActions(bool _interrupted);

	void InterruptStep(ITurnTarget _who, string reason);

	void EndStep();
}
