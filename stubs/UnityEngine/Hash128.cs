// Stand-in for the Unity engine: Hash128 (a 128-bit hash written as 32 hex digits).
using System;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		ulong m_u64_0;
		ulong m_u64_1;

		public bool Equals(Hash128 other) { return m_u64_0 == other.m_u64_0 && m_u64_1 == other.m_u64_1; }
		public override bool Equals(object other) { return other is Hash128 h && Equals(h); }
		public override int GetHashCode() { return HashCode.Combine(m_u64_0, m_u64_1); }
		public override string ToString() { return m_u64_0.ToString("x16") + m_u64_1.ToString("x16"); }
	}
}
