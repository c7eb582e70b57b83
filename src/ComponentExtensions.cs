using UnityEngine;

namespace RenraVio
{
	public static class ComponentExtensions
	{
		/// <summary>
		/// A copy of the component's whole object, placed beside it under the same parent and as
		/// active as the original; the callers fill the copy and may move it.
		/// </summary>
		public static T DuplicateInstance<T>(this T original) where T : Component
		{
			return Object.Instantiate(original, original.transform.parent);
		}
	}
}
