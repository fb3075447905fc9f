// Stand-in for UnityEngine.JsonUtility, on Newtonsoft.Json with Unity's serialization rules (public fields and [SerializeField] private ones).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		/// <summary>
		/// Unity throws for a MonoBehaviour or ScriptableObject T and skips dictionary fields; this
		/// hands any T to Newtonsoft.Json, so both are filled here.
		/// </summary>
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, UnityJson.Settings);
	}

	// Fields as Unity serializes them; a field holding a UnityEngine.Object (or an array/List of them) holds a Resources path.
	internal static class UnityJson
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		class Resolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				var l = new List<MemberInfo>();
				for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
							&& !l.Any(m => m.Name == f.Name))
							l.Add(f);
				return l;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				var t = p.PropertyType;
				var item = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
				if (typeof(Object).IsAssignableFrom(t)) p.Converter = Ref;
				else if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = Ref;
				return p;
			}
		}

		static readonly RefConverter Ref = new RefConverter();
		class RefConverter : JsonConverter
		{
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.String) return Resources.LoadRef((string)reader.Value, t);
				reader.Skip();
				return null;
			}
			// Only read: nothing writes JSON with these rules.
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
		}
	}
}
