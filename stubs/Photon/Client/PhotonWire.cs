// Stand-in for the Photon client library's serialization: typed values to and from the JSON lines of the Photon server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;

// Every value goes as {"t": type, "v": value}; null as JSON null. Tables go as a list of [key, value] pairs (keys typed too),
// room properties as an object keyed by the property name.
internal static class PhotonWire
{
	public static JsonNode Encode(object value)
	{
		if (value == null)
		{
			return null;
		}
		string type;
		JsonNode v;
		if (value is string) { type = "s"; v = (string)value; }
		else if (value is int) { type = "i"; v = (int)value; }
		else if (value is long) { type = "l"; v = (long)value; }
		else if (value is bool) { type = "b"; v = (bool)value; }
		else if (value is float) { type = "f"; v = (double)(float)value; }
		else if (value is double) { type = "d"; v = (double)value; }
		else if (value is byte) { type = "y"; v = (byte)value; }
		else if (value is short) { type = "h"; v = (short)value; }
		else if (value is byte[]) { type = "Y"; v = Convert.ToBase64String((byte[])value); }
		else if (value is Hashtable)
		{
			type = "H";
			JsonArray pairs = new JsonArray();
			foreach (System.Collections.DictionaryEntry pair in (Hashtable)value)
			{
				pairs.Add(new JsonArray(Encode(pair.Key), Encode(pair.Value)));
			}
			v = pairs;
		}
		else if (value is Array)
		{
			Array array = (Array)value;
			type = ArrayType(array.GetType().GetElementType());
			JsonArray items = new JsonArray();
			foreach (object item in array)
			{
				JsonNode encoded = Encode(item);
				items.Add(type == "A" || encoded == null ? encoded : encoded["v"].DeepClone());
			}
			v = items;
		}
		else
		{
			// Any other type, such as a Dictionary or a custom type, throws in this stub, whereas
			// Photon's serializer also sends dictionaries and types registered with RegisterType.
			throw new ArgumentException("Photon stand-in cannot send a value of type " + value.GetType().FullName);
		}
		return new JsonObject { ["t"] = type, ["v"] = v };
	}

	static string ArrayType(Type element)
	{
		if (element == typeof(int)) return "I";
		if (element == typeof(string)) return "S";
		if (element == typeof(long)) return "L";
		if (element == typeof(float)) return "F";
		if (element == typeof(bool)) return "B";
		if (element == typeof(object)) return "A";
		throw new ArgumentException("Photon stand-in cannot send an array of " + element.FullName);
	}

	public static object Decode(JsonNode node)
	{
		if (node == null)
		{
			return null;
		}
		JsonNode v = node["v"];
		switch ((string)node["t"])
		{
			case "s": return (string)v;
			case "i": return (int)v;
			case "l": return (long)v;
			case "b": return (bool)v;
			case "f": return (float)(double)v;
			case "d": return (double)v;
			case "y": return (byte)v;
			case "h": return (short)v;
			case "Y": return Convert.FromBase64String((string)v);
			case "H":
				Hashtable table = new Hashtable();
				foreach (JsonNode pair in v.AsArray())
				{
					table[Decode(pair[0])] = Decode(pair[1]);
				}
				return table;
			case "I": return Items(v, n => (int)n);
			case "S": return Items(v, n => (string)n);
			case "L": return Items(v, n => (long)n);
			case "F": return Items(v, n => (float)(double)n);
			case "B": return Items(v, n => (bool)n);
			case "A": return Items(v, n => Decode(n));
		}
		throw new ArgumentException("Photon stand-in got an unknown value type " + node["t"]);
	}

	static T[] Items<T>(JsonNode v, Func<JsonNode, T> read)
	{
		JsonArray array = v.AsArray();
		T[] items = new T[array.Count];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = read(array[i]);
		}
		return items;
	}

	// Room properties: keys are names (Photon's custom properties are keyed by strings).
	public static JsonObject EncodeProps(Hashtable props)
	{
		JsonObject result = new JsonObject();
		if (props != null)
		{
			foreach (System.Collections.DictionaryEntry pair in props)
			{
				// Each key is turned into its string form, so a key of another type, such as an
				// int, comes back as a string; Photon keeps each key's own type.
				result[Convert.ToString(pair.Key, CultureInfo.InvariantCulture)] = Encode(pair.Value);
			}
		}
		return result;
	}

	public static Hashtable DecodeProps(JsonNode props)
	{
		Hashtable result = new Hashtable();
		if (props != null)
		{
			foreach (KeyValuePair<string, JsonNode> pair in props.AsObject())
			{
				result[pair.Key] = Decode(pair.Value);
			}
		}
		return result;
	}
}
