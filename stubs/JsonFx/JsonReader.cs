// Stand-in for the JsonFx 1.x JSON reader (JsonFx.Json.JsonReader.Deserialize), written from the game's calls; parsing hands on to the MiniJSON stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace JsonFx.Json
{
	public class JsonReader
	{
		// Objects become Dictionary<string, object> (an IDictionary), arrays object[], whole numbers
		// int (long when too big for int), other numbers double, then string, bool and null.
		// Reading stops at the end of the first value; malformed input gives null.
		public static object Deserialize(string value)
		{
			return ToUntyped(MiniJSON.Json.Deserialize(value));
		}

		// Fills a T from its public fields and writable properties, by name.
		public static T Deserialize<T>(string value)
		{
			object node = MiniJSON.Json.Deserialize(value);
			if (node == null)
			{
				return default(T);
			}
			return (T)ToType(node, typeof(T));
		}

		private static object ToUntyped(object node)
		{
			if (node is long l)
			{
				if (l >= int.MinValue && l <= int.MaxValue)
				{
					return (int)l;
				}
				return l;
			}
			if (node is List<object> list)
			{
				object[] array = new object[list.Count];
				for (int i = 0; i < list.Count; i++)
				{
					array[i] = ToUntyped(list[i]);
				}
				return array;
			}
			if (node is Dictionary<string, object> dict)
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> e in dict)
				{
					result[e.Key] = ToUntyped(e.Value);
				}
				return result;
			}
			return node;
		}

		private static object ToType(object node, Type type)
		{
			if (node == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(object))
			{
				return ToUntyped(node);
			}
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
			{
				type = nullable;
			}
			if (type.IsEnum)
			{
				if (node is string s)
				{
					return Enum.Parse(type, s, true);
				}
				return Enum.ToObject(type, Convert.ToInt64(node, CultureInfo.InvariantCulture));
			}
			if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(node, type, CultureInfo.InvariantCulture);
			}
			if (node is List<object> list)
			{
				if (type.IsArray)
				{
					Type elem = type.GetElementType();
					Array array = Array.CreateInstance(elem, list.Count);
					for (int i = 0; i < list.Count; i++)
					{
						array.SetValue(ToType(list[i], elem), i);
					}
					return array;
				}
				Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					result.Add(ToType(item, itemType));
				}
				return result;
			}
			if (node is Dictionary<string, object> dict)
			{
				if (typeof(IDictionary).IsAssignableFrom(type) || type.IsInterface)
				{
					Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(object);
					IDictionary result = type.IsInterface ? new Dictionary<string, object>() : (IDictionary)Activator.CreateInstance(type);
					foreach (KeyValuePair<string, object> e in dict)
					{
						result[e.Key] = ToType(e.Value, valueType);
					}
					return result;
				}
				object obj = Activator.CreateInstance(type);
				foreach (KeyValuePair<string, object> e in dict)
				{
					FieldInfo field = type.GetField(e.Key, BindingFlags.Public | BindingFlags.Instance);
					if (field != null)
					{
						field.SetValue(obj, ToType(e.Value, field.FieldType));
						continue;
					}
					PropertyInfo prop = type.GetProperty(e.Key, BindingFlags.Public | BindingFlags.Instance);
					if (prop != null && prop.CanWrite)
					{
						prop.SetValue(obj, ToType(e.Value, prop.PropertyType));
					}
				}
				return obj;
			}
			throw new InvalidCastException("JsonReader: cannot read " + node.GetType().Name + " as " + type.Name);
		}
	}
}
