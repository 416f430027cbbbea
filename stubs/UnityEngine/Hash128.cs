// Stand-in for the Unity engine: Hash128 (a 128-bit hash written as 32 hex digits).
using System;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		ulong m_u64_0;
		ulong m_u64_1;

		public Hash128(ulong u64_0, ulong u64_1)
		{
			m_u64_0 = u64_0;
			m_u64_1 = u64_1;
		}

		public bool isValid { get { return m_u64_0 != 0 || m_u64_1 != 0; } }

		public static Hash128 Parse(string hashString)
		{
			string s = (hashString ?? "").PadRight(32, '0');
			return new Hash128(Convert.ToUInt64(s.Substring(0, 16), 16), Convert.ToUInt64(s.Substring(16, 16), 16));
		}

		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }

		public bool Equals(Hash128 other) { return m_u64_0 == other.m_u64_0 && m_u64_1 == other.m_u64_1; }
		public override bool Equals(object other) { return other is Hash128 h && Equals(h); }
		public override int GetHashCode() { return HashCode.Combine(m_u64_0, m_u64_1); }
		public override string ToString() { return m_u64_0.ToString("x16") + m_u64_1.ToString("x16"); }
	}
}
