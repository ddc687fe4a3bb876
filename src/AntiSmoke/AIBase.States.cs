namespace AntiSmoke
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// State half of AIBase: each monster registers its StateFunc callbacks by state id and runs
	/// the current state's update every frame.
	/// </summary>
	public partial class AIBase
	{
		protected Animator animator;

		private Dictionary<int, StateFunc> m_States = new Dictionary<int, StateFunc>();
		private StateFunc m_CurrentState;

		protected virtual void Awake()
		{
			animator = GetComponentInChildren<Animator>();
		}

		public void RegistState(int id, StateFunc.EnterFunc enter, StateFunc.UpdateFunc update, StateFunc.ExitFunc exit = null)
		{
			m_States[id] = new StateFunc { enterFunc = enter, updateFunc = update, exitFunc = exit };
		}

		/// <summary>
		/// Runs the old state's exit, then the new state's enter.
		/// </summary>
		public void ChangeState(int id)
		{
			if (m_CurrentState != null && m_CurrentState.exitFunc != null)
			{
				m_CurrentState.exitFunc();
			}
			m_CurrentState = m_States[id];
			if (m_CurrentState.enterFunc != null)
			{
				m_CurrentState.enterFunc(new StateParam());
			}
		}

		protected virtual void Update()
		{
			if (m_CurrentState != null && m_CurrentState.updateFunc != null)
			{
				m_CurrentState.updateFunc(Time.deltaTime);
			}
		}
	}
}
