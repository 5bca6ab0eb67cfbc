// Stand-in for the JsonFx JSON library (JsonFx.Json and A* Pathfinding's copy, Pathfinding.Serialization.JsonFx): JsonReader and JsonWriter over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}

		public static object Deserialize(string value, Type type)
		{
			return JsonConvert.DeserializeObject(value, type, JsonFxSettings.Settings);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object data)
		{
			return JsonConvert.SerializeObject(data, JsonFxSettings.Settings);
		}
	}

	/// <summary>
	/// JsonFx's defaults: public instance fields and the public properties that can be read and
	/// written, enums by name, dates as ISO 8601 in UTC; a read builds new lists instead of adding to
	/// the ones a constructor made.
	/// </summary>
	internal static class JsonFxSettings
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new MembersResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = { new StringEnumConverter() },
			DateFormatHandling = DateFormatHandling.IsoDateFormat,
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
		};

		sealed class MembersResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
				members.AddRange(objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0));
				return members;
			}
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return global::JsonFx.Json.JsonReader.Deserialize<T>(value);
		}

		public static object Deserialize(string value, Type type)
		{
			return global::JsonFx.Json.JsonReader.Deserialize(value, type);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object data)
		{
			return global::JsonFx.Json.JsonWriter.Serialize(data);
		}
	}
}
