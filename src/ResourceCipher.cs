/// <summary>
/// Decodes data in place and returns the same array: each byte is XORed with key[1], the previous
/// input byte plus 3, and a generator stream seeded from key[0], key[2] and the length.
/// </summary>
internal static class ResourceCipher
{
	public static byte[] Decrypt(byte[] key, byte[] data)
	{
		byte b = key[1];
		int num = data.Length;
		byte b2 = (byte)(num + 11 ^ (int)b + 7);
		uint num2 = (uint)(key[0] | (int)key[2] << 8) + ((uint)b2 << 3);
		ushort num3 = 0;
		for (int i = 0; i < num; i++)
		{
			if ((i & 1) == 0)
			{
				num2 = num2 * 214013U + 2531011U;
				num3 = (ushort)(num2 >> 16);
			}
			byte b3 = (byte)num3;
			num3 = (ushort)(num3 >> 8);
			byte b4 = data[i];
			data[i] = (byte)((int)b4 ^ (int)b ^ (int)(b2 + 3) ^ (int)b3);
			b2 = b4;
		}
		return data;
	}
}
