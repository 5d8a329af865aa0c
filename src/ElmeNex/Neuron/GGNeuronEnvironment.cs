
namespace ElmeNex.Neuron
{
	/// <summary>Environment the analytics data is filed under.</summary>
	public enum GGNeuronEnvironment
	{
		NOTAPPLICABLE,
		DEVELOPMENT,
		EXTERNAL
	}
}
