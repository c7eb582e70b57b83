// Stand-in for the engine's coroutines and yield instructions: a routine runs up to its first
// yield when started, then resumes once per frame after Update when what it waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		/// <summary>Work done outside the frames (a web request) is waited for here, so the
		/// simulated clock does not run ahead of it.</summary>
		internal virtual void Settle() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeTime;
		int yieldFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			PlayerLoop.coroutines.Remove(this);
		}

		bool Ready()
		{
			switch (waitingFor)
			{
				case null: return Time.frameCount > yieldFrame;
				case WaitForSeconds _: return Time.time >= resumeTime;
				case Coroutine other: return other.done;
				case AsyncOperation op: op.Settle(); return op.isDone;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				default: return Time.frameCount > yieldFrame;
			}
		}

		/// <summary>Runs the routine until it yields something to wait for; a yielded IEnumerator runs
		/// nested at once, and its parent goes on as soon as it ends.</summary>
		internal void Advance()
		{
			while (!done)
			{
				IEnumerator current = stack.Peek();
				bool more;
				try
				{
					more = current.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object yielded = current.Current;
				if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				waitingFor = yielded;
				yieldFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
				return;
			}
		}

		internal static void StepAll()
		{
			foreach (var co in PlayerLoop.coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.Stop();
					continue;
				}
				if (co.Ready()) co.Advance();
			}
		}
	}
}
