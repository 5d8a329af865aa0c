/*
 * Shows a looping fill spinner while an image loads, then swaps it for a texture on a RawImage
 * once SetTexture is called. Enabling starts the spinner and disabling clears both images. Every
 * tween uses this component as its id, so Hide and SetTexture can stop the loop.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Helper class for showing a preview of various images in a button's icon
/// </summary>
public class RenderTextureImage : MonoBehaviour
{
    public bool showLoading = true;
    public Image img { get; private set; }

    public RawImage rawImg { get; private set; }

    /// <summary>
    /// True while the spinner is shown: after ShowLoading and before SetTexture or Hide.
    /// </summary>
    public bool IsBusy { get { return img != null && img.enabled; } }
    
    void Awake()
    {
        img = GetComponentInChildren<Image>();
        rawImg = GetComponentInChildren<RawImage>();
        img.enabled = false;
        rawImg.enabled = false;
    }

    void OnEnable()
    {
        ShowLoading();
    }

    void OnDisable()
    {
        Hide();
    }
    
    public void ShowLoading()
    {
        if (showLoading)
        {
            // Returning here avoids restarting a spinner that is already looping.
            if (img.enabled)
            {
                return;
            }
            
            img.enabled = true;
            PlayLoading();
        }
        else
        {
            img.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        if (this == null)
        {
            return;
        }

        DOTween.Kill(this);

        if (img != null)
        {
            img.enabled = false;
        }   

        if (rawImg != null)
        {
            // Only the reference is dropped; the texture itself is not destroyed here.
            rawImg.texture = null;
            rawImg.enabled = false;
        }
    }

    public void Remove(bool _reset = true)
    {
        Hide();

        if (_reset)
        {
            ShowLoading();
        }
    }

    public void SetTexture(Texture _texture)
    {
        DOTween.Kill(this);
        img.enabled = false;
        rawImg.texture = _texture;
        rawImg.enabled = true;
    }

    void PlayLoading()
    {
        // Flipping direction each pass alternates a clockwise fill from 0 to 1 with a
        // counter-clockwise empty from 1 to 0, each 0.9 s. The first pass depends on the Image's
        // initial fillClockwise.
        img.fillClockwise = !img.fillClockwise;

        float target = 1;
        float current = 0;

        Ease refEase = Ease.InCubic;

        if (!img.fillClockwise)
        {
            target = 0;
            current = 1;
            refEase = Ease.OutCubic;
        }
        DOTween.Kill(this);
        img.fillAmount = current;
        // OnComplete calls this method again, so the loop runs until a Kill with this id.
        DOTween.To(() => img.fillAmount, x => img.fillAmount = x, target, 0.9f).SetId(this).SetEase(refEase).OnComplete(PlayLoading);

    }
}
