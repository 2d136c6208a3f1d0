using System;
namespace MD5
{
	/// <summary>
	/// MD5Helper class.</summary>
	/// <remarks>Static class
	/// All functions in this class are static.
	/// Therefore there are no objects defined by this class.
	/// All functions are accessible from anywhere within the system.</remarks>
	public sealed class MD5Helper
	{
		/// <summary>
		/// The private constructor stops instances; only the static members are meant to be used.
		/// </summary>
		private MD5Helper ()
		{
		} // MD5Helper
		/// <summary>
		/// Rotates a Number by a specific number of Bits.
		/// </summary>
		/// <param name="uiNumber">The unsigned integer to be rotated left.
		/// </param>
		/// <param name="shift">The amount of Bits to shift over by.</param>
		/// <returns>The new unsigned integer, equivalent to the orignal uiNumber that
		/// has been rotated.</returns>
		public static uint RotateLeft ( uint uiNumber, ushort shift )
		{
			// Subtraction binds tighter than the shifts, so this is (n >> (32 - shift)) | (n <<
			// shift). C# masks uint shift counts to five bits, so shift 0 or 32 returns n
			// unchanged. Example: 0x80000001 rotated by 1 gives 0x00000003.
			return ( uiNumber >> 32 - shift | uiNumber << shift );
		} // RotateLeft
		/// <summary>
		/// Transposes Byte order of the four-byte unsigned integer.
		/// </summary>
		/// <param name="uiNumber">The unsigned integer.</param>
		/// <returns>The Transposed bytes for the integer.</returns>
		public static uint ReverseByte ( uint uiNumber )
		{
			// Swaps the byte order end to end, e.g. 0x12345678 becomes 0x78563412.
			uint bop1 = ( uiNumber & 0xff ) << 24;
			uint bop2 = ( uiNumber >> 0x18 );
			uint bop3 = ( uiNumber & 0xff0000 ) >> 8;
			uint bop4 = ( uiNumber & 0xff00 ) << 8;
			return ( bop1 | bop2 | bop3 | bop4 );
		} // ReverseByte
	} // MD5Helper
}// MD5
