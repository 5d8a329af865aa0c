/*
 * Shows the achievement-unlocked banner. Awake caches the RectTransform. Initialize reparents it
 * without keeping world position and restarts the animator from a clean rebind. PlaySound sends
 * the clip through the FX mixer group.
 */
using UnityEngine;

public class GFFAchievementUnlocked : MonoBehaviour
{
    public AudioClip sound;
    #region Attributes

    [SerializeField]
    private Animator m_animator = null;

    private RectTransform myRectTransform;
    #endregion

    #region Methods
    private void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
        gameObject.SetActive(true);
    }

    public void Initialize(Transform _parent)
    {
        myRectTransform.SetParent(_parent, false);
        m_animator.Rebind();
        m_animator.Play("AchievementUnlocked");
    }

    public void PlaySound()
    {
        SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.FX);
    }
    #endregion
}
