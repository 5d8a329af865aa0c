// Stand-in for the Unity engine's Animator (UnityEngine): it plays the data of its controller. Parameters (floats,
// ints, bools, triggers) are kept; each frame (the engine's animation step, after Update and the coroutines) the
// current state's transitions are checked against them, the state's time runs on at the animator's speed, the events
// of its clip whose times were passed are sent to the object's scripts (as the engine's animation events, by
// SendMessage), and a state that is not looping goes, once its clip has ended, to its next state (the default state
// unless it names one). Play/CrossFade make the named state current at once (no blending). Nothing is posed; the
// state's root-motion speed is only reported (velocity), never applied. State behaviours (StateMachineBehaviour) listed
// by the data run as the engine runs them, in the animation step: each animator has its own instances, made from the
// data when it first plays; OnStateMachineEnter goes to the controller's own behaviours when the animator enters its
// state machine (its first step, and the first after Rebind or a new controller), then OnStateExit to the behaviours of
// the state left, OnStateEnter to those of the state entered and, on each later step in it, OnStateUpdate (the
// controller's own behaviours get these for every state, as a state machine's do in the engine).
//
// Controller data: a RuntimeAnimatorController asset, <path>.json under Resources (a prefab's Animator names it as
// "runtimeAnimatorController": { "$asset": "<path>" }), the plainest form of an engine animator controller:
//   { "defaultState": "Idle",                  (the state entered first and after Rebind; default: the first state)
//     "triggers": [ "attack", ... ],             (the parameters that are triggers; the others are bools, ints, floats)
//     "states": [ { "name": "Idle",              (Play/CrossFade/IsName use it)
//                   "tag": "IdleTag",            (optional: IsTag / tagHash)
//                   "clip": "Idle",              (optional, default the state's name: the clip an override may replace)
//                   "length": 1.0,               (the clip's length in seconds, default 1)
//                   "loop": true,                (optional: a looping state plays until a transition leaves it)
//                   "speed": 0,                  (optional: root-motion speed forward, m/s, reported as velocity)
//                   "next": "Idle",              (optional: where a state that is not looping goes when its clip ends)
//                   "events": [ { "time": 0.4, "function": "AttackHitAnimationEvent",
//                                 "floatParameter": 0, "stringParameter": null } ],   (optional, times in seconds)
//                   "transitions": [ transition, ... ] } ],   (optional: leave this state when their conditions hold)
//                   "behaviours": [ behaviour, ... ] } ],   (optional: this state's behaviours)
//     "anyState": [ transition, ... ],          (optional: leave any state when their conditions hold; checked first)
//     "behaviours": [ behaviour, ... ] }        (optional: the state machine's own behaviours)
//   behaviour: { "type": "BehaviourStateNotification", "fields": { "stateName": "StandUp", "customTime": 0.9 } }
//              (a StateMachineBehaviour class and its fields, as a prefab's component: Resources.cs)
//   transition: { "to": "Attack", "canTransitionToSelf": false,
//                 "conditions": [ { "parameter": "attack", "mode": "If" | "IfNot" | "Greater" | "Less" | "Equals" |
//                                   "NotEqual", "threshold": 0 } ] }
//   A trigger (named in "triggers") is set until a transition using it is taken, which resets (consumes) it. A controller with no
//   states (one made in code) keeps the former plain behaviour: a played state ends after one second and an animator
//   at rest counts as idle, whatever tag is asked for.
// AnimatorOverrideController: a clip set for a state's clip name replaces that state's length and events.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// Length of a state played on a controller with no states.
		private const float k_stateLength = 1f;

		private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		private RuntimeAnimatorController m_controller;
		/// The current state: its index in the controller's states (-1: none), or, with no states, its name's hash.
		private int m_stateIndex = -1;
		private int m_stateHash;
		/// Seconds played in the current state (at the animator's speed).
		private float m_stateTime;
		private float m_stateStartTime;
		private float m_stateStartNormalized;
		/// Counts the entries into a state, so that a state entered again is told so.
		private int m_entries;
		/// Each animator's state behaviours, kept beside it (not in a field, so that a copied animator makes its own).
		private static readonly ConditionalWeakTable<Animator, Running> s_running = new ConditionalWeakTable<Animator, Running>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set
			{
				m_controller = value;
				s_running.Remove(this);
				EnterState(DefaultStateIndex(), 0f);
			}
		}

		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

		/// True once a controller is set, as with a controller bound in Unity.
		public bool hasBoundPlayables => runtimeAnimatorController != null;

		public bool isHuman => avatar != null && avatar.isHuman;
		public bool isMatchingTarget => false;
		/// The current state's root-motion speed, forward.
		public Vector3 velocity
		{
			get
			{
				AnimatorControllerState state = CurrentState();
				return state == null ? Vector3.zero : transform.forward * (state.speed * speed);
			}
		}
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

		/// A trigger is a bool set until a transition that uses it is taken, or until reset.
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

		/// The named state becomes current at the given normalized time; a controller with states ignores a name it
		/// does not have, as the engine does.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			if (HasStates())
			{
				int index = StateIndex(stateNameHash);
				if (index >= 0)
				{
					EnterState(index, start * StateLength(m_controller.Base().states[index]));
				}
				return;
			}
			m_stateHash = stateNameHash;
			m_stateStartTime = Time.time;
			m_stateStartNormalized = start;
		}

		/// Switches at once (no blending).
		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Play(stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorControllerState state = CurrentState();
			if (state != null)
			{
				float length = StateLength(state);
				return new AnimatorStateInfo(StringToHash(state.name), length > 0f ? m_stateTime / length : 1f, length,
					string.IsNullOrEmpty(state.tag) ? 0 : StringToHash(state.tag), state.loop, true);
			}
			float elapsed = (Time.time - m_stateStartTime) * speed;
			return new AnimatorStateInfo(m_stateHash, m_stateStartNormalized + (elapsed > 0f ? elapsed / k_stateLength : 0f), k_stateLength, 0, false, false);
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

		/// The current state's clip (an override's clip when one replaces it), with its length and events.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimatorControllerState state = CurrentState();
			AnimationClip clip = state != null ? Clip(state) : null;
			if (clip == null)
			{
				clip = new AnimationClip();
				clip.length = k_stateLength;
			}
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
			s_running.Remove(this);
			EnterState(DefaultStateIndex(), 0f);
		}

		/// Plays the given time at once, as the engine's manual update does.
		public void Update(float deltaTime)
		{
			Step(deltaTime);
		}

		#region Playing the controller's data
		/// The engine's animation step: every active, enabled animator of a live object plays the frame's time.
		internal static void UpdateAll(float deltaTime)
		{
			foreach (GameObject go in EngineLoop.s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					Animator animator = c as Animator;
					if (animator != null && !animator.m_Destroyed && animator.enabled)
					{
						animator.Step(deltaTime);
					}
				}
			}
		}

		/// One step: a transition whose conditions hold is taken; the state's time runs on and the events passed
		/// are sent; a state that is not looping goes to its next state once its clip has ended.
		private void Step(float deltaTime)
		{
			if (!HasStates() || m_stateIndex < 0)
			{
				return;
			}
			AnimatorControllerState state = CurrentState();
			AnimatorControllerTransition transition = FindTransition(m_controller.Base().anyState, true) ?? FindTransition(state.transitions, false);
			if (transition != null)
			{
				Consume(transition);
				EnterState(StateIndex(StringToHash(transition.to)), 0f);
				state = CurrentState();
			}
			AnimationClip clip = Clip(state);
			float length = clip.length;
			float from = m_stateTime;
			float to = from + deltaTime * speed;
			m_stateTime = to;
			int index = m_stateIndex;
			SendEvents(clip, from, to, length, state.loop);
			if (m_stateIndex == index && !state.loop && to >= length)
			{
				string next = string.IsNullOrEmpty(state.next) ? DefaultState().name : state.next;
				EnterState(StateIndex(StringToHash(next)), 0f);
			}
			RunBehaviours();
		}

		/// The state behaviours' part of the step: the state machine entered, the state left and the one entered, or
		/// the state played on.
		private void RunBehaviours()
		{
			if (m_Destroyed || m_stateIndex < 0)
			{
				return;
			}
			Running running = s_running.GetValue(this, a => new Running(a.m_controller.Base()));
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			if (running.entry == m_entries)
			{
				foreach (StateMachineBehaviour b in running.Of(m_stateIndex))
				{
					b.OnStateUpdate(this, info, 0);
				}
				running.info = info;
				return;
			}
			if (!running.machineEntered)
			{
				running.machineEntered = true;
				foreach (StateMachineBehaviour b in running.machine)
				{
					b.OnStateMachineEnter(this, StringToHash("Base Layer"));
				}
			}
			int left = running.index;
			AnimatorStateInfo leftInfo = running.info;
			int index = m_stateIndex;
			running.entry = m_entries;
			running.index = index;
			running.info = info;
			if (left >= 0)
			{
				foreach (StateMachineBehaviour b in running.Of(left))
				{
					b.OnStateExit(this, leftInfo, 0);
				}
			}
			foreach (StateMachineBehaviour b in running.Of(index))
			{
				b.OnStateEnter(this, info, 0);
			}
		}

		/// An animator's instances of its controller's state behaviours and what they were last told.
		private sealed class Running
		{
			internal readonly StateMachineBehaviour[] machine;
			private readonly StateMachineBehaviour[][] m_states;
			internal bool machineEntered;
			internal int entry = -1;
			internal int index = -1;
			internal AnimatorStateInfo info;

			internal Running(RuntimeAnimatorController data)
			{
				machine = Instances(data.behaviours);
				m_states = new StateMachineBehaviour[data.states.Length][];
				for (int i = 0; i < m_states.Length; i++)
				{
					m_states[i] = Instances(data.states[i].behaviours);
				}
			}

			/// The behaviours of a state: the state machine's, then the state's own.
			internal IEnumerable<StateMachineBehaviour> Of(int state)
			{
				if (machine.Length == 0)
				{
					return m_states[state];
				}
				List<StateMachineBehaviour> all = new List<StateMachineBehaviour>(machine);
				all.AddRange(m_states[state]);
				return all;
			}

			private static StateMachineBehaviour[] Instances(AnimatorControllerBehaviour[] data)
			{
				List<StateMachineBehaviour> made = new List<StateMachineBehaviour>();
				foreach (AnimatorControllerBehaviour d in data ?? new AnimatorControllerBehaviour[0])
				{
					StateMachineBehaviour b = Resources.Instance(d.type, d.fields, typeof(StateMachineBehaviour)) as StateMachineBehaviour;
					if (b != null)
					{
						made.Add(b);
					}
				}
				return made.ToArray();
			}
		}

		/// Sends the events whose times lie in [from, to) of the clip (wrapping round a looping clip) to the scripts
		/// of this object; one that changes the state stops the rest.
		private void SendEvents(AnimationClip clip, float from, float to, float length, bool loop)
		{
			AnimationEvent[] events = clip.events;
			if (events == null || events.Length == 0)
			{
				return;
			}
			int index = m_stateIndex;
			float start = from;
			while (start < to)
			{
				float cycle = loop && length > 0f ? Mathf.Floor(start / length) * length : 0f;
				float end = loop && length > 0f ? Mathf.Min(to, cycle + length) : to;
				foreach (AnimationEvent e in events)
				{
					float at = cycle + e.time;
					if (at >= start && at < end)
					{
						Send(e);
						if (m_stateIndex != index || m_Destroyed)
						{
							return;
						}
					}
				}
				if (!loop || length <= 0f)
				{
					return;
				}
				start = end;
			}
		}

		/// An animation event goes to each script of the object with a method of its name, with the argument of the
		/// method's parameter type, as the engine sends it.
		private void Send(AnimationEvent e)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in gameObject.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				System.Reflection.MethodInfo m = mb != null && !mb.m_Destroyed ? Messages.Find(mb.GetType(), e.functionName) : null;
				if (m == null)
				{
					continue;
				}
				System.Reflection.ParameterInfo[] ps = m.GetParameters();
				Messages.Call(mb, m, ps.Length == 0 ? null : new[] { e.Argument(ps[0].ParameterType) });
			}
		}

		private AnimatorControllerTransition FindTransition(AnimatorControllerTransition[] transitions, bool fromAnyState)
		{
			if (transitions == null)
			{
				return null;
			}
			foreach (AnimatorControllerTransition t in transitions)
			{
				int target = StateIndex(StringToHash(t.to));
				if (target < 0 || (fromAnyState && target == m_stateIndex && !t.canTransitionToSelf))
				{
					continue;
				}
				bool holds = true;
				foreach (AnimatorCondition c in t.conditions ?? new AnimatorCondition[0])
				{
					holds &= Holds(c);
				}
				if (holds)
				{
					return t;
				}
			}
			return null;
		}

		private bool Holds(AnimatorCondition condition)
		{
			int id = StringToHash(condition.parameter);
			bool flag;
			int integer;
			float number;
			float value = m_ints.TryGetValue(id, out integer) ? integer : m_floats.TryGetValue(id, out number) ? number : 0f;
			m_bools.TryGetValue(id, out flag);
			switch (condition.mode)
			{
				case "If":
					return flag;
				case "IfNot":
					return !flag;
				case "Greater":
					return value > condition.threshold;
				case "Less":
					return value < condition.threshold;
				case "Equals":
					return value == condition.threshold;
				case "NotEqual":
					return value != condition.threshold;
			}
			return false;
		}

		/// Taking a transition consumes the triggers its conditions use.
		private void Consume(AnimatorControllerTransition transition)
		{
			string[] triggers = m_controller.Base().triggers ?? new string[0];
			foreach (AnimatorCondition c in transition.conditions ?? new AnimatorCondition[0])
			{
				if (c.mode == "If" && Array.IndexOf(triggers, c.parameter) >= 0)
				{
					m_bools[StringToHash(c.parameter)] = false;
				}
			}
		}

		private void EnterState(int index, float time)
		{
			m_stateIndex = index;
			m_stateTime = time;
			m_entries++;
		}

		private bool HasStates()
		{
			RuntimeAnimatorController data = m_controller != null ? m_controller.Base() : null;
			return data != null && data.states != null && data.states.Length > 0;
		}

		private AnimatorControllerState CurrentState()
		{
			return HasStates() && m_stateIndex >= 0 && m_stateIndex < m_controller.Base().states.Length ? m_controller.Base().states[m_stateIndex] : null;
		}

		private AnimatorControllerState DefaultState()
		{
			int index = DefaultStateIndex();
			return index >= 0 ? m_controller.Base().states[index] : null;
		}

		private int DefaultStateIndex()
		{
			if (!HasStates())
			{
				return -1;
			}
			RuntimeAnimatorController data = m_controller.Base();
			int index = string.IsNullOrEmpty(data.defaultState) ? 0 : StateIndex(StringToHash(data.defaultState));
			return index >= 0 ? index : 0;
		}

		private int StateIndex(int nameHash)
		{
			AnimatorControllerState[] states = HasStates() ? m_controller.Base().states : new AnimatorControllerState[0];
			for (int i = 0; i < states.Length; i++)
			{
				if (StringToHash(states[i].name) == nameHash)
				{
					return i;
				}
			}
			return -1;
		}

		/// The state's clip: the override's replacement for its clip name, else the state's own length and events.
		private AnimationClip Clip(AnimatorControllerState state)
		{
			string clipName = string.IsNullOrEmpty(state.clip) ? state.name : state.clip;
			AnimatorOverrideController overrides = m_controller as AnimatorOverrideController;
			AnimationClip clip = overrides != null ? overrides[clipName] : null;
			if (clip != null)
			{
				return clip;
			}
			clip = new AnimationClip { name = clipName, length = state.length };
			clip.events = state.events ?? new AnimationEvent[0];
			return clip;
		}

		private float StateLength(AnimatorControllerState state)
		{
			return Clip(state).length;
		}
		#endregion
	}

	public struct AnimatorStateInfo
	{
		private readonly int m_shortNameHash;
		private readonly float m_normalizedTime;
		private readonly float m_length;
		private readonly int m_tagHash;
		private readonly bool m_loop;
		private readonly bool m_fromData;

		internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length, int tagHash, bool loop, bool fromData)
		{
			m_shortNameHash = shortNameHash;
			m_normalizedTime = normalizedTime;
			m_length = length;
			m_tagHash = tagHash;
			m_loop = loop;
			m_fromData = fromData;
		}

		public int shortNameHash => m_shortNameHash;
		public float normalizedTime => m_normalizedTime;
		public float length => m_length;
		public bool loop => m_loop;
		public int tagHash => m_tagHash;

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_shortNameHash;
		}

		/// The state's tag. With no controller data (no states), an animator at rest (no state played, or the
		/// played state ended) is taken to be in its idle state, whatever tag is asked for, and a state still
		/// playing has no tag.
		public bool IsTag(string tag)
		{
			if (m_fromData)
			{
				return m_tagHash == Animator.StringToHash(tag);
			}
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

	/// An animator controller's data (format at the top of this file). A ScriptableObject here only so that it
	/// loads from Resources as an asset, as the engine's controller does.
	public class RuntimeAnimatorController : ScriptableObject
	{
		public string defaultState;
		public string[] triggers;
		public AnimatorControllerState[] states;
		public AnimatorControllerTransition[] anyState;
		public AnimatorControllerBehaviour[] behaviours;

		/// The controller whose states play: this one, or the one an override wraps.
		internal virtual RuntimeAnimatorController Base()
		{
			return this;
		}
	}

	/// One state of a controller's data.
	public class AnimatorControllerState
	{
		public string name;
		public string tag;
		public string clip;
		public float length = 1f;
		public bool loop;
		public float speed;
		public string next;
		public AnimationEvent[] events;
		public AnimatorControllerTransition[] transitions;
		public AnimatorControllerBehaviour[] behaviours;
	}

	/// A state behaviour of a controller's data: its StateMachineBehaviour class and fields.
	public class AnimatorControllerBehaviour
	{
		public string type;
		public JObject fields;
	}

	/// A transition of a controller's data: to a state, when all its conditions hold.
	public class AnimatorControllerTransition
	{
		public string to;
		public bool canTransitionToSelf;
		public AnimatorCondition[] conditions;
	}

	public class AnimatorCondition
	{
		public string parameter;
		public string mode;
		public float threshold;
	}

	/// Clip overrides kept by the name of the clip they replace.
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		internal override RuntimeAnimatorController Base()
		{
			return runtimeAnimatorController != null ? runtimeAnimatorController.Base() : this;
		}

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
