/*
 * Colors a card image by the rarity of a reward and plays a consume effect. Consume shows
 * particles tinted with the card's color and plays a sound. After one particle lifetime it shows
 * the OK image and then invokes the caller's callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card representation of a Rarity.
/// </summary>
public class RarityCard : MonoBehaviour
{
	/// <summary>
	/// Rarity that the card represents.
	/// </summary>
	public Rarity Rarity { get; private set; }

	public ParticleSystem particles;
	public AudioClip cardConsumed;
	public GameObject okImage;

	private RewardCollection reward;
	private Image image;

	/// <summary>
	/// The effect and the OK mark start hidden; Consume activates them.
	/// </summary>
	void Awake()
	{
		image = GetComponent<Image>();
		particles.gameObject.SetActive(false);
		okImage.gameObject.SetActive(false);
	}

	public void Initialize(RewardCollection _reward)
	{
		reward = _reward;

		image.color = GFFEquipableItemManager.Instance.GetColorForRarity(reward.rarity);

		// The card's color is taken from the reward's rarity.
		Rarity = reward.rarity;
	}

    //Used to visualy represent card consumption
    public void Consume(System.Action _animationEndsCallback)
    {
		particles.gameObject.SetActive(true);
		// Every nested particle system gets the card's color, not only the root one.
		foreach(ParticleSystem ps in particles.gameObject.GetComponentsInChildren<ParticleSystem>()){
			ParticleSystem.MainModule settings = ps.main;
        	settings.startColor = image.color;
		}
        particles.Play();
		SoundManager.Instance.Play2DSound(cardConsumed, SoundManager.SoundMangerAudiomixers.UI);

		Sequence s = DOTween.Sequence();
		// The wait uses the constant start lifetime only, so the OK mark appears roughly when the
		// particles fade.
		s.AppendInterval(particles.main.startLifetime.constant);
		s.OnComplete(()=>{
			okImage.gameObject.SetActive(true);
			// A null callback is allowed; only the OK mark is shown then.
			if(_animationEndsCallback != null){
				_animationEndsCallback();
			}
		});
    }
}
