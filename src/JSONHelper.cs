using System;
using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// JsonUtility reads only an object at the top level, so a JSON array is read by wrapping it as
	/// {"Items": [...]}.
	/// </summary>
	public static class JSONHelper
	{
		[Serializable]
		private class Wrapper<T>
		{
			public T[] Items;
		}

		public static T[] JSONToArray<T>(string json)
		{
			Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
			return wrapper.Items;
		}
	}
}
