/*
 * Drives a radial XP ring whose fill and level label follow an experience total. Initialize and
 * ManualUpdate turn the total into a level and a progress fraction through the experience module
 * and pass them to SetXp, which either snaps the ring or starts a tween. When the new level is
 * above the shown one, the tween first fills to the end. TweenComplete then plays the level-up
 * sound, bumps the label, resets to the start position and tweens again, once per level gained.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class RadialXpBar : GFFResourcesBar {
    public AudioClip levelUp;
    public float offsetStart;
    public float offsetEnd;

    Image radialBar;
    float targetProgress;
    int currentLvl;
    int nextLvl;
    float lastAnimTime;

    ExperienceModuleGeneric expModule;

    void Awake() {
        radialBar = GetComponent<Image>();
        radialBar.fillAmount = 0;
    }

    public void Initialize(ExperienceModuleGeneric _expModule, int _xp) {
        expModule = _expModule;
        currentQuantity = _xp;
        currentLvl = expModule.GetLevel(currentQuantity, false) + 1;
        nextLvl = currentLvl;
        lastAnimTime = 0;

        SetXp(GetProgress(), expModule.GetLevel(_xp, false), 0);
    }

    public override void ManualUpdate(int _quantity, bool _instantaneous = false)
    {
        currentQuantity = _quantity;
        SoundManager.Instance.Play2DSound(increaseStep, UnityEngine.Random.Range(0.9f, 1.1f), SoundManager.SoundMangerAudiomixers.SFX);
        float animationTime = !_instantaneous ? 0.5f : 0;
        SetXp(GetProgress(), expModule.GetLevel(currentQuantity, false), animationTime);
    }

    protected override float GetProgress()
    {
        return expModule.GetLevelProgress(currentQuantity);
    }

    void SetXp(float _progress, int _level, float _timeAnimated)
    {
        // Maps progress 0..1 onto the usable arc: with offsetStart 0.1 and offsetEnd 0.9, progress
        // 0.5 gives 0.1 + 0.8 × 0.5 = 0.5.
        targetProgress = (offsetEnd - offsetStart) * _progress + offsetStart;

        if (_timeAnimated <= 0)
        {
            // Module levels are shown plus one, so level 0 displays as 1.
            currentLvl = _level + 1;
            nextLvl = currentLvl;
            label.text = currentLvl.ToString();
            radialBar.fillAmount = targetProgress;
        }
        else
        {
            lastAnimTime = _timeAnimated;
            nextLvl = _level + 1;
            DoXpAnim(targetProgress, _level, _timeAnimated);
        }
    }

    void DoXpAnim(float _progress, int _level, float _timeAnimated)
    {
        // Unity's overloaded null check catches a component destroyed while a tween callback was
        // still pending.
        if (this == null)
        {
            return;
        }

        // While levels remain to be climbed, the bar heads for the end first; the real target is
        // reached only on the last pass.
        if (currentLvl != nextLvl)
        {
            _progress = offsetEnd;
        }

        // Killing by the bar's id stops a running tween, so a new update replaces it instead of
        // competing over fillAmount.
        DOTween.Kill(radialBar);

        DOTween.To(() => radialBar.fillAmount, x => radialBar.fillAmount = x, _progress, _timeAnimated)
        .SetId(radialBar).SetEase(Ease.OutCubic).OnComplete(TweenComplete);
    }

    public void TweenComplete()
    {
        if (this == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Example: shown level 3 and nextLvl 5 gives fill to end, show 4, reset, fill to end, show
        // 5, reset, fill to targetProgress. That last completion fails the level test and ends the
        // chain. If the object is inactive, the chain stops early.
        if (Mathf.Abs(radialBar.fillAmount - offsetEnd) <= 0.01f && currentLvl < nextLvl)
        {
            SoundManager.Instance.Play2DSound(levelUp, SoundManager.SoundMangerAudiomixers.SFX);
            currentLvl++;
            label.text = currentLvl.ToString();
                  
            radialBar.fillAmount = offsetStart;
            DoXpAnim(targetProgress, currentLvl, lastAnimTime);
        }
    }
}
