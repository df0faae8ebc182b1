// Stand-in for the engine's serialization of component fields, used the two ways the game sees it: serialized
// fields are never null once an object has been loaded or created (null strings become "", null serializable
// classes and lists new ones, null arrays empty ones), and Instantiate copies serialized fields deeply.
// A field is serialized when it is public or [SerializeField], not [NonSerialized], static or readonly, and of a
// type the engine serializes: primitives, enums, strings, engine value types, engine objects (by reference),
// [Serializable] classes and structs, and arrays and lists of those.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // the serialization flags of fields and types are read, nothing is formatted

namespace UnityEngine
{
	internal static class Serializer
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> typeCache = new Dictionary<Type, bool>();

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type t)
		{
			bool ok;
			if (typeCache.TryGetValue(t, out ok)) return ok;
			typeCache[t] = false; // guards against a type that refers to itself
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
			else if (t.IsArray) ok = t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			else if (IsList(t)) ok = IsSerializable(t.GetGenericArguments()[0]);
			else if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) ok = false;
			else if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) ok = false;
			else ok = (t.Attributes & TypeAttributes.Serializable) != 0 || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
			typeCache[t] = ok;
			return ok;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		static object New(Type t)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Makes the serialized fields of a component (or of a serializable class) non-null, walking into classes,
		// arrays and lists. Engine object references are left as they are.
		internal static void Fill(object obj, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				Type ft = f.FieldType;
				if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
				object value = f.GetValue(obj);
				if (value == null)
				{
					if (ft != typeof(string) && !ft.IsArray && depth >= MaxDepth) continue;
					value = ft == typeof(string) ? "" : New(ft);
					f.SetValue(obj, value);
				}
				if (ft != typeof(string)) FillValue(value, depth + 1);
			}
		}

		static void FillValue(object value, int depth)
		{
			if (value is UnityEvent) return;
			if (value is Array || IsList(value.GetType()))
			{
				IList list = (IList)value;
				Type et = ElementType(value.GetType());
				if (et.IsValueType || typeof(Object).IsAssignableFrom(et)) return;
				for (int i = 0; i < list.Count; i++)
				{
					object e = list[i];
					if (e == null)
					{
						if (et != typeof(string) && !et.IsArray && depth >= MaxDepth) continue;
						e = et == typeof(string) ? "" : New(et);
						list[i] = e;
					}
					if (et != typeof(string)) FillValue(e, depth + 1);
				}
				return;
			}
			Fill(value, depth);
		}

		// A copy of a serialized value: engine objects inside the copied hierarchy are mapped to their copies,
		// other engine objects are shared, and classes, arrays and lists are copied deeply.
		internal static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			UnityEvent ev = value as UnityEvent;
			if (ev != null) return ev.CopyFor(map);
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			if (depth > MaxDepth) return null;
			object instance = New(t);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}

		internal static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				f.SetValue(target, Copy(f.GetValue(source), map, depth));
			}
		}
	}
}
