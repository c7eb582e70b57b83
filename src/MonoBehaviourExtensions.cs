using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// InvokeMethod calls a method of a behaviour after a delay in scaled time, as the engine's
	/// Invoke does: the wait goes on when the behaviour's object is switched off (a modal that hides
	/// itself still gets its delayed call), and the call is dropped once the behaviour is destroyed.
	/// The waits run on one hidden object kept across scene loads.
	/// </summary>
	public static class MonoBehaviourExtensions
	{
		private class InvokeRunner : MonoBehaviour
		{
		}

		private class PendingInvoke
		{
			public MonoBehaviour behaviour;
			public Action method;
			public Coroutine coroutine;
		}

		private static InvokeRunner runner;
		private static List<PendingInvoke> pendingInvokes = new List<PendingInvoke>();

		public static void InvokeMethod(this MonoBehaviour behaviour, Action method, float delay)
		{
			if (runner == null)
			{
				GameObject runnerGO = new GameObject("InvokeMethodRunner");
				UnityEngine.Object.DontDestroyOnLoad(runnerGO);
				runner = runnerGO.AddComponent<InvokeRunner>();
				pendingInvokes.Clear();
			}

			PendingInvoke pending = new PendingInvoke { behaviour = behaviour, method = method };
			pendingInvokes.Add(pending);
			pending.coroutine = runner.StartCoroutine(InvokeCO(pending, delay));
		}

		/// <summary>
		/// Cancels every pending call of this method on this behaviour.
		/// </summary>
		public static void CancelInvokeMethod(this MonoBehaviour behaviour, Action method)
		{
			foreach (PendingInvoke pending in pendingInvokes.FindAll(p => p.behaviour == behaviour && p.method == method))
			{
				pendingInvokes.Remove(pending);
				if (runner != null && pending.coroutine != null)
				{
					runner.StopCoroutine(pending.coroutine);
				}
			}
		}

		private static IEnumerator InvokeCO(PendingInvoke pending, float delay)
		{
			yield return new WaitForSeconds(delay);

			pendingInvokes.Remove(pending);
			if (pending.behaviour != null)
			{
				pending.method();
			}
		}
	}
}
