using System;

namespace RenraVio
{
	/// <summary>
	/// Trigger raises an event only when something listens, so callers need no null check.
	/// </summary>
	public static class EventExtensions
	{
		/// <summary>
		/// The five-argument Trigger extends this nested type, not System's, so only delegates
		/// declared with this type get it.
		/// </summary>
		public delegate void Action<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);

		public static void Trigger(this System.Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		public static void Trigger<T1>(this System.Action<T1> action, T1 arg1)
		{
			if (action != null)
			{
				action(arg1);
			}
		}

		public static void Trigger<T1, T2>(this System.Action<T1, T2> action, T1 arg1, T2 arg2)
		{
			if (action != null)
			{
				action(arg1, arg2);
			}
		}

		public static void Trigger<T1, T2, T3, T4>(this System.Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (action != null)
			{
				action(arg1, arg2, arg3, arg4);
			}
		}

		public static void Trigger<T1, T2, T3, T4, T5>(this Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
		{
			if (action != null)
			{
				action(arg1, arg2, arg3, arg4, arg5);
			}
		}
	}
}
