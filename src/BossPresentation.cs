/*
 * Hidden boss title card. Open shows it with the given name, scales its parent from twice its
 * current size down to that size, and plays a UI sound when the tween finishes. Close hides it
 * again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BossPresentation : MonoBehaviour 
{
    public Transform parent;

    public Text bossName;
    public AudioClip soundClip;
    public float animationTime = 0.3f;
    public Ease easeType = Ease.OutCubic;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Open(string _bossName)
    {
        gameObject.SetActive(true);
        bossName.text = _bossName;
        bossName.ArabicFix();
        parent.transform.DOScale(parent.transform.localScale*2, animationTime).From().SetEase(easeType).OnComplete(()=>
            {
                SoundManager.Instance.Play2DSound(soundClip, SoundManager.SoundMangerAudiomixers.UI);
            });
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }


}
