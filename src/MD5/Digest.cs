using System;

namespace MD5
{
	/// <summary>
	/// The calculated Hash.
	/// </summary>
	/// <remarks>
	/// The array of bytes that was calculated as a
	/// 'fingerprint' of the data is in four
	/// unsigned integers. Each one of these has to be
	/// converted from Least to Most Significant Byte
	/// order. After that their Hex values must be concatenated
	/// to form the entire string.
	/// </remarks>
	public sealed class Digest
	{
		// fields
		/// <summary>
		/// A Field.
		/// </summary>
		public uint A;

		/// <summary>
		/// B Field.
		/// </summary>
		public uint B;

		/// <summary>
		/// C Field.
		/// </summary>
		public uint C;

		/// <summary>
		/// D Field.
		/// </summary>
		public uint D;

		/// <summary>
		/// Initializes a new instance of the <see cref="Digest"/> class.
		/// </summary>
		public Digest ()
		{
			// Standard MD5 starting register values. A new Digest must hold exactly these before
			// any block is processed, or every hash comes out different.
			A = (uint)MD5InitializerConstant.A;
			B = (uint)MD5InitializerConstant.B;
			C = (uint)MD5InitializerConstant.C;
			D = (uint)MD5InitializerConstant.D;
		} // Digest
		/// <summary>
		/// A pretty printout to show the entire hash value.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/>.
		/// </returns>
		public override string ToString ()
		{
			// Each word is held little-endian, so its bytes are reversed before printing. X8 keeps
			// leading zeros, giving 32 uppercase hex characters in A, B, C, D order.
			return
				MD5Helper.ReverseByte( this.A ).ToString( "X8" )
				+ MD5Helper.ReverseByte( this.B ).ToString( "X8" )
				+ MD5Helper.ReverseByte( this.C ).ToString( "X8" )
				+ MD5Helper.ReverseByte( this.D ).ToString( "X8" );
		} // ToString

	} // Digest
}
