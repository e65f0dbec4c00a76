// Stand-in for the IDE framework: packs an object's 48-bit position id and a 16-bit offset into one position.
namespace PELTELOR.ElreVia.Utilities
{
	public static class PositionHelper
	{
		private const long IdMask = 0xFFFFFFFFFFFFL;

		public static long CombinePosition(long id, short offset)
		{
			return (id & IdMask) | ((long)(ushort)offset << 48);
		}

		public static void SplitPosition(long position, out long id, out short offset)
		{
			id = position & IdMask;
			offset = (short)(ushort)(position >> 48);
		}
	}
}
