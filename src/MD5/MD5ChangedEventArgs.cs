using System;
namespace MD5
{
	/// <summary>
	/// MD5ChangedEventArgs.
	/// </summary>
	public class MD5ChangedEventArgs : EventArgs
	{
		/// <summary>
		/// New Data.
		/// </summary>
		public readonly byte[] NewData;

		/// <summary>
		/// Fingerprint.
		/// </summary>
		public readonly string FingerPrint;

		/// <summary>
		/// Initializes a new instance of the <see cref="MD5ChangedEventArgs"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="HashedValue">Hashed value.</param>
		public MD5ChangedEventArgs (byte[] data, string HashedValue)
		{
			// Copies the bytes so a later change to the caller's array does not alter NewData. A
			// null data argument throws at data.Length.
			byte[] temp = new byte[data.Length];
			for( int i = 0; i < data.Length; i++ ) {
				temp[ i ] = data[ i ];
			}
			this.NewData = temp;
			this.FingerPrint = HashedValue;
		} // MD5ChangedEventArgs
		/// <summary>
		/// Initializes a new instance of the <see cref="MD5ChangedEventArgs"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="HashedValue">Hashed value.</param>
		public MD5ChangedEventArgs (string data, string HashedValue)
		{
			// Each char is cast to byte, keeping only its low eight bits, so U+0141 becomes 0x41.
			// The result has one byte per char, not UTF-8.
			byte[] temp = new byte[data.Length];
			for( int i = 0; i < data.Length; i++ ) {
				temp[ i ] = ( byte )data[ i ];
			}
			this.NewData = temp;
			this.FingerPrint = HashedValue;
		} // MD5ChangedEventArgs
	} // MD5ChangedEventArgs
}// MD5
