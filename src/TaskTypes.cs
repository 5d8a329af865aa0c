/// <summary>
/// Kind of a timed city task. NONE is the default (a fighter or building doing nothing), so
/// default(TaskTypes) and NONE are the same; INVALID lies outside the normal values.
/// </summary>
public enum TaskTypes
{
	INVALID = -1,
	NONE = 0,
	CONSTRUCTION,
	ConstructionTask,
	BUILDING,
	BUILDING_BUILT,
	UPGRADE,
	PRODUCTION,
	TRAINING,
	TRAINING_LOSS,
	HEALING,
	LEVELING_UP,
	BUILDING_STATUE,
	PRECONFIGURE_STATUE,
	INSTALL_SLAVE_CAP
}
