/*
 * Fills one row of a fighter detail panel in one of two modes: a localized title with a text
 * value, or the rarity title with a row of stars. Each Initialize call switches which of the value
 * text and star group is visible, so one row can be reused for either mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailRow : MonoBehaviour 
{
    public Text infoTitleTxt;
    public Text infoValueTxt;
    public Image[] starsImgs;

    public Image backgroundImg;
    public GameObject starsGrp;

    public void Initialize(string _infoKey, string _value, bool _showBg)
    {
        this.infoTitleTxt.text = RebornLocalization.Get(_infoKey);
        this.infoTitleTxt.ArabicFix();
        // A CRITICAL_CHANCES value is parsed as a fraction and shown as a percentage, so "0.25"
        // becomes "25%". Parsing throws on non-numeric text.
        this.infoValueTxt.text = !_infoKey.Equals("CRITICAL_CHANCES") ? _value : (float.Parse(_value) * 100.0f).ToString() + "%";
        this.backgroundImg.enabled = _showBg;
        this.starsGrp.gameObject.SetActive(false);
        this.infoValueTxt.gameObject.SetActive(true);
    }

    public void Initialize(Rarity _rarity, bool _showBg)
    {
        this.infoTitleTxt.text = RebornLocalization.Get("_RARITY");
        this.infoTitleTxt.ArabicFix();
        for(int index = 0; index < this.starsImgs.Length; index++)
        {
            // Stars up to and including the rarity's integer value are shown, so rarity 0 shows
            // one star and 2 shows three.
            this.starsImgs[index].gameObject.SetActive(index <= (int)_rarity);
        }
        this.backgroundImg.enabled = _showBg;
        this.starsGrp.gameObject.SetActive(true);
        this.infoValueTxt.gameObject.SetActive(false);
    }
}
