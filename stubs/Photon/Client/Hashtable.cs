// Stand-in for the Photon client library: ExitGames.Client.Photon.Hashtable and ConnectionProtocol.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol
	{
		Udp,
		Tcp
	}

	// Photon's table: any keys; reading a missing key gives null; foreach gives DictionaryEntry items.
	public class Hashtable : Dictionary<object, object>
	{
		public new IEnumerator<DictionaryEntry> GetEnumerator()
		{
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
			{
				yield return new DictionaryEntry(pair.Key, pair.Value);
			}
		}

		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		// Copies every entry of the other table into this one (a null table adds nothing).
		public void Merge(Hashtable other)
		{
			if (other == null)
			{
				return;
			}
			foreach (DictionaryEntry pair in other)
			{
				this[pair.Key] = pair.Value;
			}
		}

		public string ToStringFull()
		{
			StringBuilder text = new StringBuilder("{");
			foreach (DictionaryEntry pair in this)
			{
				if (text.Length > 1)
				{
					text.Append(", ");
				}
				text.Append("(").Append(pair.Key.GetType().Name).Append(")").Append(pair.Key).Append("=");
				text.Append(pair.Value == null ? "null" : "(" + pair.Value.GetType().Name + ")" + Describe(pair.Value));
			}
			return text.Append("}").ToString();
		}

		static string Describe(object value)
		{
			Hashtable table = value as Hashtable;
			if (table != null)
			{
				return table.ToStringFull();
			}
			if (value is IEnumerable && !(value is string))
			{
				List<string> items = new List<string>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(item == null ? "null" : item.ToString());
				}
				return "[" + string.Join(",", items) + "]";
			}
			return value.ToString();
		}
	}
}
