using System;
namespace MD5
{
	/// <summary>
	/// MD5ChangingEventArgs.
	/// </summary>
	public class MD5ChangingEventArgs : EventArgs
	{
		/// <summary>
		/// New Data.
		/// </summary>
		public readonly byte[] NewData;

		/// <summary>
		/// Initializes a new instance of the <see cref="MD5ChangingEventArgs"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		public MD5ChangingEventArgs (byte[] data)
		{
			// Takes a private copy so NewData stays fixed even if the caller reuses its array.
			// Null data throws.
			byte[] temp = new byte[data.Length];
			for( int i = 0; i < data.Length; i++ ) {
				temp[ i ] = data[ i ];
			}
			this.NewData = temp;
		} // MD5ChangingEventArgs
		/// <summary>
		/// Initializes a new instance of the <see cref="MD5ChangingEventArgs"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		public MD5ChangingEventArgs (string data)
		{
			// Keeps only the low byte of each char, one byte per char.
			byte[] temp = new byte[data.Length];
			for( int i = 0; i < data.Length; i++ ) {
				temp[ i ] = ( byte )data[ i ];
			}
			this.NewData = temp;
		} // MD5ChangingEventArgs
	} // MD5ChangingEventArgs
}// MD5
