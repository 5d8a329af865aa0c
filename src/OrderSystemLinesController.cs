/*
 * Gives visual feedback when soft orders are registered and draws lines from an ordering fighter
 * to its enemy target. Initialize must run first: it stores the HUD, subscribes to turn-step and
 * order events, caches the target particles and instantiates the executer particles, and OnDestroy
 * removes the same four subscriptions. Lines either auto-destroy after timeToHideLine or, when
 * persistentLine is set, are kept in existingLines, one per fighter. Kept lines are dimmed except
 * for the fighter whose turn step starts, and they are removed when that fighter's order is
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class OrderSystemLinesController : MonoBehaviour
{
    /// <summary>
    /// When set, registering an order for a player fighter also draws its line at once, besides any
    /// line drawn at turn steps.
    /// </summary>
    [SerializeField]
    private bool createLineWhenOrderIsAdded = false;
    /// <summary>
    /// Chooses between temporary lines that expire after timeToHideLine and lines stored until
    /// their order is removed or replaced; when set, turn-step starts no longer create lines.
    /// </summary>
    [SerializeField]
    private bool persistentLine = false;

    [FormerlySerializedAs("m_orderRegisteredParticles")]
    [SerializeField]
    private GameObject m_orderRegisteredTargetParticles;
    [SerializeField]
    private ParticleSystem m_orderRegisteredExecuterParticlesPrefab;
    [SerializeField]
    private AudioClip m_orderRegisteredSound;

    private NewCombatHud combatUI;
    /// <summary>
    /// One shared instance is reused for every registration: each time it is moved to the fighter
    /// and emits a single particle.
    /// </summary>
    private ParticleSystem m_orderRegisteredExecuterParticlesInstance;
    [SerializeField]
    private float timeToHideLine = 3f;

    /// <summary>
    /// Only filled in persistent mode; holds at most one line per fighter.
    /// </summary>
    private Dictionary<AbstractFighter, SkillLineController> existingLines = new Dictionary<AbstractFighter, SkillLineController>();

    public void Initialize(NewCombatHud _combatUI)
    {
        combatUI = _combatUI;
        TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;

        SoftOrderSystem.NewOrderRegistered += SoftOrderSystemRegisterNewOrder;
        SoftOrderSystem.OrderRemoved += SoftOrderSystem_OrderRemoved;

        // A second handler on the same event, which only changes the alpha of stored lines.
        TurnsManager.OnTurnStepStarts += TurnsManagerOnOnTurnStepStarts;

        ParticleSystemManager.Instance.CacheParticleSystem(m_orderRegisteredTargetParticles, false);
        m_orderRegisteredExecuterParticlesInstance = Instantiate(m_orderRegisteredExecuterParticlesPrefab);
    }

    private void OnDestroy()
    {
        TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
        SoftOrderSystem.NewOrderRegistered -= SoftOrderSystemRegisterNewOrder;
        SoftOrderSystem.OrderRemoved -= SoftOrderSystem_OrderRemoved;
        TurnsManager.OnTurnStepStarts -= TurnsManagerOnOnTurnStepStarts;
    }

    private void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
    {
        if (_target == null)
        {
            return;
        }

        // In persistent mode lines are created at registration, so turn steps only adjust their
        // alpha in TurnsManagerOnOnTurnStepStarts.
        if (persistentLine)
        {
            return;
        }

        AbstractFighter fighter = _target as AbstractFighter;
        FighterWorldMarker fighterMarker = combatUI.GetFighterMarker(fighter, false);

        SoftOrderSystem ordersSystem = CombatManager.Instance.SoftOrderSystem;
        SoftOrderSystem.OrderData order = null;

        // The fighter's line is drawn again each time its step starts, and in this mode it
        // auto-destroys after timeToHideLine.
        if (ordersSystem.HasOrder(fighter, out order))
        {
            CreateLine(fighter, order);
        }       
    }

    private void SoftOrderSystemRegisterNewOrder(AbstractFighter _fighter, SoftOrderSystem.OrderData _order)
    {
        // Target particles are raised 0.2 units above the order location.
        Vector3 position = _order.GetLocation().Position3D() + Vector3.up * 0.2f;
        ParticleSystemManager.Instance.Emit(m_orderRegisteredTargetParticles, position, false);

        SoundManager.Instance.Play2DSound(m_orderRegisteredSound);

        // Without an enemy the particle system keeps its previous facing and only its position
        // changes.
        if (_order.Enemy != null)
        {
            Vector3 forwardDir = _order.Enemy.transform.position - _fighter.transform.position;
            m_orderRegisteredExecuterParticlesInstance.transform.forward = forwardDir;
        }
        m_orderRegisteredExecuterParticlesInstance.transform.position = _fighter.transform.position + Vector3.up * 0.3f;
        m_orderRegisteredExecuterParticlesInstance.Emit(1);

        if (createLineWhenOrderIsAdded && (_fighter != null && _fighter.IsPlayer))
        {
            CreateLine(_fighter, _order);
        }
    }

    private void SoftOrderSystem_OrderRemoved(SoftOrderSystem.OrderData _order, bool otherOrderAdded)
    {
        SkillLineController line = null;
        // Fighters without a stored line are ignored; this covers non-persistent mode, where lines
        // expire on their own. A stored line is removed with no delay.
        if (existingLines.TryGetValue(_order.Fighter, out line))
        {
            line.AutoDestroy(0f);
            existingLines.Remove(_order.Fighter);
        }
    }

    private void TurnsManagerOnOnTurnStepStarts(ITurnTarget _target)
    {
        // Dictionary keys cannot be null, so if the target is not a fighter the cast gives null
        // and every stored line is dimmed.
        AbstractFighter fighter = _target as AbstractFighter;

        // The current fighter's line becomes fully opaque and every other line drops to 25% alpha.
        foreach (var kvp in existingLines)
        {
            if (kvp.Key == fighter)
            {
                kvp.Value.ChangeAlpha(1f);
            }

            else
            {
                kvp.Value.ChangeAlpha(.25f);
            }
        }
    }

    private void CreateLine(AbstractFighter _fighter, SoftOrderSystem.OrderData _order)
    {
        FighterWorldMarker fighterMarker = combatUI.GetFighterMarker(_fighter, true);

        SkillLineController controller = null;

        // Only enemy-targeted orders get a line; any other order type leaves controller null, so
        // nothing is drawn or stored.
        if (_order.OrderType == OrderTargetType.Enemy)
        {
            FighterWorldMarker targetMarker = combatUI.GetFighterMarker(_order.Enemy, true);
            // The line is tinted with the ordering fighter's marker neutral color.
            controller = combatUI.CreateLineFeedback(targetMarker, _fighter, fighterMarker.neutralVars.color, false);
        }

        if (controller != null)
        {
            if (!persistentLine)
            {
                controller.AutoDestroy(timeToHideLine);
            }

            else
            {
                // Replacing a fighter's line destroys the old object immediately, which keeps a
                // single line per fighter.
                if (existingLines.ContainsKey(_fighter))
                {
                    Destroy(existingLines[_fighter].gameObject);
                    existingLines.Remove(_fighter);
                }

                existingLines.Add(_fighter, controller);
                // Cancels any pending auto-destroy, so the line lasts until its order is removed
                // or replaced.
                controller.CancelAutoDestroy();
            }
        }
    }
}
