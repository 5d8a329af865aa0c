/*
 * Fills the dropdown with one empty option per pixel row of the target graphic's texture. Each
 * option is shown by pointing a RawImage's uvRect at that row. Setup runs once, either from Start
 * in play mode or from the first OnValueChanged. CreateDropdownList resets itemCounter so that
 * CreateItem gives items rows 0, 1, 2… in creation order. Choosing an index updates the preview
 * and turns the index into ChannelValue through ClanBannerBlitter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A UI dropdown designed to present a list of color swatches to choose from
// Inspector assignments: Value = index in dropdown that matches the current color.
public class UISwatch : Dropdown
{
    private bool isSetup = false;
    private int swatchCount = 0;
    /// <summary>
    /// Stays 0xFF until OnValueChanged runs.
    /// </summary>
    private byte channelValue = 0xFF;

    private RawImage rawImage;
    private int itemCounter;

    public byte ChannelValue
    {
        get { return channelValue; }
    }

    protected override void Start()
    {
        if (Application.isPlaying && !isSetup)
        {
            Setup();
        }

        base.Start();
    }

    protected override GameObject CreateDropdownList(GameObject template)
    {
        // Resetting here numbers the items from 0 each time the list opens.
        itemCounter = 0;
        return base.CreateDropdownList(template);
    }

    protected override DropdownItem CreateItem(DropdownItem itemTemplate)
    {
        DropdownItem item = base.CreateItem(itemTemplate);
        RawImage rawimage = item.toggle.targetGraphic.GetComponent<RawImage>();
        if (rawimage != null)
        {
            rawimage.uvRect = GetUVRectForIndex(itemCounter);
        }
        itemCounter++;
        return item;
    }

    public void OnValueChanged(int newValue)
    {
        if (!isSetup)
        {
            Setup();
        }

        if (newValue != value)
        {
            value = newValue;
        }

        if (rawImage != null)
        {
            rawImage.uvRect = GetUVRectForIndex(newValue);
        }

        channelValue = ClanBannerBlitter.ConvertSwatchIndex((byte)value, swatchCount);
    }

    private void Setup()
    {
        isSetup = true;
        rawImage = targetGraphic.GetComponent<RawImage>();
        if (rawImage != null)
        {
            // The texture height sets the swatch count, one swatch per pixel row.
            swatchCount = targetGraphic.mainTexture.height;
            List<OptionData> options = new List<OptionData>();
            for (int i = 0; i < swatchCount; i++)
            {
                options.Add(new OptionData());
            }

            ClearOptions();
            AddOptions(options);
        }
    }

    private Rect GetUVRectForIndex(int index)
    {
        // A zero-size rect that samples the center of row index, counted from the top. With 8
        // rows, index 0 gives y = 1 - 0.5/8 = 0.9375.
        return new Rect(0.5f, 1f - (index + 0.5f) * 1f / swatchCount, 0f, 0f);
    }
}
