using System;
using UnityEngine;

/// <summary>
/// A hierachical state machine for logical control flow.
/// Can be used with only partial definition; subclass definition is optional.
/// </summary>
public abstract class StateMachine<T> : MonoBehaviour where T : StateMachine<T>
{
	[SerializeField]
	protected Type initialState;

	protected State currentState;

	private T instance;

	/// <summary>
	/// Re-enables the component so Update keeps driving states, then ends the old state before the
	/// new one begins.
	/// </summary>
	protected virtual void GoToState<U>() where U : State, new()
	{
		enabled = true;

		if (currentState != null)
		{
			currentState.End();
		}

		currentState = new U();
		// The new state receives the owning machine as its parent before its own Begin runs.
		currentState.Begin((T)this);
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Update()
	{
		// Update needs GoToState to have been called first, since currentState starts out null.
		currentState.Update();
	}

	protected abstract class State : StateMachine<T>
	{
		protected T parentState;

		public void Begin(T parentState)
		{
			this.parentState = parentState;

			Begin();
		}

		protected virtual void Begin() { }

		public virtual void End() { }
	}
}
