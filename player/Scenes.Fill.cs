// What the Unity editor saves in a scene or prefab for the fields that nobody set by hand:
// blank widgets and art for the engine's types, "" for strings, and new plain [Serializable] objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static readonly Assembly engine = typeof(Engine).Assembly;

		// length of an engine-typed array that the scene leaves to the filler (the code indexes up to 8 zones, 10 digits, 15 quest types)
		const int blankCount = 16;

		// A prefab (an asset out of the scene, not loaded through Resources) with the component T
		public static T Asset<T>(string _name) where T : Component
		{
			return Engine.NewPrefab(_name).AddComponent<T>();
		}

		// Every serialized field of the component still empty gets its blank (see Blank); the arrays named get _count blanks
		public static T Fill<T>(T _component, int _count = blankCount, params string[] _arrays) where T : Component
		{
			foreach (string name in _arrays)
			{
				FieldInfo field = _component.GetType().GetField(name);
				field.SetValue(_component, Blank(field.FieldType, name, _component.transform, 0, _count));
			}
			FillFields(_component, _component.transform, 0);
			return _component;
		}

		// The same for a plain [Serializable] value (a struct is returned filled)
		public static T Filled<T>(T _value, Transform _owner)
		{
			object boxed = _value;
			FillFields(boxed, _owner, 1);
			return (T)boxed;
		}

		public static T[] Blanks<T>(int _count) where T : UnityEngine.Object
		{
			T[] result = new T[_count];
			for (int i = 0; i < _count; i++) result[i] = (T)Blank(typeof(T), typeof(T).Name + i, null, 0);
			return result;
		}

		public static T[] Widgets<T>(string _name, int _count, Transform _parent) where T : Component
		{
			T[] result = new T[_count];
			for (int i = 0; i < _count; i++) result[i] = New<T>(_name + i, _parent);
			return result;
		}

		static void FillFields(object _target, Transform _owner, int _depth)
		{
			for (Type type = _target.GetType(); type != null && type.Assembly != engine; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// a field hidden from the inspector holds only what Unity makes by itself: "", empty arrays and lists, plain objects
					bool hidden = field.IsDefined(typeof(HideInInspector), true);
					if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.IsInitOnly || field.IsNotSerialized
						|| (hidden && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))) continue;
					object value = field.GetValue(_target);
					if (value is Array array && array.Length > 0 && array.GetValue(0) == null && !hidden)
						for (int i = 0; i < array.Length; i++) array.SetValue(Blank(array.GetType().GetElementType(), field.Name + i, _owner, _depth), i);
					else if (value == null && (value = Blank(field.FieldType, field.Name, _owner, _depth, hidden ? 0 : blankCount)) != null) field.SetValue(_target, value);
				}
			}
		}

		// Unity serializes these: primitives, enums, strings, the engine's values and objects, [Serializable] types
		static bool Serialized(Type _type)
		{
			return _type.IsPrimitive || _type.IsEnum || _type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(_type)
				|| (_type.IsValueType && _type.Assembly == engine) || _type.IsDefined(typeof(SerializableAttribute), false);
		}

		// The blank of a field: a child object carrying the engine component, a nameless asset (sprite, material...),
		// an array of blankCount of them (or empty for the game's own types, which the scene sets by hand)
		static object Blank(Type _type, string _name, Transform _owner, int _depth, int _count = blankCount)
		{
			if (_type == typeof(string)) return "";
			if (_type == typeof(AnimationCurve)) return Linear();
			if (_type == typeof(GameObject)) return New<Transform>(_name, _owner).gameObject;
			if (_type.IsArray)
			{
				Type element = _type.GetElementType();
				if (!Serialized(element)) return null;
				bool blank = element.IsValueType ? element.Assembly == engine || element.IsPrimitive : element.Assembly == engine || element == typeof(GameObject);
				Array array = Array.CreateInstance(element, blank ? _count : 0);
				for (int i = 0; i < array.Length && !element.IsValueType; i++) array.SetValue(Blank(element, _name + i, _owner, _depth), i);
				return array.Length > 0 && !element.IsValueType && array.GetValue(0) == null ? Array.CreateInstance(element, 0) : array;
			}
			if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(_type.GetGenericArguments()[0]) ? Activator.CreateInstance(_type) : null;
			if (_type.IsAbstract || _type == typeof(MonoBehaviour) || _type == typeof(Behaviour) || _type == typeof(Component)) return null;
			if (typeof(Component).IsAssignableFrom(_type))
			{
				if (_type.Assembly != engine) return null;
				GameObject go = New<Transform>(_name, _owner).gameObject;
				return go.GetComponent(_type) ?? go.AddComponent(_type);
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(_type))
			{
				if (_type.Assembly != engine) return null;
				UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(_type, true);
				asset.name = _name;
				return asset;
			}
			if (_type.IsClass && _depth < 3 && (Serialized(_type) || _type.Assembly == engine) && _type.GetConstructor(Type.EmptyTypes) != null)
			{
				object value = Activator.CreateInstance(_type);
				if (_type.Assembly != engine) FillFields(value, _owner, _depth + 1);
				return value;
			}
			return null;
		}
	}
}
