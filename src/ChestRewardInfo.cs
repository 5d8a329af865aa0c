/*
 * Shows one chest reward as a card that starts face down and is revealed later by the rewards
 * window. Initialize stores the reward, looks up the effects entry for its rarity, tints the
 * rarity images, turns the card black and white when the reward cannot be applied, and hides the
 * card content behind the back image. The window then reveals the card with Refresh, HideElements
 * and AppearEndsFxs, and for special cards with SpecialAnimation and GetSpecialAnimationLength.
 * Every effects and query method reads the entry chosen in Initialize, so Initialize must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardInfo : MonoBehaviour
{
    public UnityEngine.UI.Text nameTxt;
    public UnityEngine.UI.Text value;
    public Thumbnail thumbnail;
    public UnityEngine.UI.Image border;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;
    public Color errorColor = Color.red;

    public AudioClip appearSound;
    public AudioClip specialAppearSound;
    
    [Space]
    public UnityEngine.UI.Image backImage;
    public GameObject[] objectsToDisableWhenHide;
    public UnityEngine.UI.Image[] imagesToTintWithRarityColor;

    [Space]
    public FxsOptionsForRarities[] fxsForRarities;

    /// <summary>
    /// Killed and cleared by RemoveCoroutine, which runs on every SetThumbnail call and whenever
    /// the thumbnail raises onHide.
    /// </summary>
    protected SmartCoroutine itemCoroutine;

    /// <summary>
    /// Set only at the end of Initialize, so Refresh does nothing until Reward and the effects
    /// entry exist.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Optional Animation on the same object; when it is null the special animation is skipped and
    /// its length counts as zero.
    /// </summary>
    Animation specialAnimation;

    /// <summary>
    /// Never null after Initialize, because SearchFxsOptions falls back to a default entry.
    /// </summary>
    FxsOptionsForRarities selectedFxsOptions;
    /// <summary>
    /// Holds only the latest spawned instance; earlier ones stay as children of this card.
    /// </summary>
    ParticleSystem cachedParticles;

    public RewardCollection Reward { get; protected set; }

    #region Setup
    protected virtual void Awake()
    {
        specialAnimation = GetComponent<Animation>();
    }

    public virtual void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors)
    {
        Reward = _reward;

        // Reward has to be assigned first because the lookup uses its rarity.
        selectedFxsOptions = SearchFxsOptions(Reward.rarity);

        thumbnail.onHide += RemoveCoroutine;

        if (_checkForErrors)
        {
            // A null or empty result means the reward can be applied; any other text turns the
            // card black and white.
            string error = _reward.CanApplyReward(false);
            if (!string.IsNullOrEmpty(error))
                RewardError(error);
        }

        // Face-down state: the back image covers the card, the border is off and the content
        // objects are disabled until the window reveals them.
        backImage.gameObject.SetActive(true);
        border.enabled = false;

        HideElements(true);

        Color rarityColor = GFFEquipableItemManager.Instance.GetColorForRarity(_reward.rarity);

        //tintear los bordeados por la "calidad" del item
        for (int i = 0; i < imagesToTintWithRarityColor.Length; i++)
            imagesToTintWithRarityColor[i].color = rarityColor;

        if (_showThumbnailOnInitialize)
            SetThumbnail();

        initialized = true;
    }

    /// <summary>
    /// The base version only stops a running item coroutine; it runs on every Refresh after
    /// Initialize.
    /// </summary>
    protected virtual void SetThumbnail()
    {
        RemoveCoroutine();
    }

    private void RemoveCoroutine()
    {
        if (itemCoroutine != null)
            itemCoroutine.Kill();

        itemCoroutine = null;
    }

    /// <summary>
    /// The message text is not used here; every listed graphic is switched to the black and white
    /// material.
    /// </summary>
    protected virtual void RewardError(string error)
    {
        for (int i = 0; i < imagesToChangeMaterial.Length; i++)
            imagesToChangeMaterial[i].material = blackAndWhiteMaterial;
    }
    #endregion Setup

    /// <summary>
    /// Called by the window before the flip of a special card; the special particles are spawned
    /// without a rarity tint.
    /// </summary>
    public virtual void SpecialAnimation()
    {
        //animacion simple
        if (specialAnimation != null)
            specialAnimation.Play();

        //particulas
        PrepareAndPlayParticles(selectedFxsOptions.specialParticles, false);

        //sonidos
        SoundManager.Instance.Play2DSound(specialAppearSound);
    }

    /// <summary>
    /// The window waits this long before the flip, so without an Animation component the flip
    /// starts at once.
    /// </summary>
    public virtual float GetSpecialAnimationLength()
    {
        float length = 0;

        if (specialAnimation != null)
            length = specialAnimation.clip.length;

        return length;
    }

    /// <summary>
    /// The three flags let callers choose the rarity sound, the generic appear sound and the
    /// particles separately; particles also need a particle prefab in the rarity entry.
    /// </summary>
    public virtual void AppearEndsFxs(bool _playRaritySound, bool _playRewardSound, bool _playParticles = true)
    {
        //particulas
        if (_playParticles && selectedFxsOptions.HasParticleFx())
            PrepareAndPlayParticles(selectedFxsOptions.particles, true);

        //sonidos
        if (_playRewardSound)
            SoundManager.Instance.Play2DSound(appearSound);

        //por la rareza
        if (_playRaritySound)
        {
            AudioClip audioForRarity = GFFEquipableItemManager.Instance.GetSoundForRarity(Reward.rarity);
            SoundManager.Instance.Play2DSound(audioForRarity);
        }
    }

    public void Refresh()
    {
        if (initialized)
            SetThumbnail();
    }

    public void HideElements(bool _hide)
    {
        for (int i = 0; i < objectsToDisableWhenHide.Length; i++)
            objectsToDisableWhenHide[i].SetActive(!_hide);
    }

    public bool HasAppearAnimation()
    {
        // Decides whether the window reveals the card with a flip (true) or with a plain fade or
        // instant swap (false).
        return selectedFxsOptions.appearAnimation;
    }

    public bool IsSpecial()
    {
        // True makes the window play SpecialAnimation and wait for its length before flipping.
        return selectedFxsOptions.animationBeforeOpen;
    }

    #region FX
    /// <summary>
    /// Each call spawns a new instance under this card, keeping the prefab's local transform and
    /// moving it to this card's layer so it renders with the card.
    /// </summary>
    private void PrepareAndPlayParticles(ParticleSystem _particles, bool _tintParticles)
    {
        cachedParticles = Instantiate(_particles);
        cachedParticles.transform.SetParent(transform, false);
        cachedParticles.transform.MoveToLayer(gameObject.layer);

        if (_tintParticles)
        {
            Color particleColor = GFFEquipableItemManager.Instance.GetColorForRarity(Reward.rarity);
            ParticleSystem[] particlesInHierarchy = cachedParticles.GetComponentsInChildren<ParticleSystem>();
            // Example: a rarity colour of (1, 0.5, 0, 1) on a system whose start alpha is 0.4
            // gives the start colour (1, 0.5, 0, 0.4).
            foreach (var item in particlesInHierarchy)
            {
                //tintear sin tocar el alpha
                particleColor.a = item.main.startColor.color.a;
                // MainModule is a struct wrapper, so it is copied into a local first; setting
                // startColor on the copy still updates the particle system.
                ParticleSystem.MainModule particleMainModule = item.main;
                particleMainModule.startColor = particleColor;
            }
        }
        cachedParticles.Play();
    }

    /// <summary>
    /// The first entry with a matching rarity wins. With no match, a new entry is returned: rarity
    /// NONE, no particles and both flags false.
    /// </summary>
    private FxsOptionsForRarities SearchFxsOptions(Rarity _rarity)
    {
        FxsOptionsForRarities options = null;

        for (int i = 0; i < fxsForRarities.Length; i++)
        {
            if (fxsForRarities[i].rarity == _rarity)
            {
                options = fxsForRarities[i];
                break;
            }
        }

        if (options == null)
            options = new FxsOptionsForRarities();

        return options;
    }
    #endregion FX

    #region Serialization
    [System.Serializable]
    public class FxsOptionsForRarities
    {
        public Rarity rarity = Rarity.NONE;
        public ParticleSystem particles;
        public ParticleSystem specialParticles;

        public bool appearAnimation;
        public bool animationBeforeOpen;

        public FxsOptionsForRarities() { }

        public bool HasParticleFx() { return particles != null; }
    }
    #endregion Serialization
}
