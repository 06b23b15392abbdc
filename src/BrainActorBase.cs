using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The behaviour manager of one actor: one stack per eBType. The tops of all stacks run each
/// frame; lower entries are paused. Stacks may change while the brain is ticking.
/// </summary>
public class BrainActorBase
{
	public const int NO_BEHAVIOUR = -1;

	private ActorBase _ownerActor;
	private List<BehaveBase>[] _stacks;

	public ActorBase _pOwnerActor
	{
		get { return _ownerActor; }
	}

	public BrainActorBase(ActorBase owner)
	{
		_ownerActor = owner;
		_stacks = new List<BehaveBase>[(int)eBType.MISC + 1];
		for (int i = 0; i < _stacks.Length; i++)
		{
			_stacks[i] = new List<BehaveBase>();
		}
	}

	public virtual int GetBehaviourEnumFromNameString(string name)
	{
		return NO_BEHAVIOUR;
	}

	// The base brain knows no behaviours; project brains create theirs by id.
	public virtual void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour)
	{
	}

	public void PushBehaviour(int behaviour, eBType type, bool flag = false)
	{
		BehaveBase newBehaviour = null;
		CreateBehaviour(behaviour, ref newBehaviour);
		if (newBehaviour == null)
		{
			Debug.LogWarning("No behaviour for id: " + behaviour);
			return;
		}

		newBehaviour.Attach(this, behaviour);
		newBehaviour.InitialiseData();

		List<BehaveBase> stack = _stacks[(int)type];
		if (stack.Count > 0)
		{
			stack[stack.Count - 1].Pause();
		}
		stack.Add(newBehaviour);
	}

	/// <summary>
	/// Removes the entry with that id wherever it sits in the stack; uncovers the next one if it
	/// was the top. Nothing happens if the id is absent.
	/// </summary>
	public void PopBehaviour(int behaviour, eBType type)
	{
		List<BehaveBase> stack = _stacks[(int)type];
		for (int i = stack.Count - 1; i >= 0; i--)
		{
			if (stack[i]._pBehave == behaviour)
			{
				BehaveBase behave = stack[i];
				bool wasTop = i == stack.Count - 1;
				stack.RemoveAt(i);
				behave.Shutdown();
				if (wasTop && stack.Count > 0)
				{
					stack[stack.Count - 1].UnPause();
				}
				return;
			}
		}
	}

	public int GetCurrentBehaviourFromType(eBType type)
	{
		BehaveBase top = GetTop((int)type);
		return top == null ? NO_BEHAVIOUR : top._pBehave;
	}

	// Per-frame drivers, called by the owner. The top is looked up again for each stack and each
	// pass, because a behaviour may pop itself or end its owner's life during its update.
	public void UpdateBehaviours()
	{
		for (int i = 0; i < _stacks.Length; i++)
		{
			BehaveBase top = GetTop(i);
			if (top != null)
			{
				top.Update();
			}
		}
		for (int i = 0; i < _stacks.Length; i++)
		{
			BehaveBase top = GetTop(i);
			if (top != null)
			{
				top.LateUpdate();
			}
		}
	}

	public void FixedUpdateBehaviours()
	{
		for (int i = 0; i < _stacks.Length; i++)
		{
			BehaveBase top = GetTop(i);
			if (top != null)
			{
				top.FixedUpdate();
			}
		}
	}

	public void DrawGizmos()
	{
		for (int i = 0; i < _stacks.Length; i++)
		{
			BehaveBase top = GetTop(i);
			if (top != null)
			{
				top.DrawGizmos();
			}
		}
	}

	/// <summary>
	/// Shuts down and removes every behaviour of every stack, top first.
	/// </summary>
	public void ClearBehaviours()
	{
		for (int i = 0; i < _stacks.Length; i++)
		{
			List<BehaveBase> stack = _stacks[i];
			while (stack.Count > 0)
			{
				BehaveBase behave = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				behave.Shutdown();
			}
		}
	}

	private BehaveBase GetTop(int type)
	{
		List<BehaveBase> stack = _stacks[type];
		return stack.Count > 0 ? stack[stack.Count - 1] : null;
	}
}
