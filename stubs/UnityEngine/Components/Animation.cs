// Stand-in for the Unity engine's legacy Animation component and its clips (UnityEngine): Animation,
// AnimationState, AnimationClip and AnimationEvent keep their clips, speeds and events; nothing plays. An Animation
// holds the clips its data lists ("m_Animations", as the engine serialises them) besides its default clip.
using System.Collections.Generic;
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		[SerializeField]
		private AnimationClip[] m_Animations = new AnimationClip[0];

		/// The default clip, played by Play().
		public AnimationClip clip { get; set; }

		/// The state of the named clip (made on first use).
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!m_states.TryGetValue(name, out state))
				{
					AnimationClip stateClip = GetClip(name);
					state = new AnimationState(name, stateClip != null ? stateClip.length : 0f);
					m_states[name] = state;
				}
				return state;
			}
		}

		/// The clip of that name among the clips this component holds: the default clip and the listed ones.
		public AnimationClip GetClip(string name)
		{
			if (clip != null && clip.name == name)
				return clip;
			foreach (AnimationClip listed in m_Animations)
				if (listed != null && listed.name == name)
					return listed;
			return null;
		}

		public bool Play()
		{
			return clip != null;
		}

		public bool Play(string animation)
		{
			return GetClip(animation) != null;
		}

		public void CrossFade(string animation)
		{
		}

		public void CrossFade(string animation, float fadeLength)
		{
		}

		public AnimationState PlayQueued(string animation)
		{
			return this[animation];
		}
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public string name { get; set; }
		public float length { get; private set; }
		public float speed { get; set; } = 1f;
		public float normalizedTime { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }

		/// The argument a receiving method with a parameter of the given type gets.
		internal object Argument(System.Type type)
		{
			if (type == typeof(float))
				return floatParameter;
			if (type == typeof(int))
				return intParameter;
			if (type == typeof(string))
				return stringParameter;
			if (type == typeof(AnimationEvent))
				return this;
			return objectReferenceParameter;
		}
	}
}
