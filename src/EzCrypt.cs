/*
 * Reversibly scrambles text made of characters from a fixed alphabet, seeded by an integer key.
 * Encode hashes the whole input through EzRandom to choose two code characters that wrap the
 * output. It then shifts each character through the alphabet by a running offset. Decode reads the
 * two code characters back to rebuild the same offsets and subtracts them.
 */
using System;

public class EzCrypt {
	const string Characters = ".SWK2hm4sVd8fOxZr0tqBncwX6P5k3HTCLIzGYeMlyQFEbNvDjio9J7_paRUAg1u@-";

	int m_numScale;
	int[] m_table;
	int m_key;

	public EzCrypt(int key) {
		m_numScale = Characters.Length;
		m_key = key;

		// Maps each ASCII code to its alphabet position, or to -1 when the character is absent.
		m_table = new int[128];
		for(int i=0;i<128;i++) {
			m_table[i] = Characters.IndexOf((char)i);
		}
	}

	public char[] Encode(char[] src) {
		EzRandom random = new EzRandom();

		int key = m_key;
		for(int i=0;i<src.Length;i++) {
			random.SetSeed(key + src[i]);
			key = random.Next();
		}
		
		// Both code values fall between 1 and the alphabet length minus 1, so the wrapper
		// characters never use alphabet index 0.
		int code1 = key % (m_numScale-1) + 1;
		int code2 = key / (m_numScale-1)%(m_numScale-1) + 1;
		int code = code1 * m_numScale + code2;

		int dstLen = src.Length+2;
		char[] dst = new char[dstLen];
		dst[0]     = Characters[code1];
		dst[dstLen-1] = Characters[code2];
		int offset = code;
		for(int i=0;i<src.Length;i++) {
			int srcIndex = src[i] < m_table.Length ? m_table[src[i]] : -1;
			// Any character outside ASCII or outside the alphabet makes the whole result null.
			if(srcIndex < 0) return null;
			dst[i+1] = Characters[(srcIndex + offset) % m_numScale];
			// The offset grows by the emitted character's code, and Decode mirrors this with the
			// encoded character it reads.
			offset += code + dst[i+1];
		}

		return dst;
	}

	public char[] Decode(char[] src) {

		int code = m_table[src[0]] * m_numScale + m_table[src[src.Length-1]];

		int offset = code;

		char[] dst = new char[src.Length-2];
		for(int i=0;i<src.Length-2;i++) {
			int srcIndex = m_table[src[i+1]];
			srcIndex = srcIndex + m_numScale - offset;
			while(srcIndex < 0) srcIndex += m_numScale;

			dst[i] = Characters[srcIndex % m_numScale]; 
			offset += code + src[i+1];
		}

		return dst;
	}
}

public class EzRandom {
	int m_seed;

	public EzRandom() {
		m_seed = 1;
	}

	public void SetSeed(int seed) {
		m_seed = seed;
	}

	public int Next() {
		// This is a linear congruential step that may overflow. Masking off the sign bit keeps
		// each returned value non-negative.
		m_seed = m_seed * 1103515245 + 12345 ;
		return m_seed & 0x7fffffff;
	}
}
