/*
 * Cuts a byte array into consecutive chunks of n bytes, each copied into a new array; the source
 * length must be an exact multiple of n, so 12 bytes with n = 4 give three chunks.
 */
using System;
using System.Collections.Generic;

namespace ArcTraxEditor.Common.Base
{
	internal static class ByteArrayHelper
	{
		public static IEnumerable<byte[]> SplitN(byte[] srcbuf, int n)
		{
			Utils.Confirm(srcbuf.Length % n == 0);
			var result = new List<byte[]>();
			for (int i = 0; i < srcbuf.Length; i += n)
			{
				var piece = new byte[n];
				Array.Copy(srcbuf, i, piece, 0, n);
				result.Add(piece);
			}
			return result;
		}
	}
}
