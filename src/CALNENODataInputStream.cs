/*
 * Decodes big-endian binary messages held in the inherited buffer, moving the shared cursor index
 * forward as each value is taken. The first four bytes carry the payload size: a ReadSize variant
 * converts them through Swap and stores them back, after which ReceivedSize, DataAvailable and
 * ReadStringLen treat the payload as ending at size + 4. Multi-byte values are reversed into the
 * TmpDataArray scratch array before BitConverter turns them into numbers, so each decode that uses
 * it overwrites it. Composite readers such as ReadTick and ReadRealtimeTick build on compact
 * encodings for volumes, signed integers and zero floats that mirror the output stream's writers.
 */
using System;
using System.Runtime.CompilerServices;

namespace GarteTia
{
	internal class CALNENODataInputStream : CALNENODataStream
	{
		/// <summary>
		/// Scratch bytes shared by the decoders; its 200 bytes bound the short strings ReadString
		/// copies here and the byte count ReadStringLen may take, since that writes a terminator at
		/// position len.
		/// </summary>
		private byte[] TmpDataArray;

		public CALNENODataInputStream()
		{
			TmpDataArray = new byte[200];
		}

		/// <summary>
		/// Reads the first four bytes of buffer in machine byte order, with no pBuffer offset and
		/// without moving index; it gives the payload size only after a ReadSize variant has stored
		/// the converted size there.
		/// </summary>
		public int ReceivedSize
		{
			get
			{
				int c = 0;
				TmpDataArray[0] = buffer[c++];
				TmpDataArray[1] = buffer[c++];
				TmpDataArray[2] = buffer[c++];
				TmpDataArray[3] = buffer[c];
				return BitConverter.ToInt32(TmpDataArray, 0);
			}
		}

		/// <summary>
		/// Hands the first byte to nArt and zeroes it, so that byte is kept out of the size, then
		/// converts the four size bytes through Swap. A size of zero or less returns false and
		/// leaves the header unconverted with its first byte cleared; a positive size is written
		/// back for ReceivedSize and DataAvailable to read directly.
		/// </summary>
		public bool ReadSize(ref byte nArt)
		{
			nArt = Buffer[0];
			Buffer[0] = 0;
			System.Buffer.BlockCopy(buffer, 0, TmpDataArray, 0, 4);
			Swap(ref TmpDataArray, 4);
			int size = BitConverter.ToInt32(TmpDataArray, 0);

			if (size <= 0)
				return false;

			System.Buffer.BlockCopy(TmpDataArray, 0, buffer, 0, 4);
			return (size > 0);
		}

		/// <summary>
		/// Returns the first four bytes of buffer in machine byte order as they stand, without
		/// conversion and without moving index.
		/// </summary>
		public int ReadResultInfo()
		{
			System.Buffer.BlockCopy(buffer, 0, TmpDataArray, 0, 4);
			return BitConverter.ToInt32(TmpDataArray, 0);
		}

		/// <summary>
		/// Converts the size header through Swap and stores it back whatever its value, returning
		/// whether it is positive; unlike the overload above, the first byte stays part of the
		/// size.
		/// </summary>
		public bool ReadSize()
		{
			System.Buffer.BlockCopy(buffer, 0, TmpDataArray, 0, 4);
			Swap(ref TmpDataArray, 4);
			System.Buffer.BlockCopy(TmpDataArray, 0, buffer, 0, 4);
			return BitConverter.ToInt32(TmpDataArray, 0) > 0;
		}

		/// <summary>
		/// Copies the first header byte to nk before conversion, then clears the fourth byte of the
		/// converted size before storing and testing it, so that byte never counts toward the size.
		/// </summary>
		public bool ReadSizeNK(ref int nk)
		{
			System.Buffer.BlockCopy(buffer, 0, TmpDataArray, 0, 4);
			nk = TmpDataArray[0];
			Swap(ref TmpDataArray, 4);
			TmpDataArray[3] = 0;
			System.Buffer.BlockCopy(TmpDataArray, 0, buffer, 0, 4);
			return BitConverter.ToInt32(TmpDataArray, 0) > 0;
		}

		/// <summary>
		/// Same as ReadSizeNK, but the top bit of nk sets the inherited nibbleAlign flag and only
		/// the low seven bits are returned; for example a first byte of 0x83 gives nibbleAlign true
		/// and nk 3.
		/// </summary>
		public bool ReadSizeNibbleNK(ref int nk)
		{
			System.Buffer.BlockCopy(buffer, 0, TmpDataArray, 0, 4);
			nk = TmpDataArray[0];
			Swap(ref TmpDataArray, 4);
			TmpDataArray[3] = 0;
			System.Buffer.BlockCopy(TmpDataArray, 0, buffer, 0, 4);
			int size = BitConverter.ToInt32(TmpDataArray, 0);

			if ((nk & 0x80) != 0)
				nibbleAlign = true;
			else
				nibbleAlign = false;
			nk = (nk & 0x7F);

			return size > 0;
		}

		/// <summary>
		/// einCharArray mit den Daten füllen, die Nachricht ist ein Char mit Dat-Nibble für Minichart
		/// </summary>
		/// <param name="kurse">byte[] wird mit je einem Nibble pro Kurs gefüllt</param>
		public void ReadChartData(ref byte[] kurse)
		{
			int i = 0;
			// Each byte yields two values, high nibble first, so byte 0xA3 gives 10 then 3; kurse
			// must hold at least WatchListByteLen4MiniChart entries, and no check against
			// dataStreamLen is made here.
			for (i = 0; i < CALNENOConstant.WatchListByteLen4MiniChart / 2; i++)
			{
				kurse[i * 2] = (byte)(buffer[index] >> 4);
				kurse[i * 2 + 1] = (byte)(buffer[index] & 0x0F);
				index++;
			}
		}

		/// <summary>
		/// Decodes a volume of one to four bytes chosen by the leading bits of the first byte: 0
		/// means one byte with 6 value bits, 10 two bytes with 13, 110 three bytes with 20, 111
		/// four bytes with 28. The bit just below each prefix marks a value to be multiplied by
		/// 100; for example 0x45 is one byte, flag set, value 5, giving 500.
		/// </summary>
		public long ReadVolume()
		{
			// Four bytes must remain even though the shortest form takes only one.
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("readVolume");

			bool tausender = false;
			byte v = buffer[pBuffer + index];
			int volume = 0;

			TmpDataArray[0] = 0;
			TmpDataArray[1] = 0;
			TmpDataArray[2] = 0;
			TmpDataArray[3] = 0;
			if ((v & 128) == 0)
			{
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 64) == 64;
				volume &= 0x3F;
			}
			else if ((v & 0x40) == 0)
			{
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x2000) == 0x2000;
				volume &= 0x1FFF;
				// Two-byte values below 64 come back negated, so bytes 0x80 0x20 give -32; the
				// one-byte form covers 0 to 63.
				if (volume < 64)
					volume = -volume;
			}
			else if ((v & 0x20) == 0)
			{
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x100000) == 0x100000;
				volume &= 0xFFFFF;
			}
			else
			{
				TmpDataArray[3] = buffer[pBuffer + index++];
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x10000000) == 0x10000000;
				volume &= 0xFFFFFFF;
			}
			if (tausender)
			{
				// das Volumen will in die nächst höhere Stelle
				// aber nur bei schon vorhandnen Zahlen
				volume *= 100;
			}
			return volume;
		}

		/// <summary>
		/// Same decoding as the parameterless ReadVolume, delivered through nVolume; it throws
		/// rather than returning false when fewer than four bytes remain, so a returned result is
		/// always true.
		/// </summary>
		public bool ReadVolume(ref long nVolume)
		{
			nVolume = 0;

			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadVolume");

			bool tausender = false;
			byte v = buffer[pBuffer + index];
			int volume = 0;

			TmpDataArray[0] = 0;
			TmpDataArray[1] = 0;
			TmpDataArray[2] = 0;
			TmpDataArray[3] = 0;
			if ((v & 0x80) == 0)
			{
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x40) == 0x40;
				volume &= 0x3F;
			}
			else if ((v & 0x40) == 0)
			{
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x2000) == 0x2000;
				volume &= 0x1FFF;
				if (volume < 64)
					volume = -volume;
			}
			else if ((v & 0x20) == 0)
			{
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x100000) == 0x100000;
				volume &= 0xFFFFF;
			}
			else
			{
				TmpDataArray[3] = buffer[pBuffer + index++];
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				volume = BitConverter.ToInt32(TmpDataArray, 0);
				tausender = (volume & 0x10000000) == 0x10000000;
				volume &= 0xFFFFFFF;
			}
			if (tausender)
			{
				// das Volumen will in die nächst höhere Stelle
				// aber nur bei schon vorhandnen Zahlen
				volume *= 100;
			}
			nVolume = volume;
			return true;
		}

		/// <summary>
		/// Decodes a tick of volume, price and time. A first byte of 64 stands for time 0 and price
		/// 0 and consumes only that byte. Otherwise the volume here is a plain four-byte ReadInt32,
		/// not the ReadVolume encoding used by the overload below.
		/// </summary>
		public CALNENOQuoteTick ReadTick(DateTime CurrentDate)
		{
			CALNENOQuoteTick ret = new CALNENOQuoteTick();

			if (index > (dataStreamLen - 6))
				throw new TPRIOException("ReadTick");

			int time = 0;
			double close = 0;
			long volume = 0;
			if (buffer[pBuffer + index] != 64) // der 64 Wert wäre eine Zeit 0 mit einem Close 0
			{
				volume = ReadInt32();
				TmpDataArray[0] = 0;
				TmpDataArray[1] = 0;
				TmpDataArray[2] = 0;
				TmpDataArray[3] = 0;
				bool minus = false;
				// The top bit of the first price byte is stripped so the float stays positive; it
				// is kept as minus and decides how the following time bytes are laid out, while
				// the price itself is not negated.
				TmpDataArray[3] = buffer[pBuffer + index++];
				if ((TmpDataArray[3] & 0x80) == 0x80)
				{
					minus = true;
					TmpDataArray[3] &= 0x7F;
				}
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				close = BitConverter.ToSingle(TmpDataArray, 0);
				TmpDataArray[0] = 0;
				TmpDataArray[3] = 0;
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				// With minus set and the top bit of the next byte set, the time is three bytes
				// with 23 value bits; otherwise it is two bytes and minus adds 65536. For example
				// minus with 0x12 0x34 gives 0x11234 = 70196, without minus 4660.
				if (minus && (TmpDataArray[2] & 0x80) == 0x80)
				{
					TmpDataArray[2] &= 0x7F;
					TmpDataArray[0] = buffer[pBuffer + index++];
				}
				else
				{
					TmpDataArray[0] = TmpDataArray[1];
					TmpDataArray[1] = TmpDataArray[2];
					TmpDataArray[2] = 0;
					if (minus)
						TmpDataArray[2] = 1;
				}
				time = BitConverter.ToInt32(TmpDataArray, 0);
			}
			else
			{
				index++;
			}

			ret.Quote = close;
			// Times above 86400, the seconds in a day, go through TPRLPDateTimeConverter; smaller
			// ones are seconds after midnight of CurrentDate.
			ret.Time = time > 86400 ? TPRLPDateTimeConverter.LPDate2DateTime(time) : CurrentDate.Date.AddSeconds(time);
			ret.Volume = volume;
			return ret;
		}

		/// <summary>
		/// Same layout as ReadTick(DateTime) but with the volume in ReadVolume encoding, the raw
		/// time returned, and false instead of an exception when fewer than six bytes remain.
		/// </summary>
		public bool ReadTick(ref int Zeit, ref double nClose, ref long nVolume)
		{
			if (index > (dataStreamLen - 6))
				return false;

			if (buffer[pBuffer + index] != 64) // der 64 Wert wäre eine Zeit 0 mit einem Close 0
			{
				ReadVolume(ref nVolume);

				Zeit = 0;
				bool minus = false;
				TmpDataArray[3] = buffer[pBuffer + index++];
				if ((TmpDataArray[3] & 0x80) == 0x80)
				{
					minus = true;
					TmpDataArray[3] &= 0x7F;
				}
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
				nClose = BitConverter.ToSingle(TmpDataArray, 0);
				TmpDataArray[0] = 0;
				TmpDataArray[3] = 0;
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				if (minus && (TmpDataArray[2] & 0x80) == 0x80)
				{
					TmpDataArray[2] &= 0x7F;
					TmpDataArray[0] = buffer[pBuffer + index++];
				}
				else
				{
					TmpDataArray[0] = TmpDataArray[1];
					TmpDataArray[1] = TmpDataArray[2];
					TmpDataArray[2] = 0;
					if (minus)
						TmpDataArray[2] = 1;
				}
				Zeit = BitConverter.ToInt32(TmpDataArray, 0);
			}
			else
			{
				// DataAvailable in den letzen beiden Bytes ein 0 für Zeit 0 und ein close 0
				index++;
				Zeit = 0;
				nClose = 0;
				nVolume = 0;
			}

			return true;
		}

		/// <summary>
		/// Reads an eight-byte symbol number and a compact signed time, then a four-byte price
		/// whose top bit is stripped; returns false when fewer than four bytes remain for the
		/// price, leaving close and volume at 0.
		/// </summary>
		public bool ReadRealtimeTick(out int symbolNo, out int zeit, out double close, out long volume)
		{
			close = 0;
			volume = 0;

			symbolNo = (int)ReadInt64();
			zeit = ReadInt32Signed();

			if (index > (dataStreamLen - 4))
				return false;

			TmpDataArray[3] = buffer[pBuffer + index++];
			TmpDataArray[3] &= 0x7F;
			TmpDataArray[2] = buffer[pBuffer + index++];
			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];

			close = BitConverter.ToSingle(TmpDataArray, 0);
			volume = 0;
			// Looks back at the first price byte: a clear top bit means an eight-byte volume
			// follows, a set bit means none does.
			if ((buffer[pBuffer + index - 4] & 0x80) == 0)
			{
				volume = ReadInt64();
			}

			return true;
		}

		/// <summary>
		/// Reads a realtime tick and then discards one trailing byte; the inner result is not
		/// checked and true is returned.
		/// </summary>
		public bool ReadRealtimeTickWorkNode(out int symbolNo, out int zeit, out double close, out long volume)
		{
			ReadRealtimeTick(out symbolNo, out zeit, out close, out volume);
			ReadByte();
			return true;
		}

		/// <summary>
		/// Reads a position byte, an eight-byte symbol and a compact time before the price,
		/// throwing if those are short; as in ReadRealtimeTick, a set top bit on the price marks a
		/// tick without volume, while a clear bit means an eight-byte volume follows.
		/// </summary>
		public bool ReadMarktTiefeTick(out int position, out int symbolNo, out int time, out double tick, out long volume)
		{
			tick = 0;
			volume = 0;

			position = ReadByte();

			symbolNo = (int)ReadInt64();
			time = ReadInt32Signed();

			if (index > (dataStreamLen - 4))
				return false;

			if ((Buffer[index] & 128) == 128)
			{
				TmpDataArray[3] = (byte)(Buffer[index++] & 127);
				TmpDataArray[2] = Buffer[index++];
				TmpDataArray[1] = Buffer[index++];
				TmpDataArray[0] = Buffer[index++];
				tick = BitConverter.ToSingle(TmpDataArray, 0);
				volume = 0;
			}
			else
			{
				TmpDataArray[3] = Buffer[index++];
				TmpDataArray[2] = Buffer[index++];
				TmpDataArray[1] = Buffer[index++];
				TmpDataArray[0] = Buffer[index++];
				tick = BitConverter.ToSingle(TmpDataArray, 0);
				volume = ReadInt64();
			}

			return true;
		}

		/// <summary>
		/// Wire order is time, close, open, low, high, volume, which differs from the parameter
		/// order; each price may be the single 128 byte that ReadFloat returns as 0, so a candle
		/// can be shorter than 24 bytes.
		/// </summary>
		public bool ReadCandle(ref int zeit, ref double open,
										 ref double high, ref double low,
										 ref double close, ref long volume)
		{
			if (DataAvailable() == false)
				return false;

			zeit = ReadInt32();
			close = ReadFloat();
			open = ReadFloat();
			low = ReadFloat();
			high = ReadFloat();
			volume = ReadInt32();

			return true;
		}

		/// <summary>
		/// Combines separate four-byte date and time fields through TPRLPDateTimeConverter, then
		/// reads a price and a four-byte volume; returns false once the payload is used up.
		/// </summary>
		public bool ReadKursTick(ref DateTime chartDateTime, ref double quote, ref long volume)
		{
			if (DataAvailable() == false)
				return false;

			int date = ReadInt32();
			int time = ReadInt32();
			chartDateTime = TPRLPDateTimeConverter.LPDateAndTime2DateTime(date, time);
			quote = ReadFloat();
			volume = ReadInt32();

			return true;
		}

		/// <summary>
		/// Like the other fixed-width readers, throws TPRIOException when fewer bytes than its
		/// width remain before dataStreamLen.
		/// </summary>
		public byte ReadByte()
		{
			if (index > (dataStreamLen - 1))
				throw new TPRIOException("ReadByte");

			return buffer[index++];
		}

		// signed integer 32 bit 
		public int ReadInt32()
		{
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadInt32");

			// Bytes arrive most significant first and are stored in reverse, which BitConverter on
			// a little-endian machine reads as the wire value; the other fixed-width readers
			// follow the same pattern.
			TmpDataArray[3] = buffer[index++];
			TmpDataArray[2] = buffer[index++];
			TmpDataArray[1] = buffer[index++];
			TmpDataArray[0] = buffer[index++];
			return BitConverter.ToInt32(TmpDataArray, 0);
		}

		// signed integer 64 bit 
		public long ReadInt64()
		{
			if (index > (dataStreamLen - 8))
				throw new TPRIOException("ReadInt64");

			TmpDataArray[7] = buffer[index++];
			TmpDataArray[6] = buffer[index++];
			TmpDataArray[5] = buffer[index++];
			TmpDataArray[4] = buffer[index++];

			TmpDataArray[3] = buffer[index++];
			TmpDataArray[2] = buffer[index++];
			TmpDataArray[1] = buffer[index++];
			TmpDataArray[0] = buffer[index++];
			return BitConverter.ToInt64(TmpDataArray, 0);
		}
		// unsigned integer 64 bit 
		public ulong ReadUInt64()
		{
			if (index > (dataStreamLen - 8))
				throw new TPRIOException("ReadUInt64");

			TmpDataArray[7] = buffer[index++];
			TmpDataArray[6] = buffer[index++];
			TmpDataArray[5] = buffer[index++];
			TmpDataArray[4] = buffer[index++];

			TmpDataArray[3] = buffer[index++];
			TmpDataArray[2] = buffer[index++];
			TmpDataArray[1] = buffer[index++];
			TmpDataArray[0] = buffer[index++];
			return BitConverter.ToUInt64(TmpDataArray, 0);
		}
		// unsigned integer 32 bit 
		public uint ReadUInt32()
		{
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadUInt32");

			TmpDataArray[3] = buffer[index++];
			TmpDataArray[2] = buffer[index++];
			TmpDataArray[1] = buffer[index++];
			TmpDataArray[0] = buffer[index++];
			return BitConverter.ToUInt32(TmpDataArray, 0);
		}

		/// <summary>
		/// Reads a plain four-byte value, the counterpart of WriteInt32Compress, which writes one.
		/// </summary>
		public int ReadInt32Compress()
		{
			return ReadInt32();
		}

		// signed integer 32 bit, verkürzt auf 1-4 byte
		public int ReadInt32Signed()
		{
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadInt32Signed");

			// The top two bits of the first byte give the extra byte count 0 to 3 and bit 5 the
			// sign, leaving five value bits in that byte; for example 0x61 0x2C decodes as length
			// 1, negative, 0x012C, so -300. Four bytes must remain even when the value is shorter.
			byte len = (byte)((buffer[pBuffer + index] & 0xC0) >> 6);
			if(len > 3)
				throw new TPRIOException("ReadInt32Signed LenError");

			bool nega = (buffer[pBuffer + index] & 32) == 32;

			TmpDataArray[3] = TmpDataArray[2] = TmpDataArray[1] = TmpDataArray[0] = 0;
			// The flag bits are cleared in buffer itself, so the same position can't be decoded a
			// second time with its length and sign.
			buffer[pBuffer + index] &= 0x1F;

			if (len == 0)
			{
				TmpDataArray[0] = buffer[pBuffer + index++];
			}
			else if (len == 1)
			{
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
			}
			else if (len == 2)
			{
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
			}
			else if (len == 3)
			{
				TmpDataArray[3] = buffer[pBuffer + index++];
				TmpDataArray[2] = buffer[pBuffer + index++];
				TmpDataArray[1] = buffer[pBuffer + index++];
				TmpDataArray[0] = buffer[pBuffer + index++];
			}
			int value = BitConverter.ToInt32(TmpDataArray, 0);
			if(nega)
				return -value;
			return value;
		}

		// signed integer 16 bit 
		public short ReadShort()
		{
			if (index > (dataStreamLen - 2))
				throw new TPRIOException("ReadShort");

			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];
			return BitConverter.ToInt16(TmpDataArray, 0);
		}

		// guid
		public Guid ReadGuid()
		{
			if (index > (dataStreamLen - 16))
				throw new TPRIOException("ReadGuid");

			// The 16 bytes go to the Guid constructor in the order they arrive, without the
			// reversal used for numbers.
			byte[] data = new byte[16];
			System.Buffer.BlockCopy(buffer, pBuffer + index, data, 0, 16);
			index += 16;
			return new Guid(data);
		}

		public ushort ReadShortUnsigned()
		{
			if (index > (dataStreamLen - 2))
				throw new TPRIOException("ReadUnsignedShort");

			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];
			return BitConverter.ToUInt16(TmpDataArray, 0);
		}
		// boolean
		public bool ReadBool()
		{
			if (index > (dataStreamLen - 1))
				throw new TPRIOException("ReadBool");

			// Only a byte of exactly 1 reads as true.
			return buffer[pBuffer + index++] == 1;
		}

		public float ReadFloat()
		{
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadFloat");

			// A lone byte of 128 stands for 0, as WriteFloatSigned writes for values of 0 or less,
			// and consumes one byte; four bytes must still remain.
			if (buffer[pBuffer + index] == 128)
			{
				index++;
				return 0;
			}

			TmpDataArray[3] = buffer[pBuffer + index++];
			TmpDataArray[2] = buffer[pBuffer + index++];
			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];

			return BitConverter.ToSingle(TmpDataArray, 0);
		}

		public float ReadFloatSigned()
		{
			if (index > (dataStreamLen - 4))
				throw new TPRIOException("ReadFloatSigned");

			// Always takes four bytes, with no check for the 128 zero marker.
			TmpDataArray[3] = buffer[pBuffer + index++];
			TmpDataArray[2] = buffer[pBuffer + index++];
			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];

			return BitConverter.ToSingle(TmpDataArray, 0);
		}

		public double ReadDouble()
		{
			if (index > (dataStreamLen - 8))
				throw new TPRIOException("ReadDouble");

			// Same one-byte 128 zero marker as ReadFloat; otherwise eight bytes, most significant
			// first.
			if (buffer[pBuffer + index] == 128)
			{
				index++;
				return 0;
			}
			TmpDataArray[7] = buffer[pBuffer + index++];
			TmpDataArray[6] = buffer[pBuffer + index++];
			TmpDataArray[5] = buffer[pBuffer + index++];
			TmpDataArray[4] = buffer[pBuffer + index++];

			TmpDataArray[3] = buffer[pBuffer + index++];
			TmpDataArray[2] = buffer[pBuffer + index++];
			TmpDataArray[1] = buffer[pBuffer + index++];
			TmpDataArray[0] = buffer[pBuffer + index++];
			return BitConverter.ToDouble(TmpDataArray, 0);
		}

		/// <summary>
		/// Reads a zero-terminated string; a leading zero byte consumes one byte and yields an
		/// empty string.
		/// </summary>
		public string ReadString(int bytesToRead)
		{
			if (buffer[index] != 0)
			{
				// Searches for the terminator over the rest of the stream; a missing terminator
				// gives -1 and throws.
				int zeroPos = Array.IndexOf(buffer, (byte)0, pBuffer + index, dataStreamLen - index);

				if (zeroPos > 0)
				{
					int len = zeroPos - pBuffer - index;

					// bytesToRead counts the terminator too, so the text must be shorter; for
					// example "AB" followed by 0 with bytesToRead 10 returns "AB" and moves index
					// by 3.
					if (len < bytesToRead)
					{
						// Short strings reuse the scratch array, longer ones get their own array;
						// in both cases index skips the terminator.
						if(len < TmpDataArray.GetLength(0))
						{
							System.Buffer.BlockCopy(buffer, pBuffer + index, TmpDataArray, 0, len);
							index += len + 1;
							TmpDataArray[len] = 0;
							return encoding.GetString(TmpDataArray, 0, len);
						}
						else
						{
							byte[] b = new byte[len]; 
							System.Buffer.BlockCopy(buffer, pBuffer + index, b, 0, len);
							index += len + 1;
							return encoding.GetString(b);
						}
					}
					else
						throw new TPRIOException("readString(char) len");
				}
				else
					throw new TPRIOException("readString(char) zeropos");
			}
			else
				index++;

			return string.Empty;
		}

		public string ReadStringLen(int bytesToRead)
		{
			// Takes up to bytesToRead bytes, bounded by what is left before the payload end at
			// ReceivedSize + 4, and cuts the text at the first zero; with bytesToRead 4 and bytes
			// "AB" 0 0 it returns "AB" and moves index by 4. With nothing left it consumes one
			// byte and returns empty.
			int len = ReceivedSize - index + 4;
			if (len > 0)
			{
				if(bytesToRead < len)
					len = bytesToRead;

				// len must stay below the 200-byte scratch size, since a terminator is written at
				// TmpDataArray[len].
				System.Buffer.BlockCopy(buffer, pBuffer + index, TmpDataArray, 0, len);
				index += len;
				TmpDataArray[len] = 0;
				int l;
				for(l=0; l<len && TmpDataArray[l] != 0; l++)
				{ }
				return encoding.GetString(TmpDataArray, 0, l);
			}
			else
				index++;

			return string.Empty;
		}

		/// <summary>
		/// Fills data from offsetData to its end in one copy; when fewer bytes remain in the
		/// payload than that space, it copies nothing and returns false. For example a 100-byte
		/// array with offset 20 needs 80 remaining bytes.
		/// </summary>
		public bool ReadBlobData(byte[] data, int offsetData, ref int bytesRead)
		{
			int szDataLen = ReceivedSize - index + 4;
			if (szDataLen > 0)
			{
				int len = data.Length - offsetData;
				if(szDataLen < len)
					return false;

				System.Buffer.BlockCopy(buffer, pBuffer + index, data, offsetData, len);
				index += len;
				bytesRead = len;
				return true;
			}
			return false;
		}

		/// <summary>
		/// True while index is inside the payload, which ends at size + 4 because of the size
		/// header; with size 10, index up to 13 counts as available. The size is read at pBuffer in
		/// machine order, as a ReadSize variant leaves it.
		/// </summary>
		public bool DataAvailable()
		{
			TmpDataArray[0] = buffer[pBuffer];
			TmpDataArray[1] = buffer[pBuffer + 1];
			TmpDataArray[2] = buffer[pBuffer + 2];
			TmpDataArray[3] = buffer[pBuffer + 3];

			int size = BitConverter.ToInt32(TmpDataArray, 0);
			return (index < size + 4);
		}

		/// <summary>
		/// Returns the size header at pBuffer in machine byte order without moving index.
		/// </summary>
		public int RecvSize()
		{
			TmpDataArray[0] = buffer[pBuffer];
			TmpDataArray[1] = buffer[pBuffer + 1];
			TmpDataArray[2] = buffer[pBuffer + 2];
			TmpDataArray[3] = buffer[pBuffer + 3];

			return BitConverter.ToInt32(TmpDataArray, 0);
		}

		// berechnet den gerundenten Wert nach Anzahl der NK 
		// und zählt den delta mit dazu (- 1, 0, 1)
		private static double AddDelta(double value, int delta, int nNK)
		{
			// Keeps the fraction as seven truncated digits, rounds half up to nNK decimals, adds
			// delta in units of the last kept decimal and divides back as float; for example
			// 1.23456 with nNK 2 and delta 1 gives 123 + 1 = 124, so 1.24. An nNK outside 0 to 6
			// returns value unchanged.
			int GanzZahl = (int)value;
			int resWert = (int)((value - GanzZahl) * 10000000);
			if (nNK == 0)
			{
				int res = resWert / 10000000; // 6 NK + 7
				if ((resWert - (res * 10000000)) >= 5000000)
					res++;
				GanzZahl = GanzZahl + res + delta;
				return GanzZahl;
			}
			else if (nNK == 1)
			{
				int res = resWert / 1000000; // 6 NK + 6
				if ((resWert - (res * 1000000)) >= 500000)
					res++;
				GanzZahl = GanzZahl * 10 + res + delta;
				return GanzZahl / (float)10;
			}
			else if (nNK == 2)
			{
				int res = resWert / 100000; // 6 NK + 5
				if ((resWert - (res * 100000)) >= 50000)
					res++;
				GanzZahl = GanzZahl * 100 + res + delta;
				return GanzZahl / (float)100;
			}
			else if (nNK == 3)
			{
				int res = resWert / 10000; // 6 NK + 4
				if ((resWert - (res * 10000)) >= 5000)
					res++;
				GanzZahl = GanzZahl * 1000 + res + delta;
				return GanzZahl / (float)1000;
			}
			else if (nNK == 4)
			{
				int res = resWert / 1000; // 6 NK + 3
				if ((resWert - (res * 1000)) >= 500)
					res++;
				GanzZahl = GanzZahl * 10000 + res + delta;
				return GanzZahl / (float)10000;
			}
			else if (nNK == 5)
			{
				int res = resWert / 100; // 6 NK + 2
				if ((resWert - (res * 100)) >= 50)
					res++;
				GanzZahl = GanzZahl * 100000 + res + delta;
				return GanzZahl / (float)100000;
			}
			else if (nNK == 6)
			{
				int res = resWert / 10; // 6 NK + 1
				if ((resWert - (res * 10)) >= 5)
					res++;
				GanzZahl = GanzZahl * 1000000 + res + delta;
				return GanzZahl / (float)1000000;
			}
			return value;
		}

		/// <summary>
		/// Reads a four-byte symbol number, a phase type byte and a phase text of at most four
		/// bytes.
		/// </summary>
		internal bool ReadPhaseMessage(out int symbolNo, out CALNENOTradePhaseMessage.CALNENOTradePhaseType phaseType, out string phase)
		{
			symbolNo = ReadInt32();
			phaseType = (CALNENOTradePhaseMessage.CALNENOTradePhaseType)ReadByte();
			phase = ReadStringLen(4);
			return true;
		}
	}
}
