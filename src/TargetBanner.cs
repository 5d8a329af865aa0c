/*
 * Plants a side-coloured banner on the hex grid that gives allies a passive area skill and is
 * knocked down by any attack. Banners register in static per-side lists, which back the occupancy
 * queries. Initialize, called by a spawner or from Start, sets the side, colour, world marker and
 * area skill, then waits a short delay before the landing effects and the marker's fade in and
 * out. The first attack received raises Destroyed, plays break effects, runs Clean and sinks the
 * banner before destroying it, and OnDestroy runs Clean again.
 */
using DG.Tweening;
using Zalrinix.Hexagons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetBanner : MonoBehaviour {

    /// <summary>
    /// Raised with the banner as soon as it receives an attack, before its effects play and before
    /// it leaves the static lists.
    /// </summary>
    public static Action<TargetBanner> Destroyed;

    /// <summary>
    /// These strings serve as tags and also as layer names in Initialize.
    /// </summary>
    private const string PLAYERS_TAG = "Player";
    private const string ENEMIES_TAG = "Enemy";

    [SerializeField]
    private PassiveSkillSO m_areaSkillForAllies;
    [SerializeField]
    private GameObject m_bannerDestroyedParticles;
    [SerializeField]
    private Renderer m_bannerRenderer;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private GameObject m_bannerTouchGroundParticles;

    [SerializeField]
    private AudioClip m_bannerTouchGroundSound;
    [SerializeField]
    private AudioClip m_bannerDestroyedSound;

    [SerializeField]
    private Color m_colorForPlayer = Color.blue;
    [SerializeField]
    private Color m_colorForEnemy = Color.red;

    private AbstractFighter m_fighter;
    private bool m_isPlayer;

    /// <summary>
    /// Static, so they outlive any single banner; Initialize adds to the list for the banner's
    /// side, Clean removes from it, and ClearBanners empties both.
    /// </summary>
    private static List<TargetBanner> m_playerBanners = new List<TargetBanner>();
    private static List<TargetBanner> m_enemyBanners = new List<TargetBanner>();

    public AbstractFighter Fighter { get { return m_fighter; } }

    private MaterialPropertyBlock m_propertyBlock;

    private bool m_initialized;

    private Tween m_moveUndergroundTween;
    private FighterWorldMarker m_marker;

    private Coroutine m_DelayedPlayFxCoroutine;

    const float FADE_IN_OUT_TIME = 0.6f;

    private bool m_fadeInAndOut;
    private float m_alphaValue;
    private float timeCounter;

    public static List<TargetBanner> GetBanners(bool isPlayer) {
        return isPlayer ? m_playerBanners : m_enemyBanners;
    }

    /// <summary>
    /// Reports true when a banner of either side stands on the hex; the enemy list is searched only
    /// if no player banner matches.
    /// </summary>
    public static bool IsPositionOccupied(HexCoord location) {
        var result = IsPositionOccupied(location, m_playerBanners);
        if(result == false) {
            result = IsPositionOccupied(location, m_enemyBanners);
        }

        return result;
    }

    public static void ClearBanners() {
        m_playerBanners.Clear();
        m_enemyBanners.Clear();
    }

    private static bool IsPositionOccupied(HexCoord location, List<TargetBanner> banners) {
        return banners.Any(banner => banner.GetPoint() == location);
    }

    private void Awake() {
        m_fighter = GetComponent<AbstractFighter>();

        // Any attack that reaches this fighter brings the banner down, whatever its damage.
        m_fighter.OnAttackReceived += OnAttackReceived;

        ParticleSystemManager.Instance.CacheParticleSystem(m_bannerTouchGroundParticles);
    }

    private void OnDestroy() {
        Clean();
    }

    private void Start() {
        // A banner placed without a spawner's call to Initialize sets itself up at skill level 0,
        // with its side read from its tag.
        if(m_initialized == false) {
            bool isPlayer = gameObject.CompareTag(PLAYERS_TAG);

            Initialize(0, isPlayer);
        }
    }

    private void Update() {
        // Triangle fade over 0.6 s: the marker goes from 0 to full opacity in the first 0.3 s and
        // back to 0 in the next, so 0.15 s gives 0.5, 0.3 s gives 1 and 0.45 s gives 0.5. The
        // counter is never reset, so the fade plays once.
        if(m_fadeInAndOut) {
            float halfFadeTime = FADE_IN_OUT_TIME * 0.5f;

            if(timeCounter < halfFadeTime) {
                m_alphaValue = Mathf.Lerp(0.0f, 1.0f, timeCounter / halfFadeTime);
            }
            else {
                float newAlpha = Mathf.Lerp(0, 1.0f, (timeCounter - halfFadeTime) / halfFadeTime);
                m_alphaValue = 1.0f - newAlpha;
            }

            m_marker.SetOpacity(m_alphaValue);

            timeCounter += Time.deltaTime;

            if(timeCounter >= FADE_IN_OUT_TIME) {
                // Forces full transparency at the end, since the last computed frame may stop just
                // short of zero.
                m_marker.SetOpacity(0.0f);

                m_fadeInAndOut = false;
            }
        }
    }

    private void OnAttackReceived(AbstractFighter _other, AttackTypes _attacktype, float _totaldamage) {

        if(Destroyed != null) {
            Destroyed(this);
        }

        // The particles spawn 0.6 units above the banner, reusing the fade constant as the height.
        ParticleSystemManager.Instance.Play(m_bannerDestroyedParticles, transform.position + (Vector3.up * FADE_IN_OUT_TIME), false);
        SoundManager.Instance.Play3DSound(m_bannerDestroyedSound, transform.position);

        m_animator.SetTrigger("Destroy");

        // Clean runs before the sink tween exists, so it does not kill it here; the Clean in
        // OnDestroy kills it later.
        Clean();

        // After a 0.8 s pause the banner sinks 2 units over 0.6 s and is destroyed 1 s after that.
        m_moveUndergroundTween = transform.DOMove(transform.position + (Vector3.down * 2), FADE_IN_OUT_TIME).SetDelay(0.8f).OnComplete(() => {
            Destroy(gameObject, 1.0f);
        });
    }

    public void Initialize(int skillLevel, bool isPlayer) {
        // Stops a second setup, including Start's fallback call after a spawner has already
        // initialized the banner.
        if(m_initialized) {
            return;
        }

        m_initialized = true;

        Fighter.InitializeAsBanner(CombatManager.Instance.Grid);

        ParticleSystemManager.Instance.CacheParticleSystem(m_bannerDestroyedParticles);

        NewCombatHud hud = CombatManager.Instance.GetCombatHud();

        // The marker is driven by hand: it starts fully transparent with the default marker
        // hidden, and only Update's fade changes its opacity.
        m_marker = hud.GetFighterMarker(m_fighter, true);
        m_marker.SetCustomManagement();
        m_marker.SetArea(2.0f, FighterWorldMarker.ColorScheme.NoChange);
        m_marker.SetOpacity(0.0f);
        m_marker.ToggleDefaultMarker(false);

        m_isPlayer = isPlayer;

        // A property block sets the colour per renderer without changing the shared material.
        m_propertyBlock = new MaterialPropertyBlock();

        if(m_isPlayer) {
            m_propertyBlock.SetColor("_Color", m_colorForPlayer);

            gameObject.tag = PLAYERS_TAG;

            gameObject.layer = LayerMask.NameToLayer(PLAYERS_TAG);
            m_isPlayer = true;

            m_playerBanners.Add(this);

            // Names are numbered by list size, so the third player banner becomes "TargetBanner
            // 3"; numbers can repeat after banners are removed.
            name = $"{GetType()} {m_playerBanners.Count}";
        }
        else {
            m_propertyBlock.SetColor("_Color", m_colorForEnemy);

            gameObject.tag = ENEMIES_TAG;

            gameObject.layer = LayerMask.NameToLayer(ENEMIES_TAG);
            m_isPlayer = false;

            m_enemyBanners.Add(this);

            name = $"{GetType()} {m_enemyBanners.Count}";
        }

        m_bannerRenderer.SetPropertyBlock(m_propertyBlock);

        PassiveAreaActionHelper.CreatePassiveAreaActionHelper(m_fighter, m_areaSkillForAllies, skillLevel);

        // Kept so Clean can stop it if the banner is destroyed within the 0.3 s delay.
        m_DelayedPlayFxCoroutine = StartCoroutine(DelayedBannerHitGround(0.3f));
    }

    IEnumerator DelayedBannerHitGround(float delay) {
        yield return new WaitForSeconds(delay);

        m_fadeInAndOut = true;

        ParticleSystemManager.Instance.Play(m_bannerTouchGroundParticles, transform.position);
        SoundManager.Instance.Play3DSound(m_bannerTouchGroundSound, transform.position);
    }

    public PassiveSkillSO GetBannerAreaBoostSkill() {
        return m_areaSkillForAllies;
    }

    /// <summary>
    /// Runs from both OnAttackReceived and OnDestroy; on the second run the banner is already out
    /// of its list and the handler already unsubscribed, which List.Remove and -= tolerate.
    /// </summary>
    private void Clean() {
        if(m_fighter != null) {
            m_fighter.OnAttackReceived -= OnAttackReceived;
        }

        if(m_isPlayer) {
            m_playerBanners.Remove(this);
        }
        else {
            m_enemyBanners.Remove(this);
        }

        // The null check covers teardown after the combat manager is already gone.
        if(CombatManager.Instance != null) {
            CombatManager.Instance.GetCombatHud().RemoveMarker(m_fighter);
        }

        if(m_moveUndergroundTween != null) {
            m_moveUndergroundTween.Kill();
        }

        if(m_DelayedPlayFxCoroutine != null) {
            StopCoroutine(m_DelayedPlayFxCoroutine);
        }
    }

    public HexCoord GetPoint() {
        return m_fighter.GetPoint();
    }
}
