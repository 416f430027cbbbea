// Stand-in for the BlowFishCS Blowfish class: Blowfish in ECB mode with zero padding, handing on to BouncyCastle's BlowfishEngine.
// Key rule: the key string becomes bytes as its UTF-8 encoding (Encoding.UTF8.GetBytes(key)); the game-server stand-in follows the same rule.
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowFishCS
{
	public class BlowFish
	{
		private const int BlockSize = 8;
		private readonly byte[] key;

		public BlowFish(string key)
		{
			this.key = Encoding.UTF8.GetBytes(key);
		}

		// Pads the data with zero bytes to a whole number of 8-byte blocks, then encrypts each block.
		public byte[] Encrypt_ECB(byte[] data)
		{
			return Run(true, data);
		}

		// Decrypts each 8-byte block (a short last block is zero-padded first). The zero padding
		// is kept in the result: callers read the text up to the end of its JSON value.
		public byte[] Decrypt_ECB(byte[] data)
		{
			return Run(false, data);
		}

		private byte[] Run(bool encrypt, byte[] data)
		{
			int length = (data.Length + BlockSize - 1) / BlockSize * BlockSize;
			byte[] input = new byte[length];
			Buffer.BlockCopy(data, 0, input, 0, data.Length);
			byte[] output = new byte[length];
			BlowfishEngine engine = new BlowfishEngine();
			engine.Init(encrypt, new KeyParameter(this.key));
			for (int i = 0; i < length; i += BlockSize)
			{
				engine.ProcessBlock(input, i, output, i);
			}
			return output;
		}
	}
}
