// The engine stand-in's reader of data tables (not a Unity class): fills a ScriptableObject's fields from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonTable
	{
		public static object Read(string json, Type type)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return Convert(doc.RootElement, type);
		}

		static object Convert(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null)
				return null;
			if (type == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(bool))
				return e.GetBoolean();
			if (type.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
			if (type.IsPrimitive)
				return System.Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Type el = type.GetElementType();
				Array arr = Array.CreateInstance(el, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
					arr.SetValue(Convert(item, el), i++);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Convert(item, type.GetGenericArguments()[0]));
				return list;
			}
			object obj = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
					f.SetValue(obj, Convert(p.Value, f.FieldType));
				else if (p.Name == "name" && obj is Object)
					((Object)obj).name = p.Value.GetString();
			}
			return obj;
		}
	}
}
