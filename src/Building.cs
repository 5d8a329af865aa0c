/*
 * Unity component for a placeable city building. It loads the visual model for its level from
 * Resources, tracks selection and drag state from pointer events, and starts upgrade tasks through
 * the generic task manager. InitializeBuilding, InitializeBuildingWithOutModel or
 * ManuallyInitializeBuilding must run before most other calls, because BuildingData and
 * meshTransform are read almost everywhere. Task manager events feed HandleTasks,
 * HandleOnTaskCancel and HandleOnTaskManual, which rebuild the model, toggle the upgrade
 * signboard, play particles and re-raise the static onBuildingTask event. Each frame, Update also
 * tints this building while a selected sculptor statue counts it as adjacent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using Reborn.TaskManaging;
using System;
using DG.Tweening;
using System.Linq;


[RequireComponent(typeof(BoxCollider))]
public class Building : AbstractEntity
{
    /// <summary>
    /// Resources path of the scaffold prefab that InstantiateUpgradingScaffolds loads while an
    /// upgrade is pending.
    /// </summary>
    public string scaffoldsRoute;
    /// <summary>
    /// Resources path of an optional ground plane. InstantiateVisualizerPlane does nothing when it
    /// fails to load.
    /// </summary>
    public string planeForVisualizer;

    /// <summary>
    /// Footprint in grid cells. Awake pads both axes by 2.5 for the NavMesh obstacle, and PlayReady
    /// and PlayFinish pick big particles once xSize reaches 4.
    /// </summary>
    public int xSize = 1;
    public int ySize = 1;

    public bool isHeadQuarter;
    public bool isSpecial;
    public bool showOnlyWindowButton = false;
    public bool canDoActionsWhileUpgrading = true;
    /// <summary>
    /// When false, a drag still sets isDragging but never sets isMoving.
    /// </summary>
    public bool canMove = true;
    #region Audio
    public AudioClip unlockBuildingSound;
    public AudioClip selectedSound;
    #endregion

    public delegate void OnSelectBuilding(Building _building, bool _isSelected);
    public event OnSelectBuilding onSelectBuilding;
    public delegate void OnBuildingTask(Building _building, Task<TaskTypes> _task);
    /// <summary>
    /// Static, so one listener hears about every building. It is raised when a task targeting a
    /// building is added, completed or cancelled.
    /// </summary>
    public static event OnBuildingTask onBuildingTask;
    public static event Action<Building, SculptorStatue> BonusRegistered;

    public BuildingData BuildingData { get; protected set; }
    /// <summary>
    /// Must be sorted by ascending level. LoadOriginalPrefab and GetModelLevel stop counting at the
    /// first entry whose level is too high.
    /// </summary>
    public Building.BuildingLevel[] levels;
    public int minHQLevelToUse;
    public string nameKey;
    public string descriptionKey;
    public HashSet<Task<TaskTypes>> storedTasksToComplete;
    public Vector3 selectedButtonsTopOffset = new Vector3(0, 8, 0);
    public Vector3 selectedButtonsBottomOffset = new Vector3(-4, 0, -4);
    public BuildingCategories category;

    /// <summary>
    /// Per-model-stage settings: the level from which the stage applies, the camera pose for icon
    /// rendering, and how the idle and action animations are handled.
    /// </summary>
    [Serializable] public class BuildingLevel
    {
        public int level;
        public Vector3 iconRenderPosition;
        public Vector3 iconRenderRotation;
        [Tooltip("Only for the ornaments and special cases")]
        public string idleClipName;
        /// <summary>
        /// When true, InstantiateModel starts the random auto-action loop, and DoAnimationAction
        /// waits for the current idle cycle to end before playing the action.
        /// </summary>
        public bool automaticAnimationAction = true;
    }

    /// <summary>
    /// Compared against a plain Vector3.Distance of mouse positions, so it acts as a 70-pixel
    /// screen-space distance.
    /// </summary>
    private const float SQR_DRAG_THRESHOLD = 70f;

    [FormerlySerializedAs("buildTaskProperty"), SerializeField]
    private BuildingTaskProperty buildTaskPropertyDefault;
    [SerializeField]
    private BuildingTaskProperty buildTaskPropertyTestB;

    /// <summary>
    /// Chooses the task property set from the active segment when a SegmentsBoard exists, and
    /// otherwise falls back to the default set.
    /// </summary>
    public BuildingTaskProperty buildTaskProperty
    {
        get
        {
            if (SegmentsBoard.Instance != null)
            {
                return GetBuildTaskProperty(SegmentsBoard.Instance.TaskTimes);

            }
            else
            {
                return buildTaskPropertyDefault;
            }

        }
    }

    private bool isSelected = false;
    private bool isMoving = false;
    private bool isDragging = false;

    NavMeshObstacle obstacle = null;
    private Warehouse wareHouse = null;
    private ProductionBuilding production = null;

    Vector3 originalPosWhenDragging;

    private GameObject scaffolds = null;
    protected Transform meshTransform;

    private GameObject updateSignboard = null;
    private ParticleSystem readyParticles = null;

    private bool highlighted = false;
    private IEnumerator autoActionCoroutine;
    private int currentLevel;
    private string cachedName;
    private BoxCollider myBoxCollider;
    /// <summary>
    /// The name is cached without the "(Clone)" suffix, so resource paths built from it match the
    /// prefab folders. The carving box obstacle keeps agents 1.25 units clear on each side of the
    /// footprint. For example, a 3x2 building gets a 5.5 x 1 x 4.5 box.
    /// </summary>
    protected virtual void Awake()
    {
        cachedName = name.Replace("(Clone)", string.Empty);
        obstacle = gameObject.AddComponent<NavMeshObstacle>();
        obstacle.shape = NavMeshObstacleShape.Box;
        obstacle.size = new Vector3(xSize + 2.5f, 1, ySize + 2.5f);
        obstacle.carving = true;

        wareHouse = GetComponent<Warehouse>();
        production = GetComponent<ProductionBuilding>();

        // Pointer events are wired by code rather than through interface methods. The collider
        // required by RequireComponent lets the event system hit this object.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerDown
        };
        entry.callback.AddListener((data) =>
        {
            this.OnPointerDownDelegate((PointerEventData)data);
        });
        trigger.triggers.Add(entry);

        EventTrigger.Entry entry2 = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerUp
        };
        entry2.callback.AddListener((data) => { this.OnPointerUpDelegate((PointerEventData)data); });
        trigger.triggers.Add(entry2);

        EventTrigger.Entry entry3 = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.Drag
        };
        entry3.callback.AddListener((data) => { this.OnDragDelegate((PointerEventData)data); });
        trigger.triggers.Add(entry3);


    }

    /// <summary>
    /// Spectators never subscribe, so none of the task handlers run for them. Only the headquarters
    /// listens to XP, so it can re-check its upgrade signboard when the city levels up.
    /// </summary>
    protected virtual void Start()
    {
        if (!GameFSM.Instance.isSpectator)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleTasks;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleTasks;
            TaskManager<TaskTypes>.Instance.OnTaskCancel += HandleOnTaskCancel;
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskManual;
            if (isHeadQuarter)
            {
                CityManager.Instance.OnAddXp += HandleOnAddXp;
            }
        }
    }

    /// <summary>
    /// The singleton null checks guard against managers that may already be destroyed during
    /// teardown. StopAllCoroutines ends the auto-animation loop.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (GameFSM.Instance != null && !GameFSM.Instance.isSpectator)
        {
            if (TaskManager<TaskTypes>.Instance != null)
            {
                TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleTasks;
                TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleTasks;
                TaskManager<TaskTypes>.Instance.OnTaskCancel -= HandleOnTaskCancel;
                TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskManual;
            }
            if (isHeadQuarter && CityManager.Instance != null)
            {
                CityManager.Instance.OnAddXp -= HandleOnAddXp;
            }
        }
        StopAllCoroutines();
    }

    private void HandleOnAddXp(int _xp, int _level, float _progress, bool _newLevel, Transform _source)
    {
        if (_newLevel)
        {
            ToggleUpdateSignboard(CheckIfCanUpgrade());
        }
    }
    /// <summary>
    /// Records the screen position of the press, which OnDragDelegate uses to tell a real move from
    /// a jittery click.
    /// </summary>
    public void OnPointerDownDelegate(PointerEventData data)
    {
        originalPosWhenDragging = Input.mousePosition;
    }

    public void OnDragDelegate(PointerEventData data)
    {
        // For example, a press at (100,100) dragged to (160,140) is about 72 pixels away, which
        // passes the 70 threshold and marks the building as moving if canMove is set.
        if (Vector3.Distance(originalPosWhenDragging, Input.mousePosition) > Building.SQR_DRAG_THRESHOLD && canMove)
        {
            isMoving = true;
        }
        isDragging = true;
    }

    public void OnPointerUpDelegate(PointerEventData data)
    {
        isMoving = false;
        isDragging = false;
    }

    /// <summary>
    /// Runs on every building each frame. The highlighted flag makes the tint and bonus labels
    /// change only on a transition, not every frame.
    /// </summary>
    protected virtual void Update()
    {
        Building b = null;
        if (CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.movingState)
        {

            b = CityManager.Instance.movingState.SelectedBuilding;
        }
        else if (CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.selectBuildingState)
        {
            b = CityManager.Instance.selectBuildingState.SelectedBuilding;
        }
        if (b != null && b.category == BuildingCategories.SCULPTOR_STATUE)
        {

            SculptorStatue s = b as SculptorStatue;
            List<Building> adjacents = s.GetAdjacentBuildings();

            if (adjacents.Contains(this))
            {
                if (highlighted == false)
                {
                    Color targetColor = OrbManager.Instance.GetColor(s.orbColor);
                    // Dims the orb colour to a quarter. For example, (1, 0.8, 0.4) becomes (0.25,
                    // 0.2, 0.1). Highlight then forces alpha to 0.
                    targetColor *= 0.25f;
                    highlighted = true;
                    Highlight(targetColor);
                    CityHud.Instance.ToggleBonusLabels(s, this, true);
                }
            }
            else
            {
                if (highlighted)
                {
                    highlighted = false;
                    // Black is the neutral colour that clears the tint.
                    Highlight(Color.black);
                    CityHud.Instance.ToggleBonusLabels(s, this, false);
                }
            }
        }
        else
        {
            if (highlighted)
            {
                highlighted = false;
                Highlight(Color.black);
                CityHud.Instance.ToggleBonusLabels(null, this, false);
            }
        }
    }

    /// <summary>
    /// Segment A always yields the default set. Segment B yields the test set when it is assigned.
    /// During play, a missing test set falls back to the default. Outside play mode,
    /// AutoGenerateTaskPropertyTest is handed the field by ref before the field is returned.
    /// </summary>
    public BuildingTaskProperty GetBuildTaskProperty(SegmentTypes segmentType)
    {
        switch (segmentType)
        {
            case SegmentTypes.A:
                {
                    return this.buildTaskPropertyDefault;
                }
            case SegmentTypes.B:
                {
                    if (this.buildTaskPropertyTestB == null)
                    {
                        if (!Application.isPlaying)
                        {
                            this.AutoGenerateTaskPropertyTest(segmentType, ref this.buildTaskPropertyTestB);
                        }
                        else
                        {
                            return this.buildTaskPropertyDefault;
                        }
                    }
                    return this.buildTaskPropertyTestB;
                }
        }
        // default
        return this.buildTaskPropertyDefault;
    }

    private void AutoGenerateTaskPropertyTest(SegmentTypes segmentType, ref BuildingTaskProperty buildingTaskProperty)
    {
    }

    public void CreateNewBuilding()
    {
        //instance building
        InstantiateModel(0);
    }

    /// <summary>
    /// The model must be instantiated before ToggleUpdateSignboard. Its first call creates the
    /// signboard and measures the renderer bounds under meshTransform.
    /// </summary>
    public virtual void InitializeBuilding(BuildingData _buildingData)
    {

        this.BuildingData = _buildingData;

        transform.position = this.BuildingData.GetPosition();

        InstantiateModel(_buildingData.level);

        if (this.BuildingData.upgrading)
        {
            InstantiateUpgradingScaffolds();
        }

        ToggleUpdateSignboard(CheckIfCanUpgrade());
    }

    public virtual void InitializeBuildingWithOutModel(BuildingData _buildingData)
    {
        this.BuildingData = _buildingData;

        transform.position = this.BuildingData.GetPosition();

        // With no child model, the building's own transform stands in as the mesh root, so
        // signboard placement, highlighting and punch scaling still have a target.
        meshTransform = transform;

        ToggleUpdateSignboard(CheckIfCanUpgrade());
    }

    /// <summary>
    /// Reconciles saved state with the task manager. If the data says upgrading but no UPGRADE task
    /// is active, the flag is cleared. A level-0 building that never finished its first build is
    /// deleted. A built one just loses its scaffolds.
    /// </summary>
    public void IntegrityCheck()
    {
        if (this.BuildingData.upgrading)
        {
            var task = TaskManager<TaskTypes>.Instance.GetFirstActiveTask(this, TaskTypes.UPGRADE);
            if (task == null)
            {
                this.BuildingData.upgrading = false;
                if (this.BuildingData.level == 0)
                {
                    CityManager.Instance.DeleteBuilding(this, true);
                    return;
                }
                else
                {
                    RemoveScaffolds();
                }
            }
        }
    }

    public void ManuallyInitializeBuilding(string _manualId)
    {
        // The data starts at level 0 and is then forced to level 1, so the building appears
        // already built and uses its first model.
        this.BuildingData = new BuildingData(transform.position, 0, GetOriginalPrefabName());
        BuildingData.level = 1;
        BuildingData.id = _manualId;
        InitializeBuilding(this.BuildingData);
    }

    public void SetActiveTrigger(bool enable)
    {
        if(myBoxCollider == null)
        {
        myBoxCollider = GetComponent<BoxCollider>();
        }
        myBoxCollider.enabled = enable;
    }



    public override int GetMaxActivesTasks()
    {
        return 3;
    }

    /// <summary>
    /// Before placement there is no data, so the game object name serves as the id.
    /// </summary>
    public override string GetId()
    {
        if (BuildingData == null)
        {
            return gameObject.name;
        }
        return BuildingData.id;
    }

    /// <summary>
    /// Lazily fills the cache in case this is called before Awake has run or when the cached name
    /// is empty.
    /// </summary>
    public string GetOriginalPrefabName()
    {
        if (string.IsNullOrEmpty(cachedName))
        {
            cachedName = name;
        }
        return cachedName;
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public bool IsMoving()
    {
        return isMoving;
    }

    public bool IsMouseOver()
    {
        return isDragging;
    }

    public bool IsUpgradeActive()
    {
        return GetActiveTask(TaskTypes.UPGRADE).Count > 0;
    }

    public List<Reborn.TaskManaging.Task<TaskTypes>> GetActiveTask(TaskTypes _type)
    {
        return Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.GetActiveTasks(this, _type);
    }

    public bool IsPlaced()
    {
        return BuildingData != null;
    }

    /// <summary>
    /// On select, DOKill(true) first completes any running tween, so repeated selections don't
    /// stack punch scales onto a half-finished one. Deselecting also cancels the move flag.
    /// </summary>
    public void ToggleSelected(bool _selected)
    {
        isSelected = _selected;
        if (onSelectBuilding != null)
        {
            onSelectBuilding(this, _selected);
        }

        if (!_selected)
        {
            isMoving = false;
        }

        if (_selected && meshTransform != null)
        {
            meshTransform.DOKill(true);
            meshTransform.DOPunchScale(new Vector3(.2f, .4f, .2f), 0.3f, 1, 1);
        }
    }

    public void ForceMoving()
    {
        isSelected = true;
        isMoving = true;
    }

    public int GetLevel()
    {
        int level = 0;
        if (BuildingData != null)
        {
            level = BuildingData.level;
        }

        return level;
    }

    /// <summary>
    /// Returns if building cannot be upgraded anymore
    /// </summary>
    /// <returns></returns>
    public bool IsAtMaxLevel()
    {
        // A missing task property counts as maxed. Otherwise, for example, five configured levels
        // make level 5 or higher the maximum.
        return buildTaskProperty == null ? true : GetLevel() >= buildTaskProperty.levels.Length;
    }

    /// <summary>
    /// Indexed by the level being left. The cost of going from level 2 to 3 is at index 2, and
    /// index 0 is the initial build.
    /// </summary>
    public GFFResourcesCollection[] GetLevelCosts(int _level)
    {
        return buildTaskProperty.levels[_level].resources;
    }

    public float GetTimeCostInSeconds(int _level)
    {
        return buildTaskProperty.GetTaskTime(_level, this);
    }

    /// <summary>
    /// The level is raised before InstantiateModel, which loads the prefab for the level it is
    /// given. The upgrade signboard is re-evaluated for the new level.
    /// </summary>
    public void IncreaseBuildingLevel()
    {
        BuildingData.level = GetLevel() + 1;
        InstantiateModel(GetLevel());
        ToggleUpdateSignboard(CheckIfCanUpgrade());
        BuildingData.upgrading = false;
        SoundManager.Instance.Play2DSound(CityManager.Instance.defaultUpgradeSound, SoundManager.SoundMangerAudiomixers.Building);
    }

    public Warehouse GetWarehouse()
    {
        return wareHouse;
    }

    public ProductionBuilding GetProduction()
    {
        return production;
    }

    public void SaveCurrentPosition()
    {
        BuildingData.SetPosition(transform.position);
    }
    public void SaveCurrentPosition(Vector3 _pos)
    {
        BuildingData.SetPosition(_pos);
    }
    public Vector3 GetSavedPosition()
    {
        return BuildingData.GetPosition();
    }
    public void Unload()
    {
        Destroy(gameObject);
    }

    public float GetObstacleRadious()
    {
        // Returns the obstacle's radius less one unit.
        return obstacle.radius - 1;
    }

    #region Gets

    private static readonly string RESOURCES_PATH = "Buildings/Visual/";
    private static readonly string PATH_BUILDING_ICONS = "Buildings Icons/";

    public Sprite GetIconBuilding()
    {
        // Always loads the level-0 icon. For example, a prefab named Farm resolves to "Buildings
        // Icons/Farm_0_Icon".
        return Resources.Load<Sprite>(PATH_BUILDING_ICONS + GetOriginalPrefabName() + "_0_Icon");

    }

    public int GetMaxBuildings()
    {
        // The allowed count of this building type depends on the current headquarters level.
        return buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel());
    }

    public int GetMaxBuildings(int _level)
    {
        return buildTaskProperty.GetMaxAllowed(_level);
    }

    #endregion

    void EmitParticles()
    {
        // Only the first particle system found under the current model plays.
        ParticleSystem particles = meshTransform.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
    }

    #region Animations
    /// <summary>
    /// Clip names come from the model object's name, which InstantiateModel stripped of "(Clone)":
    /// "&lt;name&gt;_Action", and either the level's idleClipName or "&lt;name&gt;_Idle".
    /// </summary>
    public void DoAnimationAction()
    {
        if (meshTransform != null)
        {
            Animation myAnimation = meshTransform.GetComponent<Animation>();
            if (myAnimation != null)
            {
                string action = string.Format("{0}_Action", myAnimation.name);
                if (myAnimation[action] != null)
                {
                    myAnimation[action].speed = 1;
                }
                var level = this.GetModelLevel(this.currentLevel);
                string idle = null;
                if (!string.IsNullOrEmpty(level.idleClipName))
                {
                    idle = level.idleClipName;
                }
                else
                {
                    idle = string.Format("{0}_Idle", myAnimation.name);
                }

                if (level.automaticAnimationAction)
                {
                    if (myAnimation.GetClip(idle) == null)
                    {
                        return;
                    }

                    // Idle plays at speed 0.25, so one real loop lasts four times the clip length.
                    // normalizedTime keeps counting across loops, so only its fractional part is
                    // the position in the current loop. For example, a 2 s clip gives an 8 s loop.
                    // At normalizedTime 3.25 the fraction is 0.25, so the action waits 8 - 2 = 6
                    // s.
                    float idleDuration = myAnimation[idle].length / 0.25f;
                    float currentProgress = myAnimation[idle].normalizedTime;

                    currentProgress = currentProgress - (int)currentProgress;
                    float restTime = idleDuration - (currentProgress * idleDuration);

                    StartCoroutine(DelayedAnimAction(restTime, myAnimation, action, idle));
                }
                else
                {
                    StartCoroutine(DelayedAnimAction(0f, myAnimation, action, idle));
                }
            }
        }
    }

    /// <summary>
    /// After the delay, the action cross-fades in over 0.1 s and the idle is queued again at
    /// quarter speed. Particles are emitted even when the action clip is missing.
    /// </summary>
    private IEnumerator DelayedAnimAction(float _delay, Animation _myAnimation, string _action, string _idle)
    {
        yield return new WaitForSeconds(_delay);

        if (_myAnimation[_action] != null)
        {
            _myAnimation[_action].speed = 1;
            _myAnimation.CrossFade(_action, 0.1f);
            _myAnimation.PlayQueued(_idle).speed = 0.25f;
        }

        EmitParticles();
    }
    #endregion

    /// <summary>
    /// Only the first skinned mesh renderer found is tinted. A plain mesh renderer is used only
    /// when none exists. Reading .material gives the renderer its own material instance, so other
    /// buildings sharing the asset are not tinted.
    /// </summary>
    public void Highlight(Color _color)
    {
        SkinnedMeshRenderer skinnedMeshRender = meshTransform.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRender != null)
        {
            skinnedMeshRender.material.color = new Color(_color.r, _color.g, _color.b, 0);
        }
        else
        {
            MeshRenderer renderer = meshTransform.GetComponentInChildren<MeshRenderer>();
            if (renderer != null)
            {
                renderer.material.color = new Color(_color.r, _color.g, _color.b, 0);
            }
        }
    }

    public virtual void RefreshActions()
    {
    }

    /// <summary>
    /// Self-restarting loop that fires an action every 8 to 20 seconds. It ends only when
    /// StopAllCoroutines runs, either in InstantiateModel or in OnDestroy.
    /// </summary>
    IEnumerator AutoAnimatonAction()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(8f, 20f));
        if (meshTransform != null)
        {
            DoAnimationAction();
        }
        this.autoActionCoroutine = this.AutoAnimatonAction();
        this.StartCoroutine(this.autoActionCoroutine);
    }

    /// <summary>
    /// The particles are created once and parented one unit above the building's origin. The sound
    /// plays on every call.
    /// </summary>
    public void PlayReady()
    {
        if (readyParticles == null)
        {
            if (xSize < 4)
            {
                readyParticles = Instantiate(CityManager.Instance.buildingReadyParticlesSmall).GetComponent<ParticleSystem>();
            }
            else
            {
                readyParticles = Instantiate(CityManager.Instance.buildingReadyParticlesBig).GetComponent<ParticleSystem>();
            }

            readyParticles.transform.SetParent(transform);
            readyParticles.transform.localPosition = Vector3.up;
        }

        SoundManager.Instance.Play2DSound(CityManager.Instance.defaultBuildingReadySound, SoundManager.SoundMangerAudiomixers.Building);
    }

    /// <summary>
    /// Removes the lingering ready particles and emits a one-shot finish burst at the building
    /// position.
    /// </summary>
    public void PlayFinish()
    {
        if (readyParticles != null)
        {
            Destroy(readyParticles.gameObject);
        }

        GameObject particle = null;

        if (xSize < 4)
        {
            particle = CityManager.Instance.builingFinishParticlesSmall;
        }
        else
        {
            particle = CityManager.Instance.builingFinishParticlesBig;
        }

        ParticleSystemManager.Instance.Emit(particle, transform.position, true);
    }

    public virtual void ClearBonus(SculptorStatue _statue)
    {
        BuildingData.statuesBonuses.RemoveBonus(_statue.GetStatueBonusData());
    }

    /// <summary>
    /// BonusRegistered is raised only when the statue bonus data reports that the bonus was
    /// actually added.
    /// </summary>
    public virtual bool RegisterBonus(SculptorStatue _sculptorStatue)
    {
        var bonusAdded = BuildingData.statuesBonuses.RegisterBonus(_sculptorStatue.GetStatueBonusData());

        if (bonusAdded && BonusRegistered != null)
        {
            BonusRegistered(this, _sculptorStatue);
        }

        return bonusAdded;
    }

    /// <summary>
    /// The neutral value is 0 in additive mode and 1 in multiplicative mode. A donation counts as
    /// present only when it differs from that neutral value. Both present combine by the same rule.
    /// For example, additive 0.1 and 0.05 give 0.15, and multiplicative 1.2 and 1.1 give 1.32. With
    /// neither present, the output is the neutral value and the result is false.
    /// </summary>
    public virtual bool GetBonus(BonusTypes _type, bool _includeDonations, bool _addivite, out float _bonusValue)
    {
        _bonusValue = _addivite ? 0f : 1f;

        float statueBonusValue = 1;
        bool hasStatueBonus = false;

        if (BuildingData.statuesBonuses.HasBonus(_type))
        {
            statueBonusValue = GameFSM.gameData.GetAccumulatedBonus(_type, BuildingData.statuesBonuses, _addivite, null);
            hasStatueBonus = true;
        }


        float donationBonusValue = 1;
        bool hasDonationBonus = false;

        if (_includeDonations)
        {
            donationBonusValue = GameFSM.gameData.GetAccumulatedDonationsBonuses(_type, _addivite, null);
            if (_addivite)
            {
                hasDonationBonus = donationBonusValue != 0;
            }
            else
            {
                hasDonationBonus = donationBonusValue != 1;
            }
        }

        if (hasStatueBonus && !hasDonationBonus)
        {
            _bonusValue = statueBonusValue;
        }
        else if (!hasStatueBonus && hasDonationBonus)
        {
            _bonusValue = donationBonusValue;
        }
        else if (hasStatueBonus && hasDonationBonus)
        {
            if (_addivite)
            {
                _bonusValue = statueBonusValue + donationBonusValue;
            }
            else
            {
                _bonusValue = statueBonusValue * donationBonusValue;
            }
        }

        return hasStatueBonus || hasDonationBonus;
    }

    /// <summary>
    /// Counts the sorted level entries at or below the requested level, with a minimum of 1, and
    /// uses that as the model number. For example, with entry levels [1, 3, 6], level 4 counts 2
    /// and loads "Buildings/Visual/Farm/Farm_2". Level 0 counts none and is raised to 1.
    /// </summary>
    public GameObject LoadOriginalPrefab(int _level)
    {
        string path = GetOriginalPrefabName();

        // Get level prefab
        int total = 0;

        foreach (BuildingLevel level in levels)
        {
            if (level.level <= _level)
            {
                total++;
            }
            else
            {
                break;
            }
        }

        if (total == 0)
        {
            total = 1;
        }

        path = string.Format("{0}{1}/{1}_{2}", RESOURCES_PATH, path, total);

        return Resources.Load(path) as GameObject;
    }

    public Vector3 GetIconRenderPosition(int _level)
    {
        return GetModelLevel(_level).iconRenderPosition;
    }
    public Vector3 GetIconRenderRotation(int _level)
    {
        return GetModelLevel(_level).iconRenderRotation;
    }

    /// <summary>
    /// Level 0 maps to the first entry. Otherwise the level is reduced by one, and entries at or
    /// below that value are counted, capped at the last index. For example, with entry levels [1,
    /// 3], level 2 becomes 1, counts one entry, and returns levels[1].
    /// </summary>
    private BuildingLevel GetModelLevel(int _buildingLvl)
    {
        if (_buildingLvl == 0)
        {
            return levels[0];
        }
        _buildingLvl--;
        int current = 0;
        foreach (BuildingLevel model in levels)
        {
            if (model.level <= _buildingLvl && current < levels.Length - 1)
            {
                current++;
            }
            else
            {
                break;
            }
        }
        return levels[current];
    }

    /// <summary>
    /// A missing prefab returns early and leaves the current model untouched. Tweens on the old
    /// mesh are completed before it is destroyed.
    /// </summary>
    protected virtual void InstantiateModel(int _level)
    {
        GameObject prefab = LoadOriginalPrefab(_level);
        if (prefab == null)
        {
            return;
        }

        // DOTween kill
        if (meshTransform != null)
        {
            meshTransform.DOKill(true);
        }

        RemoveScaffolds();
        // Remove old building
        string name = GetOriginalPrefabName();
        // Old models are found by name. Any child whose name contains the building name or the new
        // prefab name is destroyed immediately, so the new instance is never matched against
        // itself.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.name.Contains(name) || child.name.Contains(prefab.name))
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }

        // New model
        GameObject instance = Instantiate(prefab);
        instance.name = instance.name.Replace("(Clone)", string.Empty);
        instance.transform.parent = transform;

        instance.transform.localPosition = Vector3.zero;
        // Models are turned 180 degrees around Y to face the building's orientation.
        instance.transform.Rotate(Vector3.up * 180);
        Animation anim = instance.GetComponent<Animation>();

        if (anim != null)
        {
            string animStr = string.Format("{0}_Idle", anim.name);
            // The level is clamped, so an index past the configured entries reads the last one.
            int level = Mathf.Clamp(_level, 0, levels.Length - 1);
            if (!string.IsNullOrEmpty(this.levels[level].idleClipName))
            {
                animStr = this.levels[level].idleClipName;
            }

            if (anim[animStr] != null)
            {
                // Idle runs at quarter speed, which DoAnimationAction takes into account when
                // timing actions.
                anim[animStr].speed = 0.25f;
            }
        }

        meshTransform = instance.transform;

        // Stops the old auto-action loop and any pending delayed action before a new loop may
        // start. Any other coroutine on this component is stopped as well. currentLevel is what
        // DoAnimationAction later uses to look up clip settings.
        StopAllCoroutines();
        this.currentLevel = _level;
        if (GetModelLevel(_level).automaticAnimationAction)
        {
            autoActionCoroutine = AutoAnimatonAction();
            StartCoroutine(autoActionCoroutine);
        }

        if (CityManager.Instance != null)
        {
            CityManager.Instance.OnBuildingInstantiated(this);
        }
    }

    private void RemoveScaffolds()
    {
        if (scaffolds != null)
        {
            Destroy(scaffolds);
            scaffolds = null;
        }
    }

    public void InstantiateUpgradingScaffolds()
    {
        // Activates the building as well, so scaffolds show even on an inactive building object.
        scaffolds = Instantiate(Resources.Load(scaffoldsRoute)) as GameObject;
        gameObject.SetActive(true);

        scaffolds.transform.parent = transform;
        scaffolds.transform.localPosition = Vector3.zero;
    }

    public void InstantiateVisualizerPlane(GameObject _instantiatedBuilding)
    {
        var planeToInstantiate = Resources.Load(planeForVisualizer);
        if (planeToInstantiate != null)
        {
            GameObject plane = Instantiate(planeToInstantiate) as GameObject;
            plane.transform.SetParent(_instantiatedBuilding.transform, false);
            // Sits slightly below the instantiated object's origin.
            plane.transform.localPosition = Vector3.zero + (Vector3.down * 0.05f);
        }
    }

    /// <summary>
    /// Created lazily on first call and reused after that. Its placement needs meshTransform with
    /// at least one Renderer under it. It sits at 90% of the bounds extents toward negative X and
    /// Z, just above the model base. For example, a model at (10, 0, 10) with extents (3, 2, 3)
    /// puts it at (7.3, 0.05, 7.3).
    /// </summary>
    public void ToggleUpdateSignboard(bool _option)
    {
        if (updateSignboard == null)
        {
            updateSignboard = Instantiate(CityManager.Instance.updateSignboard);
            updateSignboard.transform.parent = transform;
            updateSignboard.transform.eulerAngles = new Vector3(0f, 225f, 0f);
            Bounds bounds = meshTransform.GetComponentInChildren<Renderer>().bounds;
            Vector3 pos = meshTransform.position - bounds.extents * 0.9f;
            pos.y = meshTransform.position.y + 0.05f;
            updateSignboard.transform.position = pos;
        }

        updateSignboard.SetActive(_option);
    }

    /// <summary>
    /// Subscribed to both task added and task completed. Every building re-checks its upgrade
    /// signboard whenever a task targets the headquarters. The finish burst plays only for the
    /// building that is the task's source.
    /// </summary>
    void HandleTasks(Task<TaskTypes> _task)
    {
        AbstractEntity target = _task.GetTarget();
        if (target == null)
        {
            return;
        }

        if (target.GetId() == CityManager.Instance.GetHQId())
        {
            ToggleUpdateSignboard(CheckIfCanUpgrade());
        }

        if (target == this && onBuildingTask != null)
        {
            onBuildingTask(this, _task);
        }

        if (_task.status == Status.COMPLETED || _task.status == Status.QUICK_COMPLETED)
        {
            if (_task.type == TaskTypes.LEVELING_UP || _task.type == TaskTypes.UPGRADE || _task.type == TaskTypes.TRAINING || _task.type == TaskTypes.BUILDING_STATUE)
            {
                if (_task.GetSource() == this)
                {
                    PlayFinish();
                }
            }
        }
    }

    /// <summary>
    /// A missing task property means no upgrade. The refusal reason is discarded.
    /// </summary>
    private bool CheckIfCanUpgrade()
    {
        string reason;
        return buildTaskProperty != null && buildTaskProperty.CanCreateTask(this, GetLevel(), out reason);
    }

    /// <summary>
    /// Any manual non-production task sourced here drops the selection and shows the ready effect.
    /// </summary>
    void HandleOnTaskManual(Task<TaskTypes> _task)
    {
        if (_task.GetSource() == this && _task.type != TaskTypes.PRODUCTION)
        {
            CityManager.Instance.UnselectBuilding();
            PlayReady();
        }
    }

    // if a task that try to create a building is cancelled, then we destroy the row
    // in database
    void HandleOnTaskCancel(Task<TaskTypes> _task)
    {
        // Cancelling an upgrade rebuilds the current-level model, which also removes the
        // scaffolds. A cancelled first build at level 0 asks CityManager to delete the building.
        if (_task.type == TaskTypes.UPGRADE && _task.GetTarget() == this)
        {
            int level = GetLevel();
            if (_task.type == TaskTypes.UPGRADE && level == 0)
            {
                CityManager.Instance.DeleteBuilding(this, true);
            }

            InstantiateModel(GetLevel());
            // This makes upgrade button work.
            BuildingData.upgrading = false;
            if (onBuildingTask != null)
            {
                onBuildingTask(this, _task);
            }
        }
        // A cancelled statue build only clears the ready particles through PlayFinish.
        if (_task.type == TaskTypes.BUILDING_STATUE && _task.GetTarget() == this)
        {
            PlayFinish();
        }
    }

    /// <summary>
    /// Start upgrade this building
    /// </summary>
    /// <param name="_rightNow">True for instantly</param>
    public virtual void UpgradeBuilding(int _level, bool _rightNow = false)
    {

        // Paid upgrades charge the cost of the current level, log it, and show scaffolds. With
        // _rightNow, the task is created and quick-completed at once, so no scaffolds or payment
        // happen here. Level 0 means a first placement, which creates fresh level-0 data before
        // the task needs it.
        int currentLevel = GetLevel();

        if (!_rightNow)
        {

            var levelCosts = GetLevelCosts(currentLevel);

            GFFResourcesManager.Instance.TrySubstract(levelCosts, transform);

            EventTracker.Instance.RemoveResources(levelCosts, EventTracker.ResourcesEventsTypes.Build, GetOriginalPrefabName());

            InstantiateUpgradingScaffolds();
        }

        if (_level == 0)
        {
            BuildingData = new BuildingData(transform.position, _level, GetOriginalPrefabName());
        }

        // Task time is looked up for the requested level, and this building is both the task's
        // target and its source.
        var task = TaskManager<TaskTypes>.Instance.CreateTask(this, buildTaskProperty.GetTaskTime(_level, this), TaskTypes.UPGRADE, false, buildTaskProperty, false, this);
        BuildingData.upgrading = true;

        if (_rightNow)
        {
            task.ChangeStatus(Status.QUICK_COMPLETED, true);
        }

        // CityManager.Save is skipped for a first placement at level 0, but the soft save with
        // upload always runs.
        if (_level > 0)
        {
            CityManager.Instance.Save();
        }

        SaveGameManager.Instance.SaveGameSoftWithUpload("Upgrade Building");
    }
    /// <summary>
    /// Start upgrade this building
    /// </summary>
    /// <param name="_rightNow">True for instantly</param>
    public virtual void UpgradeBuildingWithOutPay(int _level, bool _rightNow)
    {
        int currentLevel = GetLevel();

        if (_level == 0)
        {
            BuildingData = new BuildingData(transform.position, _level, GetOriginalPrefabName());
        }

        var task = TaskManager<TaskTypes>.Instance.CreateTask(this, buildTaskProperty.GetTaskTime(_level, this), TaskTypes.UPGRADE, false, buildTaskProperty, false, this);
        BuildingData.upgrading = true;

        if (_rightNow)
        {
            task.ChangeStatus(Status.QUICK_COMPLETED, true);
        }

        if (_level > 0)
        {
            CityManager.Instance.Save();
        }

        SaveGameManager.Instance.SaveGameSoftWithUpload("Upgrade Building");
    }

}
