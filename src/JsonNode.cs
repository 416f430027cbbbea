using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A node of a parsed JSON tree over MiniJSON values (Dictionary&lt;string, object&gt;, List&lt;object&gt;,
/// long, double, string, bool, null). A missing key or index gives a node holding null.
/// Count is the number of list elements or dictionary entries, 0 for anything else.
/// Get&lt;T&gt; is a plain cast of the held value, so Get&lt;long&gt; of a missing value throws.
/// </summary>
public class JsonNode : IEnumerable<JsonNode>
{
	readonly object m_obj;

	public JsonNode(object obj)
	{
		m_obj = obj;
	}

	/// <summary>
	/// Parses JSON text. Never returns null: text that does not parse gives a node holding null.
	/// </summary>
	public static JsonNode Parse(string json)
	{
		return new JsonNode(MiniJSON.Json.Deserialize(json));
	}

	public JsonNode this[string key]
	{
		get
		{
			IDictionary dict = m_obj as IDictionary;
			if (dict != null && key != null && dict.Contains(key))
			{
				return new JsonNode(dict[key]);
			}
			return new JsonNode(null);
		}
	}

	public JsonNode this[int index]
	{
		get
		{
			IList list = m_obj as IList;
			if (list != null && index >= 0 && index < list.Count)
			{
				return new JsonNode(list[index]);
			}
			return new JsonNode(null);
		}
	}

	public int Count
	{
		get
		{
			if (m_obj is IList)
			{
				return ((IList)m_obj).Count;
			}
			if (m_obj is IDictionary)
			{
				return ((IDictionary)m_obj).Count;
			}
			return 0;
		}
	}

	public T Get<T>()
	{
		return (T)m_obj;
	}

	public IEnumerator<JsonNode> GetEnumerator()
	{
		IList list = m_obj as IList;
		if (list != null)
		{
			foreach (object item in list)
			{
				yield return new JsonNode(item);
			}
			yield break;
		}
		IDictionary dict = m_obj as IDictionary;
		if (dict != null)
		{
			foreach (object item in dict.Values)
			{
				yield return new JsonNode(item);
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
