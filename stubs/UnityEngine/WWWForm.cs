// Stand-in for the Unity engine: WWWForm (form fields as a url-encoded body, or multipart once binary data is added).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		/// <summary>
		/// One fixed boundary for every form, where Unity makes a random boundary for each form.
		/// </summary>
		const string Boundary = "StandInFormBoundary0123456789";

		class Field
		{
			public string name;
			public byte[] data;
			public string fileName;
			public string mimeType;
		}

		readonly List<Field> m_fields = new List<Field>();
		bool m_multipart;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_fields.Add(new Field { name = fieldName, data = e.GetBytes(value ?? ""), mimeType = "text/plain; charset=\"" + e.WebName + "\"" });
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				if (!m_multipart)
				{
					for (int i = 0; i < m_fields.Count; i++)
					{
						string part = (i > 0 ? "&" : "") + WebUtility.UrlEncode(m_fields[i].name) + "=" + Escape(m_fields[i].data);
						Write(s, part);
					}
					return s.ToArray();
				}
				foreach (Field f in m_fields)
				{
					Write(s, "--" + Boundary + "\r\n");
					Write(s, "Content-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n");
					Write(s, "Content-Type: " + f.mimeType + "\r\n\r\n");
					s.Write(f.data, 0, f.data.Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + Boundary + "--\r\n");
				return s.ToArray();
			}
		}

		static string Escape(byte[] value)
		{
			return Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(value, 0, value.Length));
		}

		static void Write(MemoryStream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
