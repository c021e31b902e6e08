/*
 * Reads a payload size: a 16-bit value, or, when that is zero, a following 32-bit value instead.
 */
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal.V2
{
	public static class StreamContentReaderEx
	{
		public static int ReadSize(this IStreamContentReader contentReader)
		{
			int size = contentReader.ReadUnaligned<ushort>();
			if (size == default(ushort)) size = contentReader.ReadUnaligned<int>();
			return size;
		}
	}
}
