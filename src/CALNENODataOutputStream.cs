/*
 * Encodes values most significant byte first into the inherited buffer at pBuffer + index, moving
 * index past each one. Each writer checks the room left before dataStreamLen and returns false
 * without writing when the value would not fit. WriteSize overwrites the first four bytes with
 * index - 4, so the payload must start after them and WriteSize comes last.
 * WriteInt32CompressSigned and WriteFloatSigned produce the compact forms that ReadInt32Signed and
 * ReadFloat in the input stream decode.
 */
using System;

namespace GarteTia
{
	internal class CALNENODataOutputStream : CALNENODataStream
	{
		/// <summary>
		/// Bytes written so far, counted from pBuffer.
		/// </summary>
		public int SendSize()
		{
			return index;
		}

		/// <summary>
		/// Room left in the whole buffer, taken as bufferLength minus index.
		/// </summary>
		public int BytesAvailable()
		{
			return bufferLength - SendSize();
		}

		public bool WriteByte(byte valueToWrite)
		{
			if (index > dataStreamLen - 1)
				return false;

			buffer[pBuffer + index++] = valueToWrite;
			return true;
		}

		public bool WriteBool(bool valueToWrite)
		{
			if (index > dataStreamLen - 1)
				return false;

			if (valueToWrite)
				buffer[pBuffer + index++] = (byte)1;
			else
				buffer[pBuffer + index++] = (byte)0;
			return true;
		}

		public bool WriteShort(short valueToWrite)
		{
			if (index > dataStreamLen - 2)
				return false;

			// BitConverter gives machine order; on a little-endian machine writing byte 1 first
			// puts the most significant byte first, as ReadShort expects. The wider writers follow
			// the same pattern.
			byte[] byteArray = BitConverter.GetBytes(valueToWrite);
			if (byteArray.Length != 2)
				return false;

			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];

			return true;
		}

		/// <summary>
		/// Null or whitespace-only text becomes empty and is written as a single zero byte;
		/// otherwise the encoded bytes are followed by a zero terminator, where ReadString stops.
		/// </summary>
		public bool WriteString(string stringToWrite)
		{
			if (string.IsNullOrWhiteSpace(stringToWrite))
				stringToWrite = string.Empty;

			int len = stringToWrite.Length;
			// Room is checked against the character count plus the terminator, and len encoded
			// bytes are copied.
			if (index <= dataStreamLen - (len + 1))
			{
				byte[] byteArray = encoding.GetBytes(stringToWrite);
				for (int i = 0; i < len; i++)
				{
					buffer[pBuffer + index + i] = byteArray[i];
				}
				index += len;
				buffer[pBuffer + index] = 0;
				index++;

				return true;
			}
			return false;
		}

		// signed integer 32 bit 
		public bool WriteInt32(int valueToWrite)
		{
			if (index > dataStreamLen - 4)
				return false;

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);

			if (byteArray.Length != 4)
				return false;

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}
		// unsigned integer 32 bit 
		public bool WriteUInt32(uint valueToWrite)
		{
			if (index > dataStreamLen - 4)
				return false;

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);

			if (byteArray.Length != 4)
				return false;

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}

		// signed integer 64 bit 
		public bool WriteInt64(long valueToWrite)
		{
			if (index > dataStreamLen - 8)
				return false;

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);
			if (byteArray.Length != 8)
				return false;

			buffer[pBuffer + index++] = byteArray[7];
			buffer[pBuffer + index++] = byteArray[6];
			buffer[pBuffer + index++] = byteArray[5];
			buffer[pBuffer + index++] = byteArray[4];

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}
		// unsigned integer 64 bit 
		public bool WriteUInt64(ulong valueToWrite)
		{
			if (index > dataStreamLen - 8)
				return false;

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);
			if (byteArray.Length != 8)
				return false;

			buffer[pBuffer + index++] = byteArray[7];
			buffer[pBuffer + index++] = byteArray[6];
			buffer[pBuffer + index++] = byteArray[5];
			buffer[pBuffer + index++] = byteArray[4];

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}

		/// <summary>
		/// Copies as much of data from offsetData as fits and reports the count in bytesOut, so a
		/// caller can continue with the rest; for example 50 bytes of room and 80 to send writes
		/// 50. Returns false only when the stream is already full.
		/// </summary>
		public bool WriteBlobData(byte[] data, int offsetData, ref int bytesOut)
		{
			int len  = dataStreamLen - index;
			if (len > 0)
			{
				if (len > data.GetLength(0) - offsetData)
					len = data.GetLength(0) - offsetData;

				System.Buffer.BlockCopy(data, offsetData, buffer, pBuffer + index, len);
				index += len;
				bytesOut = len;
				return true;
			}
			return false;
		}

		public bool WriteFloat(float valueToWrite)
		{
			if (index > dataStreamLen - 4)
				return false;

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);
			if (byteArray.Length != 4)
				return false;

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}

		public bool WriteFloatSigned(float valueToWrite)
		{
			if (index > dataStreamLen - 4)
				return false;

			// Values of 0 or less are written as the single byte 128, which ReadFloat returns as
			// 0, so negative values are not kept; four bytes of room are still required.
			if (valueToWrite <= 0)
			{
				buffer[pBuffer + index++] = (byte)128;
				return true;
			}

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);
			if (byteArray.Length != 4)
				return false;

			buffer[pBuffer + index++] = byteArray[3];
			buffer[pBuffer + index++] = byteArray[2];
			buffer[pBuffer + index++] = byteArray[1];
			buffer[pBuffer + index++] = byteArray[0];
			return true;
		}

		public bool WriteInt32Compress(int valueToWrite)
		{
			return WriteInt32(valueToWrite);
		}

		/// <summary>
		/// The top two bits of the first byte hold the extra byte count (0, 64, 128, 192 for 1 to 4
		/// bytes) and bit 5 the sign, with the magnitude after them. For example -300 is 0x012C,
		/// below 8192, so it becomes 0x61 then 0x2C.
		/// </summary>
		public bool WriteInt32CompressSigned(int valueToWrite)
		{
			if (index > dataStreamLen - 4)
				return false;

			byte nega = 0;
			if(valueToWrite < 0)
			{
				nega = 32;
				valueToWrite = -valueToWrite;
			}

			byte[] byteArray = BitConverter.GetBytes(valueToWrite);

			if (byteArray.Length != 4)
				return false;

			if (valueToWrite < 32)
			{
				buffer[pBuffer + index++] = (byte)(byteArray[0] | nega);
			}
			else if (valueToWrite < 8192)
			{
				buffer[pBuffer + index++] = (byte)(byteArray[1] | 64 | nega);
				buffer[pBuffer + index++] = byteArray[0];
			}
			else if (valueToWrite < 2097152)
			{
				buffer[pBuffer + index++] = (byte)(byteArray[2] | 128 | nega);
				buffer[pBuffer + index++] = byteArray[1];
				buffer[pBuffer + index++] = byteArray[0];
			}
			else
			{
				// In the four-byte form the flags share the top byte with the value, so only
				// magnitudes below 536870912 come through intact.
				buffer[pBuffer + index++] = (byte)(byteArray[3] | 192 | nega);
				buffer[pBuffer + index++] = byteArray[2];
				buffer[pBuffer + index++] = byteArray[1];
				buffer[pBuffer + index++] = byteArray[0];
			}
			return true;
		}

		/// <summary>
		/// Stores the payload length index - 4 big-endian in the first four bytes at pBuffer; with
		/// index 14 that is 00 00 00 0A. Returns false when nothing follows the header.
		/// </summary>
		public bool WriteSize()
		{
			if (index > dataStreamLen)
				return false;

			int size = index - 4;
			if (size > 0)
			{
				byte[] byteArray = BitConverter.GetBytes(size);
				buffer[pBuffer] = byteArray[3];
				buffer[pBuffer + 1] = byteArray[2];
				buffer[pBuffer + 2] = byteArray[1];
				buffer[pBuffer + 3] = byteArray[0];
				return true;
			}
			return false;
		}
	}
}
