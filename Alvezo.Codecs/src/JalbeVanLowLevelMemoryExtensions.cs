/*
 * Builds a new array that holds one byte sequence inserted into another at a given position.
 */
namespace Alvezo.Codecs
{
	public static class JalbeVanLowLevelMemoryExtensions
	{
        public static byte[] Insert(this ReadOnlySpan<byte> src, ReadOnlySpan<byte> insert, int ofs)
        {
            return InsertMemory(src, insert, ofs);
        }
		private static byte[] InsertMemory(ReadOnlySpan<byte> src, ReadOnlySpan<byte> insertData, int ofs)
		{
			// ofs may range from 0 to src.Length inclusive; for example, src A B C with insert X
			// at ofs 1 gives A X B C.
			if (ofs > src.Length || ofs < 0) throw new ArgumentException("_ofs out of range");
			int srcRest = src.Length - ofs;
			byte[] insert = new byte[src.Length + insertData.Length];
			var roSpan = new Span<byte>(insert);
			var s0 = src.Slice(0, ofs); ;
			var s1 = insertData;
			var s2 = src.Slice(ofs, srcRest);

			var dest0 = roSpan.Slice(0, ofs);
			var dest1 = roSpan.Slice(dest0.Length, insertData.Length);
			var dest2 = roSpan.Slice(dest0.Length + dest1.Length, srcRest);
			s0.CopyTo(dest0);
			s1.CopyTo(dest1);
			s2.CopyTo(dest2);

			return insert;
		}
	}

}
