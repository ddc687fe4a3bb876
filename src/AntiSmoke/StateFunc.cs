namespace AntiSmoke
{
	using UnityEngine;

	/// <summary>
	/// Callbacks registered per state id with AIBase.RegistState.
	/// </summary>
	public class StateFunc
	{
		public delegate void EnterFunc(StateParam param);
		public delegate void UpdateFunc(float delta);
		public delegate void ExitFunc();

		public EnterFunc enterFunc;
		public UpdateFunc updateFunc;
		public ExitFunc exitFunc;
	}

	/// <summary>
	/// Generic payload for state entry; the monsters' states ignore it.
	/// </summary>
	public class StateParam
	{
		public bool bValue;
		public int iValue;
		public float fValue;
		public Vector3 vValue;
	}
}
