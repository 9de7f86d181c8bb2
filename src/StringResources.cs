/*
 * Returns strings by integer token from an embedded resource stream, decoding each on first
 * request and then serving it from a cache. A lock on the cache covers the whole lookup, so one
 * thread at a time touches the shared reader and key fields. The first miss opens the stream and
 * reads a header that picks either one shared key or per-entry keys. Later misses seek to the
 * entry, read its length and bytes, decode them through ResourceCipher and store the interned
 * result.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static class StringResources
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string ReadResourceString(int token)
	{
		Dictionary<int, string> dictionary;
		Monitor.Enter(dictionary = StringResources.cache);
		string result;
		try
		{
			string text;
			if (StringResources.cache.TryGetValue(token, out text))
			{
				string result2 = text;
				result = result2;
			}
			else
			{
				if (StringResources.reader == null)
				{
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					Assembly callingAssembly = Assembly.GetCallingAssembly();
					StringResources.hexOutput = false;
					StringResources.reader = new BinaryReader(executingAssembly.GetManifestResourceStream("\u2000\u2003\u2007\u2008\u2001\u200A\u2003\u2003\u2007\u200B\u2009\u2009\u2003\u2009"));
					short num2;
					// A non-zero header value is the byte length of one shared key used for every
					// entry; zero means a key length follows, and -1 there makes each entry carry
					// its own length.
					short num = num2 = (short)(StringResources.reader.ReadInt16() ^ -784);
					if (num2 == 0)
					{
						StringResources.keyLength = (short)(StringResources.reader.ReadInt16() ^ -11816);
					}
					else
					{
						StringResources.sharedKey = StringResources.reader.ReadBytes((int)num);
					}
					callingAssembly = executingAssembly;
					AssemblyName name = callingAssembly.GetName();
					// A non-empty public key token is kept for the extra XOR pass below; an empty
					// one is treated as absent.
					StringResources.publicKeyToken = name.GetPublicKeyToken();
					if (StringResources.publicKeyToken != null)
					{
						if (StringResources.publicKeyToken.Length == 0)
						{
							StringResources.publicKeyToken = null;
						}
					}
				}
				// The token XORed with a constant gives the entry's byte position in the stream,
				// and that position also masks the length fields read there.
				int num3 = token ^ -156588944;
				StringResources.reader.BaseStream.Position = (long)num3;
				byte[] array;
				if (StringResources.sharedKey != null)
				{
					array = StringResources.sharedKey;
				}
				else
				{
					short num2 = (StringResources.keyLength == -1) ? ((short)(StringResources.reader.ReadInt16() ^ -7485 ^ num3)) : StringResources.keyLength;
					if (num2 == 0)
					{
						array = null;
					}
					else
					{
						array = StringResources.reader.ReadBytes((int)num2);
					}
				}
				int num4 = StringResources.reader.ReadInt32() ^ num3 ^ 830571721;
				// The top bit of the length marks an entry stored as one byte per character;
				// otherwise the bytes are read as UTF-16.
				bool flag = (num4 & -2147483648) != 0;
				if (flag)
				{
					num4 &= int.MaxValue;
				}
				byte[] array2 = ResourceCipher.Decrypt(array, StringResources.reader.ReadBytes(num4));
				// With hexOutput false, this pass runs only when a public key token is held: byte
				// i is XORed with token byte i & 7 rotated left by three bits.
				if ((StringResources.publicKeyToken != null) != StringResources.hexOutput)
				{
					for (int i = 0; i < num4; i++)
					{
						byte b = StringResources.publicKeyToken[i & 7];
						b = (byte)(b << 3 | b >> 5);
						array2[i] ^= b;
					}
				}
				if (flag && !StringResources.hexOutput)
				{
					char[] array3 = new char[num4];
					for (int j = 0; j < num4; j++)
					{
						array3[j] = (char)array2[j];
					}
					text = new string(array3);
				}
				else
				{
					text = Encoding.Unicode.GetString(array2, 0, array2.Length);
				}
				if (StringResources.hexOutput)
				{
					text = (token + num4 ^ 936568).ToString("X");
				}
				text = string.Intern(text);
				StringResources.cache.Add(token, text);
				// After 90 cached strings the reader and keys are released; a later miss finds
				// reader null and opens the stream again.
				if (StringResources.cache.Count == 90)
				{
					StringResources.reader.Close();
					StringResources.reader = null;
					StringResources.publicKeyToken = null;
					StringResources.sharedKey = null;
				}
				result = text;
			}
		}
		finally
		{
			Monitor.Exit(dictionary);
		}
		return result;
	}

	private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(90);

	private static BinaryReader reader;

	private static byte[] sharedKey;

	private static short keyLength;

	private static bool hexOutput;

	private static byte[] publicKeyToken;
}
