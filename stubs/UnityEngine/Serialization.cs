// Stand-in for the engine's serialization: which fields it keeps (public or [SerializeField]
// fields of [Serializable] types), used to copy objects on Instantiate and by JsonUtility,
// which hands the JSON itself on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	static class SerializationRules
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The serialized fields of a type and its bases, base fields first.</summary>
		public static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				var own = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType));
				list.InsertRange(0, own);
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		public static bool IsSerializableType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return type.GetArrayRank() == 1 && IsElementType(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(type.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
			if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
			return type.IsSerializable;
		}

		static bool IsElementType(Type type)
		{
			return !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(type);
		}

		public static object NewInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}

	static class Cloner
	{
		public static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = CopyObjects(source, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
			return copy;
		}

		static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, false);
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)SerializationRules.NewInstance(c.GetType());
				copy.AttachComponent(cc);
				map[c] = cc;
			}
			foreach (var child in source.transform.children)
				CopyObjects(child.gameObject, map).transform.SetParentSilently(copy.transform);
			return copy;
		}

		public static ScriptableObject CloneScriptable(ScriptableObject source)
		{
			var copy = (ScriptableObject)SerializationRules.NewInstance(source.GetType());
			copy.name = source.name + "(Clone)";
			CopyFields(source, copy, new Dictionary<Object, Object>(), 0);
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in SerializationRules.SerializedFields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		/// <summary>References into the copied tree point at the copies; plain serializable values
		/// are copied by value, as the engine's serializer does.</summary>
		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Array array:
					var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
					return newArray;
				case IList list:
					var newList = (IList)Activator.CreateInstance(list.GetType());
					foreach (var item in list) newList.Add(CopyValue(item, map, depth));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || depth > 10) return value;
			object copy = SerializationRules.NewInstance(type);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}

	/// <summary>Writes and reads the engine's JSON: one top-level object; public and [SerializeField]
	/// fields of [Serializable] types; null strings, arrays and objects written empty.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj)
		{
			return obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				// Fields that hold engine objects are left out of the JSON entirely in this stub,
				// while the engine's JsonUtility writes them as instance ids.
				return SerializationRules.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				property.ValueProvider = new EmptyForNull((FieldInfo)member, property.ValueProvider);
				return property;
			}
		}

		class EmptyForNull : IValueProvider
		{
			readonly FieldInfo field;
			readonly IValueProvider inner;

			public EmptyForNull(FieldInfo field, IValueProvider inner)
			{
				this.field = field;
				this.inner = inner;
			}

			public void SetValue(object target, object value) { inner.SetValue(target, value); }

			public object GetValue(object target)
			{
				object value = inner.GetValue(target);
				if (value != null) return value;
				Type type = field.FieldType;
				if (type == typeof(string)) return "";
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				return SerializationRules.NewInstance(type);
			}
		}
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		/// <summary>
		/// The old name is dropped here, so neither the cloner nor JsonUtility in this stub reads
		/// data stored under it, while the engine's serializer loads such data into the renamed
		/// field.
		/// </summary>
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
