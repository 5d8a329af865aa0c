using UnityEngine;

namespace ElmeNex.Neuron
{
	/// <summary>
	/// The analytics session: started once per run with the player's id, the services to report to
	/// and the environment, and available from then on.
	/// </summary>
	public class GGNeuron : MonoBehaviour
	{
		private bool m_available;
		private AnalyticsPlatform m_platform;
		private string m_userId;
		private GGNeuronEnvironment m_environment;

		public void Initialize(AnalyticsPlatform _platform, string _userId, GGNeuronEnvironment _environment)
		{
			m_platform = _platform;
			m_userId = _userId;
			m_environment = _environment;
			m_available = true;
		}

		public bool IsNeuronAvailable()
		{
			return m_available;
		}
	}
}
