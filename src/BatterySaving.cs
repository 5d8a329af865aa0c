/*
 * Switches Unity's target frame rate through one static mode property: Low and Med cap it at 30
 * fps, High and None at 60. vSync is turned off so that the cap applies.
 */
using UnityEngine;

/// <summary>
/// To discharge the battery slowly we need to control the application frame rate based on the application state.
/// The menus are mostly static, therefore we can reduce the framerate from 60 to 30 fps for non-playable parts.
/// </summary>
public static class BatterySaving 
{
	public enum FrameRateMode { None, Low, Med, High }
    private static FrameRateMode m_frameRateMode;
    public static FrameRateMode Mode 
	{
        get {
			return m_frameRateMode;
		}
		set 
		{
			// Unity settings change only when the mode changes. The field starts as None, so
			// assigning None before any other mode leaves targetFrameRate and vSyncCount as they
			// are.
			if (value != m_frameRateMode) 
			{
				m_frameRateMode = value;
				switch (m_frameRateMode) {
				case FrameRateMode.Low:
					Application.targetFrameRate = 30;
					break;
				case FrameRateMode.Med:
					Application.targetFrameRate = 30;
					break;
				case FrameRateMode.High:
					Application.targetFrameRate = 60;
					break;
				default:
					Application.targetFrameRate = 60;
					break;
				}
				QualitySettings.vSyncCount = 0; //in case it was 2 vsync will override the targetFrameRate and will stay in 30;
			}
		}
    }   
}
