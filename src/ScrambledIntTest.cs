/*
 * Test harness drawing three buttons, also in edit mode. Serialize stores a two-entry dictionary
 * of ScrambledInt values as text in m_serializedData, Deserialize reads that text back into a
 * local that is not kept, and Maths runs a fixed sequence of ScrambledInt operations and copies
 * the plain result into m_mathResult.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

[ExecuteInEditMode]
public class ScrambledIntTest : MonoBehaviour
{
    ScrambledInt m_test = new ScrambledInt(0);
    public string m_serializedData;
    public int m_mathResult;

    void OnGUI()
    {
        int oldFontSize = GUI.skin.button.fontSize;
        // Scales the font with screen width against a 1024 baseline: at 2048 pixels wide the size
        // is 36.
        GUI.skin.button.fontSize = Mathf.RoundToInt(18f * Screen.width * 1f / 1024f);

        float contentWidth = Screen.width;
        Rect buttonRect = new Rect(contentWidth * 0.01f, contentWidth * 0.01f, contentWidth * 0.17f, contentWidth * 0.04f);
        // Starts the first button one button height plus 10 pixels below the top margin.
        buttonRect.y += buttonRect.height + 10.0f;

        if (GUI.Button(buttonRect, "Serialize"))
        {
            Serialize();
        }
        buttonRect.y += buttonRect.height;
        if (GUI.Button(buttonRect, "Deserialize"))
        {
            Deserialize();
        }
        buttonRect.y += buttonRect.height;
        if (GUI.Button(buttonRect, "Maths"))
        {
            Maths();
        }

        // GUI.skin is shared, so the original font size is put back after drawing.
        GUI.skin.button.fontSize = oldFontSize;
    }

    public void Serialize()
    {
        Dictionary<string, ScrambledInt> data = new Dictionary<string, ScrambledInt>();
        data.Add("SomeKey", new ScrambledInt(10));
        data.Add("OtherKey", new ScrambledInt(1));
        
        m_serializedData = GFFSerializator<Dictionary<string, ScrambledInt>>.Serialize(data);
    }

    public void Deserialize()
    {
        Dictionary<string, ScrambledInt> readValue = GFFSerializator<Dictionary<string, ScrambledInt>>.Deserialize(m_serializedData);
    }

    public void Maths()
    {
        // Assign runs first, so each press starts from 10 regardless of earlier results.
        m_test.Assign(10);
        m_test.Add(2);
        m_test.Subtract(5);
        if (m_test >= 2)
        {
            m_test.DivideBy(3);
        }
        m_mathResult = m_test.GetUnsafeValue();
    }
}
