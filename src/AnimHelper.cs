/*
 * Plays one Animator state through a trigger and reports when that state has finished, configured
 * as a serialized field in the inspector. Initialize hashes the layer-qualified state names and
 * creates a child GameObject. Trigger fires the trigger and records this helper as the latest one
 * on its animator in a static map shared by every helper. FinishCallback attaches a short-lived
 * MonoBlock that polls Status each LateUpdate and runs the callback once Status reports 1. End
 * jumps to the state's last frame and runs a pending callback at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimHelper
{
	#region MonoBlock Script For Coroutine Signature
	/// <summary>
	/// Per-callback driver that waits for startWait and runs routine once, the first time
	/// animStatus returns a positive value; one LateUpdate later it calls clear and destroys
	/// itself, while -1 or 0 keep it polling.
	/// </summary>
	class MonoBlock    :    MonoBehaviour
	{
		public Animator animator;
		public System.Func<int> animStatus;
		public  Action routine;
		public Action clear;
		public MonoBlock myComponent;
		
		bool started;
		bool ended;
		public void startWait()
		{
			started = true;
			ended = false;
		}
		
		void LateUpdate()
		{
			if (!started)
			{
				return;
			}
			
			if (!ended)
			{
				if (animStatus() > 0)
				{
					ended = true;
					if (routine != null)
					{
						routine();
					}
				}
			}
			else
			{    
				started = false;
				clear();
				// myComponent is this component, so only the component is destroyed and the
				// GameObject stays for later callbacks.
				Destroy(myComponent);
			}
		}
		
		public void skipRoutine()
		{
			routine = null;
		}
	}
	#endregion
	
	
	public Animator animator;
	public string layerName = "Base Layer";
	public string stateName;
	public string triggerName;
	[Tooltip("Do not restart animation again if already playing")]
	public bool triggerOnce = true;
	[Tooltip("Cancel the finish callback if another AnimHelper is triggered in this animator")]
	public bool cancelMode = true;
	[Tooltip("Have the animator simulate the first frame on trigger")]
	public bool syncTrigger = true;
	[Tooltip("(Optional, leave blank) The finish callback will only execute if this state is playing")]
	public string endStateName;
	
	int stateId;
	int triggerId;
	int endStateId;
	
	bool started = false;
	bool triggeredUser = false;
	bool triggeredStatus = false;
	bool monoSync = false;
	
	
	//ending
	bool ended = false;
	GameObject monoObject;
	MonoBlock monoBlock;
	Action finishRoutine;
	
	bool wasInitialized = false;
	
	public void Initialize(GameObject parent)
	{
		wasInitialized = true;
		
		// Status compares these with layer 0's fullPathHash, so stateName must be a layer 0 state,
		// hashed with its layer prefix, e.g. "Base Layer.Intro".
		stateId = Animator.StringToHash(layerName + "." + stateName);
		triggerId = Animator.StringToHash(triggerName);
		if (endStateName.Length > 0)
		{
			endStateId = Animator.StringToHash(layerName + "." + endStateName);
		}
		
		monoObject = new GameObject("AnimHelper " + stateName);
		monoObject.transform.SetParent(parent.transform, false);
		
		// Status reads network[animator] through the indexer, which throws for an absent key, so
		// the entry is created here.
		if (!network.ContainsKey(animator))
		{
			network.Add(animator, null);
		}
	}

	
	static Dictionary<Animator, AnimHelper> network = new  Dictionary<Animator, AnimHelper>();
	
	public void Trigger()
	{
		if (!wasInitialized)
		{
			Debug.LogError("AnimHelper was not initialized!");
		}

		if (animator != null && animator.isActiveAndEnabled)
		{            
			AnimatorStateInfo animState = animator.GetCurrentAnimatorStateInfo(0);
			if (animState.fullPathHash != stateId    
			    || (animState.fullPathHash == stateId && !triggerOnce))
			{
				network[animator] = this;
				animator.SetTrigger(triggerId);
				triggeredUser = true;
				triggeredStatus = true;
				ended = false;
				if(syncTrigger)
				{
					// A zero-length update evaluates the trigger's transition now instead of on
					// the next frame.
					animator.Update(0.0f);
				}
			}
		}
	}
	
	public void End()
	{
		ended = true;
		if (animator != null && animator.isActiveAndEnabled)
		{
			animator.ResetTrigger(triggerId);
			// Normalized time 1 jumps to the end of the state, and the update applies it at once.
			animator.Play(stateId, -1, 1);
			animator.Update(Time.deltaTime);
		}
		
		if (finishRoutine != null)
		{
			finishRoutine();
			// The block still sees ended and reports 1, so its routine is cleared to keep the
			// callback from running twice.
			monoBlock.skipRoutine();
			finishRoutine = null;
		}
	}
	
	/// <summary>
	/// Stays true from Trigger through the state's playback; before the state is first seen,
	/// triggeredUser alone keeps it true.
	/// </summary>
	public bool IsPlaying()
	{
		if(ended)
		{
			return false;
		}
		if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == stateId)
		{
			triggeredUser = false;
			started =  true;
			return true;
		}
		
		if (triggeredUser)
		{
			return true;
		}
		
		return false;
	}
	
	int Status()
	{
		if (animator == null)
		{
			return -1;
		}
		
		AnimatorStateInfo animState = animator.GetCurrentAnimatorStateInfo(0);
		
		// The first poll after Trigger only clears this flag, which gives the transition one frame
		// before the state is inspected.
		if (triggeredStatus)
		{
			triggeredStatus = false;
		}
		else
		{
			if (!started && animState.fullPathHash == stateId)
			{
				started =  true;
			}
			else
			{
				if(ended)
				{
					monoSync = true;
					return 1;
				}
				
				// Entering and then leaving the state counts as finished. It is vetoed with -1 if
				// endStateName is set and a different state follows, or if another helper on this
				// animator was triggered later.
				if (started && animState.fullPathHash != stateId)
				{
					started = false;
					
					
					if (endStateName.Length > 0)
					{
						if (animState.fullPathHash != endStateId)
						{
							return -1;
						}
					}
					
					if (network[animator] != this)
					{
						return -1;
					}
					monoSync = true;
					return 1;
				}
				else
				{
					// After a finish, 1 keeps being reported until ClearFinished resets monoSync.
					if (monoSync)
					{
						return 1;
					}
				}
			}
		}
		
		return 0;
	}
	
	void ClearFinished()
	{
		monoSync = false;
		ended = true;
	}
	
	public void FinishCallback(Action routine)
	{
		finishRoutine = routine;
		monoBlock = monoObject.AddComponent<MonoBlock>();
		monoBlock.myComponent = monoBlock;
		monoBlock.animator = animator;
		monoBlock.animStatus = Status;
		// Once the block has run the routine, End() must not run it again.
		monoBlock.routine = delegate { if (finishRoutine == routine) finishRoutine = null; routine(); };
		monoBlock.clear = ClearFinished;
		monoBlock.startWait();
	}
}
