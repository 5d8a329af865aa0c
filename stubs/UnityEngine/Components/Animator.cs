// Stand-in for the Unity engine's Animator (UnityEngine): parameters (floats, ints, bools, triggers) are
// kept, floats read back; Play/CrossFade make the named state current, and its normalized time runs with
// Time.time at the animator's speed over a one-second clip, so code waiting for a state to end sees it
// end. Nothing is posed or moved.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// Length given to every state: no clip data exists here.
		private const float k_stateLength = 1f;

		private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		private int m_stateHash;
		private float m_stateStartTime;
		private float m_stateStartNormalized;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

		/// True once a controller is set, as with a controller bound in Unity.
		public bool hasBoundPlayables => runtimeAnimatorController != null;

		public bool isHuman => avatar != null && avatar.isHuman;
		public bool isMatchingTarget => false;
		public Vector3 velocity => Vector3.zero;
		public Vector3 bodyPosition => transform.position;

		/// A stable hash of the name (CRC-32), the same for the same name in every run.
		public static int StringToHash(string name)
		{
			return (int)Crc32.Of(name);
		}

		public void SetFloat(string name, float value)
		{
			m_floats[StringToHash(name)] = value;
		}

		public void SetFloat(int id, float value)
		{
			m_floats[id] = value;
		}

		/// Damping is not simulated: the value is set at once.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			SetFloat(name, value);
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			return m_floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetInteger(string name, int value)
		{
			m_ints[StringToHash(name)] = value;
		}

		public void SetBool(string name, bool value)
		{
			m_bools[StringToHash(name)] = value;
		}

		/// A trigger is a bool set until reset (no transition consumes it here).
		public void SetTrigger(string name)
		{
			m_bools[StringToHash(name)] = true;
		}

		public void ResetTrigger(string name)
		{
			m_bools[StringToHash(name)] = false;
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_stateHash = stateNameHash;
			m_stateStartTime = Time.time;
			m_stateStartNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		/// Switches at once (no blending).
		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Play(stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float elapsed = (Time.time - m_stateStartTime) * speed;
			return new AnimatorStateInfo(m_stateHash, m_stateStartNormalized + (elapsed > 0f ? elapsed / k_stateLength : 0f), k_stateLength);
		}

		/// No transition is ever under way, so there is no next state.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return default(AnimatorStateInfo);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return default(AnimatorTransitionInfo);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		/// One clip for the current state, of the state's length and with no events.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip = new AnimationClip();
			clip.length = k_stateLength;
			return new AnimatorClipInfo[] { new AnimatorClipInfo(clip) };
		}

		/// No skeleton exists here: the child named after the bone if there is one, else the
		/// animator's own transform.
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string boneName = humanBoneId.ToString();
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				if (t.name.EndsWith(boneName, StringComparison.Ordinal))
				{
					return t;
				}
			}
			return transform;
		}

		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
		{
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
		}

		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
		{
		}

		/// Parameters and the current state go back to their defaults.
		public void Rebind()
		{
			m_floats.Clear();
			m_ints.Clear();
			m_bools.Clear();
			m_stateHash = 0;
			m_stateStartTime = Time.time;
			m_stateStartNormalized = 0f;
		}

		public void Update(float deltaTime)
		{
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly int m_shortNameHash;
		private readonly float m_normalizedTime;
		private readonly float m_length;

		internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length)
		{
			m_shortNameHash = shortNameHash;
			m_normalizedTime = normalizedTime;
			m_length = length;
		}

		public int shortNameHash => m_shortNameHash;
		public float normalizedTime => m_normalizedTime;
		public bool loop => false;
		public int tagHash => 0;

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_shortNameHash;
		}

		/// No controller data (and so no state tags) exists here. An animator at rest (no state played,
		/// or the played state ended) is taken to be in its idle state, whatever tag is asked for, so
		/// code that waits for a fighter to be idle sees it idle; a state still playing has no tag.
		public bool IsTag(string tag)
		{
			return m_shortNameHash == 0 || m_normalizedTime >= 1f;
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash => 0;
	}

	public struct AnimatorClipInfo
	{
		private readonly AnimationClip m_clip;

		internal AnimatorClipInfo(AnimationClip clip)
		{
			m_clip = clip;
		}

		public AnimationClip clip => m_clip;
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public class RuntimeAnimatorController : Object
	{
	}

	/// Clip overrides kept by the name of the clip they replace.
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip clip;
				return m_overrides.TryGetValue(name, out clip) ? clip : null;
			}
			set { m_overrides[name] = value; }
		}

		/// Each override as (a clip named like the one replaced, the replacement).
		public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			overrides.Clear();
			foreach (KeyValuePair<string, AnimationClip> pair in m_overrides)
			{
				overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(new AnimationClip { name = pair.Key }, pair.Value));
			}
		}
	}

	public class Avatar : Object
	{
		public bool isHuman => false;
	}

	public enum AvatarTarget
	{
		Root = 0
	}

	public enum HumanBodyBones
	{
		Hips = 0
	}

	public struct MatchTargetWeightMask
	{
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}

		public Vector3 positionXYZWeight { get; set; }
		public float rotationWeight { get; set; }
	}
}
