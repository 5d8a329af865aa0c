// Stand-in for the Unity engine's ParticleSystem (UnityEngine): play state and main-module values are
// kept (the module is a struct holding a reference back to its system, as in Unity); no particle is
// simulated or drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		private float m_duration = 5f;
		private MinMaxCurve m_startLifetime = 5f;
		private MinMaxGradient m_startColor = Color.white;

		public bool isPlaying { get; private set; }

		public MainModule main => new MainModule(this);

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Pause(bool withChildren)
		{
			isPlaying = false;
		}

		/// Nothing is simulated: the call only brings the system to rest.
		public void Simulate(float t, bool withChildren)
		{
			isPlaying = false;
		}

		public void Emit(int count)
		{
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public float duration
			{
				get { return m_system.m_duration; }
				set { m_system.m_duration = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return m_system.m_startLifetime; }
				set { m_system.m_startLifetime = value; }
			}

			public MinMaxGradient startColor
			{
				get { return m_system.m_startColor; }
				set { m_system.m_startColor = value; }
			}
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public Color color { get; set; }

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
