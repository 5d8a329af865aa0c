/*
 * Fades the UI Text on the same object fully in or out over a quarter of a second using DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TacticTextController : MonoBehaviour {

    private Text myText;

    void Awake()
    {
        myText = GetComponent<Text>();
    }

    public void Toggle(bool _enable)
    {
        if(_enable)
        {
            myText.DOFade(1, .25f);
        } else
        {
            myText.DOFade(0, .25f);
        }
    }
}
