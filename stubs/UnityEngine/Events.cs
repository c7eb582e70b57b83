// Stand-in for the engine's events: listeners added at run time, invoked in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	/// <summary>
	/// Holds only listeners added at run time, called in the order added; there are no
	/// RemoveListener or inspector-set listeners.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (var call in listeners.ToList())
			{
				try { call(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in listeners.ToList())
			{
				try { call(arg0); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
