/*
 * Overlay for the end of the intro that starts hidden. On Open it fades the background in from
 * transparent over 1 s, and the logo 0.2 s later. When the logo finishes, it shows the sentence,
 * sets HasEnded, and 0.6 s later starts a pulsing tap prompt.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IntroEndsLogo : MonoBehaviour {
    public Image background;
    public Image logo;
    public AudioClip jingle;

    public Text introSentence;
    public Text touchToContinue;

    /// <summary>
    /// Becomes true when the logo fade completes; the intro waits for it before accepting the exit
    /// tap.
    /// </summary>
    public bool HasEnded { get; private set; }

	void Awake() {
        introSentence.gameObject.SetActive(false);
        touchToContinue.gameObject.SetActive(false);
        gameObject.SetActive(false);
	}

    public void Open() {
        gameObject.SetActive(true);
        background.DOFade(0, 1).From();
        logo.DOFade(0, 1).From().SetDelay(0.2f).OnComplete(() => {
            introSentence.gameObject.SetActive(true);
            Invoke("TouchToContinue", 0.6f);
            HasEnded = true;
        });

    }

    private void TouchToContinue() {
        touchToContinue.gameObject.SetActive(true);
        DOTween.ToAlpha(() => touchToContinue.color, x => touchToContinue.color = x, 0.0f, 1.5f).
            SetLoops(-1, LoopType.Yoyo).From();
    }
}
