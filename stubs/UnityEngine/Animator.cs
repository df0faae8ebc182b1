// Stand-in for the engine's Animator: a plain state machine in place of the controller asset. The host gives each
// animator its states (AddState: full path such as "Base Layer.Intro", the trigger that enters it, its length in
// seconds). It starts in "Base Layer.Idle"; a set trigger enters its state at the next Update; after the state's
// length it returns to idle. The frame loop updates it in unscaled time while it is active and enabled;
// deactivating or disabling it returns it to idle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly int hash;

		internal AnimatorStateInfo(int fullPathHash) { hash = fullPathHash; }

		public int fullPathHash { get { return hash; } }
	}

	public class Animator : Behaviour
	{
		[Serializable]
		internal class State
		{
			public float length;
			public int hash;
			public int triggerHash;
		}

		internal static readonly int IdleHash = StringToHash("Base Layer.Idle");

		[SerializeField] internal List<State> states = new List<State>();
		int current = IdleHash;
		float stateTime;
		readonly List<int> triggers = new List<int>();

		// Host setup: a state, the trigger that enters it and its length.
		public void AddState(string fullPath, string trigger, float length)
		{
			states.Add(new State { length = length, hash = StringToHash(fullPath), triggerHash = StringToHash(trigger) });
		}

		// A stable hash of the text (FNV-1a).
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char ch in name ?? "")
				{
					h ^= ch;
					h *= 16777619;
				}
				return (int)h;
			}
		}

		public void SetTrigger(int id)
		{
			if (!triggers.Contains(id)) triggers.Add(id);
		}

		public void ResetTrigger(int id) { triggers.Remove(id); }

		// normalizedTime 1 puts it at the end of the state, so the next Update returns it to idle.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			State state = Find(stateNameHash);
			current = stateNameHash;
			stateTime = state == null ? 0f : Math.Max(0f, normalizedTime) * state.length;
		}

		// The current state runs for deltaTime (back to idle at its end); then a set trigger enters its state.
		public void Update(float deltaTime)
		{
			if (current != IdleHash)
			{
				State state = Find(current);
				stateTime += deltaTime;
				if (state == null || stateTime >= state.length)
				{
					current = IdleHash;
					stateTime = 0f;
				}
			}
			foreach (State state in states)
			{
				if (triggers.Contains(state.triggerHash))
				{
					triggers.Remove(state.triggerHash);
					current = state.hash;
					stateTime = 0f;
					break;
				}
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(current); }

		State Find(int hash)
		{
			foreach (State state in states)
			{
				if (state.hash == hash) return state;
			}
			return null;
		}

		internal override void OnEngineDisable()
		{
			current = IdleHash;
			stateTime = 0f;
			triggers.Clear();
		}
	}
}
