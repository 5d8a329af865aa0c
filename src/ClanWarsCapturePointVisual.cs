/*
 * Drives one point's 3D marker from its ClanWarsCapturePoint model: RefreshVisual binds the model
 * and manager events, copies the owner, and sets colour, flag, team-target marker and attack
 * highlight. When the model raises OnStateChange, the whole visual is rebuilt and every attached
 * path recoloured. While the player's cooldown is running, Update polls server time and
 * re-evaluates attack status once it has passed. Clicks are reported through a static event, so a
 * single listener can serve every point on the map.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ClanWarsCapturePointVisual : ClanWarsCapturePointVisualBase
{
    public delegate void OnClanWarsCapturePointClicked(ClanWarsCapturePoint _capturePoint);
    /// <summary>
    /// Static, so subscribers hear clicks from every instance and tell them apart by the point
    /// passed in.
    /// </summary>
    public static event OnClanWarsCapturePointClicked OnVisualCapturePointClicked;
    public ClanWarsCapturePoint capturePoint;

    [SerializeField] private CapturePointOwner owner;
    [SerializeField] private ClanWarsCapturePointPath[] paths;
    [SerializeField] private Color myClanColor;
    [SerializeField] private Color enemyColor;
    [SerializeField] private Color neutralColor;
    [SerializeField] private ClanWarsCapturePointVisualModel activeModel;

    [SerializeField] private MeshRenderer myFlag;
    [SerializeField] private MeshRenderer enemyFlag;
    [SerializeField] private GameObject flagObject;

    private RebornButton btn;
    private ClanWarsMap map;
    /// <summary>
    /// Set by RefreshVisual when a cooldown is pending and cleared by Update once it expires, so
    /// the poll runs only while needed.
    /// </summary>
    private bool checkCooldown = false;

    public void Update ()
    {
        if( checkCooldown && capturePoint.PlayerNextAttack < TimeManager.Instance.GetServerTime())
        {
            SetCanAttackStatus();
            checkCooldown = false;
        }
    }

    public void Awake()
    {
        btn = GetComponent<RebornButton>();
        if (btn != null)
        {
            btn.OnClickEvent += HandleOnClickEvent;
        }
    }

    public void OnDestroy()
    {
        if (btn != null)
            btn.OnClickEvent -= HandleOnClickEvent;
        // Assumes RefreshVisual has already assigned capturePoint.
        capturePoint.OnStateChange -= OnCapturePointStateChanged;

        if(ClanWarsManager.Instance != null)
            ClanWarsManager.Instance.OnOrderReceive -= OnClanWarsOrderReceive;
    }

    /// <summary>
    /// Removes each handler before adding it, because this runs again on every state change;
    /// without that, handlers would stack and fire repeatedly.
    /// </summary>
    public override void RefreshVisual(ClanWarsCapturePoint _capturePoint, ClanWarsMap _map)
    {
        map = _map;
        capturePoint = _capturePoint;
        capturePoint.OnStateChange -= OnCapturePointStateChanged;
        capturePoint.OnStateChange += OnCapturePointStateChanged;

        ClanWarsManager.Instance.OnOrderReceive -= OnClanWarsOrderReceive;
        ClanWarsManager.Instance.OnOrderReceive += OnClanWarsOrderReceive;

        // Uses my team's view of ownership, the one SetOwner keeps in sync.
        owner                                   = capturePoint.MyTeamOptions.owner;
        SetAppereance();

        DateTime now                            = TimeManager.Instance.GetServerTime();

        if(capturePoint.PlayerNextAttack > now)
        {
            checkCooldown = true;
        }       
    }
    
    private void SetAppereance()
    {
        // Clears or sets the target marker from the manager's order list, which undoes an earlier
        // set from OnClanWarsOrderReceive when orders no longer apply.
        bool hasOrders = ClanWarsManager.Instance.HasOrdersInThisCapturePoint(capturePoint.MyTeamOptions.combatIndex);
        activeModel.SetAsTeamTarget(hasOrders);

        switch (owner)
        {
            case CapturePointOwner.MYTEAM:
                activeModel.SetVisualColors(myClanColor);
                break;
            case CapturePointOwner.ENEMY:
                activeModel.SetVisualColors(enemyColor);
                break;
            case CapturePointOwner.NONE:
                activeModel.SetVisualColors(neutralColor);
                break;
        }
        // SetOwner must run before SetCanAttackStatus, because the model picks its highlight
        // material from the owner stored here.
        SetOwner(owner);
        SetCanAttackStatus();
    }
    
    private void SetOwner(CapturePointOwner _owner)
    {
        owner = _owner;
        activeModel.SetOwner(owner);
        switch (owner)
        {
            case CapturePointOwner.MYTEAM:
                myFlag.enabled = true;
                enemyFlag.enabled = false;
                break;
            case CapturePointOwner.ENEMY:
                myFlag.enabled = false;
                enemyFlag.enabled = true;
                break;
            case CapturePointOwner.NONE:
                myFlag.enabled = false;
                enemyFlag.enabled = false;
                break;
        }
    }

    private void SetCanAttackStatus()
    {
        if (capturePoint.CanCombat())
        {
            activeModel.CanBeAttacked(true);
        }
        else
        {
            activeModel.CanBeAttacked(false);
        }
    }

    /// <summary>
    /// Keeps the stored map; each path recolours from its endpoints' current owners.
    /// </summary>
    public void OnCapturePointStateChanged(ClanWarsCapturePoint _capturePoint)
    {
        RefreshVisual(_capturePoint, map);
        for (int i = 0; i < paths.Length; i++)
        {
            paths[i].Refresh();
        }
    }

    private void HandleOnClickEvent(GameObject _source)
    {
        if (OnVisualCapturePointClicked != null)
        {
            OnVisualCapturePointClicked(capturePoint);
        }
    }

    /// <summary>
    /// Only turns the marker on; clearing it happens in SetAppereance.
    /// </summary>
    private void OnClanWarsOrderReceive(int _index)
    {
        if(_index == capturePoint.MyTeamOptions.combatIndex && activeModel != null)
            activeModel.SetAsTeamTarget(true);
    }
}
