/*
 * Holds a 4096-byte buffer, a cursor, nibble flags and a Windows-1252 encoding as protected state
 * for derived stream classes, plus static helpers that reverse 2- and 4-byte values. Reset or
 * ResetShort rewinds the cursor and zeroes the buffer before an instance is reused.
 */
using System;
using System.Text;

namespace GarteTia {
	#region CALNENOData Classes --------------------------------

	internal class CALNENODataStream {
		#region Constructor/Destructor -----------------------

		/// <summary>
		/// Registers the code-pages provider once per process so that GetEncoding(1252) in the
		/// constructor works on .NET runtimes that ship only the core encodings.
		/// </summary>
		static CALNENODataStream() {
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		}

		public CALNENODataStream() {
			encoding = System.Text.Encoding.GetEncoding(1252);
			buffer = new byte[bufferLength];
			Array.Clear(buffer, 0, buffer.Length);
			dataStreamLen = bufferLength;
			Reset();
		}
		#endregion

		#region Public Properties ----------------------------

		/// <summary>
		/// Get the current Index.
		/// </summary>
		public int Index {
			get { return index; }
		}

		public byte[] Buffer {
			get { return buffer; }
		}
		#endregion

		#region Public Methods -------------------------------

		/// <summary>
		/// Reset the data stream to the start position.
		/// </summary>
		public void Reset() {
			// The cursor starts at offset 4, past the first four buffer bytes, while ResetShort
			// starts it at 2; both also clear the nibble flags and zero the whole buffer.
			this.index = 4;
			nibble = false;
			nibbleAlign = false;
			pBuffer = 0;
			Array.Clear(buffer, 0, buffer.Length);
		}

		public void ResetShort() {
			this.index = 2;
			nibble = false;
			nibbleAlign = false;
			pBuffer = 0;
			Array.Clear(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Reverses the array in place when Length is 4 (so [1,2,3,4] becomes [4,3,2,1]) or 2; any
		/// other length leaves it unchanged.
		/// </summary>
		public static void Swap(ref Byte[] valueToSwap, int Length) {
			if (Length == 4) {
				Byte byteTemp1 = valueToSwap[0];
				valueToSwap[0] = valueToSwap[3];
				valueToSwap[3] = byteTemp1;
				byteTemp1 = valueToSwap[1];
				valueToSwap[1] = valueToSwap[2];
				valueToSwap[2] = byteTemp1;
			}
			else if (Length == 2) {
				Byte byteTemp1 = valueToSwap[0];
				valueToSwap[0] = valueToSwap[1];
				valueToSwap[1] = byteTemp1;
			}
		}

		/// <summary>
		/// Replaces ByteArray with a new two-byte array holding the swapped bytes and writes the
		/// reversed value back, so 0x0102 becomes 0x0201.
		/// </summary>
		public static void Swap(ref short valueToSwap,ref byte[] ByteArray){
			ByteArray = BitConverter.GetBytes(valueToSwap);
			Byte byteTemp1 = ByteArray[0];
			ByteArray[0] = ByteArray[1];
			ByteArray[1] = byteTemp1;
			valueToSwap = BitConverter.ToInt16(ByteArray, 0);
		}

		/// <summary>
		/// Works like the short overload on four bytes: 0x01020304 becomes 0x04030201, and
		/// ByteArray receives the reversed bytes.
		/// </summary>
		public static void Swap(ref int valueToSwap, ref byte[] ByteArray) {
			ByteArray = BitConverter.GetBytes(valueToSwap);
			Byte byteTemp1 = ByteArray[0];
			ByteArray[0] = ByteArray[3];
			ByteArray[3] = byteTemp1;
			byteTemp1 = ByteArray[2];
			ByteArray[2] = ByteArray[1];
			ByteArray[1] = byteTemp1;
			valueToSwap = BitConverter.ToInt32(ByteArray, 0);
		}

		#endregion

		#region Private and Protected Members ----------------

		protected const int bufferLength = 4096;

		protected byte[] buffer;
		protected int dataStreamLen;
		protected System.Text.Encoding encoding;
		protected int index;
		protected bool nibble;
		protected bool nibbleAlign;
		protected int pBuffer;

		#endregion
	}

	#endregion
}
