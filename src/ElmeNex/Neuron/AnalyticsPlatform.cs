
namespace ElmeNex.Neuron
{
	/// <summary>Which analytics services the neuron reports to.</summary>
	public enum AnalyticsPlatform
	{
		BOTH_ANALYTICS
	}
}
