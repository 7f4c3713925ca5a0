using System;
using System.Security.Cryptography;

namespace Ixmebex.UID
{
	/// <summary>
	/// One process-wide cryptographic generator for new UID values, so UIDs made on different
	/// threads or in quick succession do not repeat.
	/// </summary>
	public sealed class RandomNumberSingleton
	{
		private static readonly RNGCryptoServiceProvider m_Generator = new RNGCryptoServiceProvider();

		private RandomNumberSingleton()
		{
		}

		public static long NewInt64
		{
			get
			{
				byte[] bytes = new byte[8];
				lock (m_Generator)
				{
					m_Generator.GetBytes(bytes);
				}
				return BitConverter.ToInt64(bytes, 0);
			}
		}
	}
}
