// Stand-in for the FxPro image effect (FxPro, FxProNS): a camera component that keeps its settings and draws nothing.
using UnityEngine;

namespace FxProNS
{
	public enum EffectsQuality
	{
		High,
		VeryHigh
	}

	/// <summary>Depth-of-field settings.</summary>
	public class DOFHelperParams
	{
		public bool AutoFocus;
		public float FocalLengthMultiplier;
		public float DepthCompression;
		public float DOFBlurSize;
		public Transform Target;
	}
}

public class FxPro : MonoBehaviour
{
	public FxProNS.EffectsQuality Quality;
	public bool DOFEnabled;
	public FxProNS.DOFHelperParams DOFParams = new FxProNS.DOFHelperParams();
	public bool BloomEnabled;
	public bool ColorEffectsEnabled;
	public bool LensCurvatureEnabled;
	public float LensDirtIntensity;
	public bool ChromaticAberration;
	public float FilmGrainIntensity;
	public float FilmGrainTiling;
	public float VignettingIntensity;
	public bool BlurCOCTexture;
}
