/*
 * Decodes a resource stream whose first byte, bit-inverted, holds flags: one flag makes it
 * DES-decrypt what follows the header, another makes it inflate the decrypted or raw data, and
 * with neither it returns the remaining bytes unchanged. Decrypted and inflated bytes are written
 * into two static MemoryStreams that every call reuses. For that reason ReadResource takes a lock
 * around the decode. Callers always get a fresh array copied out of a buffer.
 */
namespace XAMLStudioControls.ResourceLoading {
	using System;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Reflection;
	using System.Security;
	using System.Security.Cryptography;

	internal class ResourceDecoder
	{
		/// <summary>
		/// Lock object that ReadResource holds while a decode uses the shared buffers.
		/// </summary>
		private static readonly object syncRoot;
		private static readonly int decryptBufferCapacity;
		private static readonly int inflateBufferCapacity;
		/// <summary>
		/// Reused by every decryption; its Position is reset to 0 before each use rather than a new
		/// stream being made.
		/// </summary>
		private static readonly MemoryStream decryptBuffer;
		/// <summary>
		/// Reused by every inflation in the same way as decryptBuffer.
		/// </summary>
		private static readonly MemoryStream inflateBuffer;
		private static readonly byte reserved;

		/// <summary>
		/// Both buffers are created here as empty streams, so they are non-null from then on.
		/// </summary>
		static ResourceDecoder()
		{
			decryptBuffer = null;
			inflateBuffer = null;
			decryptBufferCapacity = 2147483647;
			inflateBufferCapacity = -2147483648;
			if (decryptBuffer == null)
			{
				decryptBuffer = new MemoryStream(0);
			}
			if (inflateBuffer == null)
			{
				inflateBuffer = new MemoryStream(0);
			}
			syncRoot = new object();
		}
		public ResourceDecoder()
		{
		}
		/// <summary>
		/// Keeps the text of FullName before the first comma, so "Foo, Version=..., Culture=..."
		/// gives "Foo".
		/// </summary>
		private static string GetAssemblyShortName(Assembly assembly)
		{
			string s = assembly.FullName;
			int i;
			if ((i = s.IndexOf(',')) >= 0)
			{
				s = s.Substring(0, i);
			}
			return s;
		}
		/// <summary>
		/// Reads the 16 hex digits after the token label into 8 bytes in written order:
		/// "0102030405060708" parses to 0x0102030405060708, BitConverter yields 08..01 on a
		/// little-endian machine, and the reverse gives 01..08. Returns null if there is no label,
		/// the token is "null", or parsing throws.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string fullName;
				int i;
				if ((i = (fullName = assembly.FullName).IndexOf("PublicKeyToken=")) < 0)
				{
					i = fullName.IndexOf("publickeytoken=");
				}
				if (i < 0)
				{
					return null;
				}
				// Adding 15 skips the label itself, and a leading 'n' or 'N' means the token reads
				// "null".
				if (fullName[i += 15] == 'n' || fullName[i] == 'N')
				{
					return null;
				}
				string s2 = fullName.Substring(i, 16);
				long value = long.Parse(s2, NumberStyles.HexNumber);
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Reverse(bytes);
				return bytes;
			}
			catch { }
			return null;
		}

		internal static byte[] ReadResource(Stream stream)
		{
			lock (syncRoot)
			{
				return DecodeResource(97L, stream);
			}
		}

		/// <summary>
		/// If the locked call throws HostProtectionException, the decode is run again without the
		/// lock.
		/// </summary>
		internal static byte[] ReadResourceSafe(long seed, Stream stream)
		{
			try
			{
				return ReadResource(stream);
			}
			catch (HostProtectionException)
			{
				return DecodeResource(97L, stream);
			}
		}

		internal static byte[] DecodeResource(long seed, Stream input)
		{
			Stream stream = input;
			MemoryStream memoryStream = null;
			// Inverting restores the flags: a stored byte 0xF5 becomes 0xFF0A, which has both
			// 0x0002 and 0x0008 set, so the data is decrypted and then inflated.
			ushort flags = (ushort)input.ReadByte();
			flags = (ushort)(~flags);
			// The next two header bytes are read and discarded, so data begins at the fourth byte.
			for (int j = 1; j < 3; j++)
			{
				int end = input.ReadByte();
			}
			// After the three header bytes, the stream holds an 8-byte IV and then an 8-byte key,
			// so the cipher text starts at offset 19.
			if ((flags & 0x0002) != 0)
			{
				DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
				byte[] array = new byte[8];
				input.Read(array, 0, 8);
				dESCryptoServiceProvider.IV = array;
				byte[] array2 = new byte[8];
				int keyLength = input.Read(array2, 0, 8);
				bool flag = true;
				byte[] array3 = array2;
				foreach (byte keyByte in array3)
				{
					if (keyByte != 0)
					{
						flag = false;
						break;
					}
				}
				// An all-zero stored key is replaced by the executing assembly's public key token.
				if (flag)
				{
					array2 = GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				dESCryptoServiceProvider.Key = array2;
				if (decryptBuffer == null)
				{
					if (decryptBufferCapacity == int.MaxValue)
					{
						decryptBuffer.Capacity = (int)input.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptBufferCapacity;
					}
				}
				decryptBuffer.Position = 0L;
				int count;
				ICryptoTransform cryptoTransform = dESCryptoServiceProvider.CreateDecryptor();
				int inputBlockSize = cryptoTransform.InputBlockSize;
				_ = cryptoTransform.OutputBlockSize;
				byte[] array4 = new byte[cryptoTransform.OutputBlockSize];
				byte[] array5 = new byte[cryptoTransform.InputBlockSize];
				int i = (int)input.Position;
				// Full blocks are decrypted only while bytes remain after them, so the last block
				// always goes to TransformFinalBlock, which strips padding. With 24 cipher bytes
				// from offset 19 in a 43-byte stream, blocks at 19 and 27 pass through the loop
				// and the block at 35 is final.
				while ((long)(i + inputBlockSize) < input.Length)
				{
					int j = input.Read(array5, 0, inputBlockSize);
					int len = cryptoTransform.TransformBlock(array5, 0, inputBlockSize, array4, 0);
					decryptBuffer.Write(array4, 0, len);
					i += inputBlockSize;
				}
				count = input.Read(array5, 0, (int)(input.Length - i));
				byte[] array6 = cryptoTransform.TransformFinalBlock(array5, 0, (int)(input.Length - i));
				decryptBuffer.Write(array6, 0, array6.Length);
				// The rewound decrypted buffer becomes the input for the inflate step.
				stream = decryptBuffer;
				stream.Position = 0L;
				memoryStream = decryptBuffer;
			}
			if ((flags & 0x0008) != 0)
			{
				try
				{
					if (inflateBuffer == null)
					{
						if (inflateBufferCapacity == int.MinValue)
						{
							inflateBuffer.Capacity = (int)stream.Length * 2;
						}
						else
						{
							inflateBuffer.Capacity = inflateBufferCapacity;
						}
					}
					inflateBuffer.Position = 0L;
					DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
					int chunkSize = 1000;
					byte[] array7 = new byte[chunkSize];
					int num;
					// Inflates in 1000-byte chunks and stops after the first read shorter than a
					// full chunk.
					do
					{
						num = deflateStream.Read(array7, 0, chunkSize);
						if (num > 0)
						{
							inflateBuffer.Write(array7, 0, num);
						}
					}
					while (num >= chunkSize);
					// Only reached when inflation did not throw. On an exception, memoryStream
					// keeps the decrypted buffer, or stays null.
					memoryStream = inflateBuffer;
				}
				catch (Exception)
				{
				}
			}
			if (memoryStream != null)
			{
				return memoryStream.ToArray();
			}
			// When neither flag is set, returns everything after the three header bytes.
			byte[] array8 = new byte[input.Length - input.Position];
			int bytesRead = input.Read(array8, 0, array8.Length);
			return array8;
		}
	}
}
