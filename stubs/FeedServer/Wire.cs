// Stand-in for the CALNENO feed server: its own reader and writer of the CALNENO wire format
// written from the library's readers, not shared with the library.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace FeedServer
{
	/// <summary>Reads the values of one received block.</summary>
	public class BlockReader
	{
		private readonly byte[] _data;
		private int _pos;

		public BlockReader(byte[] data) { _data = data; }

		public bool HasData { get { return _pos < _data.Length; } }

		public byte ReadByte() { return _data[_pos++]; }
		public bool ReadBool() { return ReadByte() == 1; }
		public short ReadShort() { return (short)ReadBig(2); }
		public int ReadInt32() { return (int)ReadBig(4); }
		public uint ReadUInt32() { return (uint)ReadBig(4); }
		public long ReadInt64() { return (long)ReadBig(8); }
		public ulong ReadUInt64() { return ReadBig(8); }
		public float ReadFloat() { return BitConverter.Int32BitsToSingle(ReadInt32()); }
		public double ReadDouble() { return BitConverter.Int64BitsToDouble(ReadInt64()); }

		/// <summary>1 to 4 bytes: length in the top two bits of the first byte, 0x20 = negative.</summary>
		public int ReadInt32Signed()
		{
			byte first = ReadByte();
			int value = first & 0x1F;
			for (int i = first >> 6; i > 0; i--)
				value = (value << 8) | ReadByte();
			return (first & 0x20) != 0 ? -value : value;
		}

		public Guid ReadGuid()
		{
			var bytes = new byte[16];
			Array.Copy(_data, _pos, bytes, 0, 16);
			_pos += 16;
			return new Guid(bytes);
		}

		/// <summary>Code page 1252, zero-terminated.</summary>
		public string ReadString()
		{
			int end = Array.IndexOf(_data, (byte)0, _pos);
			if (end < 0)
				end = _data.Length;
			string text = Wire.Encoding.GetString(_data, _pos, end - _pos);
			_pos = Math.Min(end + 1, _data.Length);
			return text;
		}

		private ulong ReadBig(int count)
		{
			ulong value = 0;
			for (int i = 0; i < count; i++)
				value = (value << 8) | _data[_pos++];
			return value;
		}
	}

	/// <summary>Collects the values of one block to send.</summary>
	public class BlockWriter
	{
		private readonly List<byte> _data = new List<byte>();

		public int Length { get { return _data.Count; } }
		public byte[] ToArray() { return _data.ToArray(); }

		public BlockWriter Write(byte value) { _data.Add(value); return this; }
		public BlockWriter WriteBool(bool value) { return Write((byte)(value ? 1 : 0)); }
		public BlockWriter WriteShort(int value) { return WriteBig((ulong)value, 2); }
		public BlockWriter WriteInt32(int value) { return WriteBig((ulong)(uint)value, 4); }
		public BlockWriter WriteUInt32(uint value) { return WriteBig(value, 4); }
		public BlockWriter WriteInt64(long value) { return WriteBig((ulong)value, 8); }
		public BlockWriter WriteUInt64(ulong value) { return WriteBig(value, 8); }
		public BlockWriter WriteFloat(double value) { return WriteInt32(BitConverter.SingleToInt32Bits((float)value)); }
		public BlockWriter WriteDouble(double value) { return WriteInt64(BitConverter.DoubleToInt64Bits(value)); }
		public BlockWriter WriteGuid(Guid value) { _data.AddRange(value.ToByteArray()); return this; }
		public BlockWriter WriteBytes(byte[] value) { _data.AddRange(value); return this; }

		/// <summary>Code page 1252, zero-terminated.</summary>
		public BlockWriter WriteString(string value)
		{
			_data.AddRange(Wire.Encoding.GetBytes(value ?? ""));
			return Write(0);
		}

		/// <summary>1 to 4 bytes: length in the top two bits of the first byte, 0x20 = negative.</summary>
		public BlockWriter WriteInt32Signed(int value)
		{
			int sign = value < 0 ? 0x20 : 0;
			uint v = (uint)Math.Abs(value);
			int count = v < 32 ? 1 : v < 8192 ? 2 : v < 2097152 ? 3 : 4;
			for (int i = count - 1; i >= 0; i--)
			{
				byte b = (byte)(v >> (8 * i));
				_data.Add(i == count - 1 ? (byte)(b | ((count - 1) << 6) | sign) : b);
			}
			return this;
		}

		/// <summary>A tick as ReadTick reads it: volume, price with bit 16 of the time in its top bit, time in 2 or 3 bytes.</summary>
		public BlockWriter WriteTick(double price, long volume, int time)
		{
			WriteInt32((int)volume);
			byte[] p = BitConverter.GetBytes((float)price);
			bool threeBytes = time >= 131072 || (time >= 65536 && ((time >> 8) & 0xFF) >= 0x80);
			bool flag = time >= 65536;
			_data.Add((byte)(p[3] & 0x7F | (flag ? 0x80 : 0)));
			_data.Add(p[2]);
			_data.Add(p[1]);
			_data.Add(p[0]);
			if (threeBytes)
			{
				_data.Add((byte)(((time >> 16) & 0x7F) | 0x80));
				_data.Add((byte)(time >> 8));
				_data.Add((byte)time);
			}
			else
			{
				_data.Add((byte)(time >> 8));
				_data.Add((byte)time);
			}
			return this;
		}

		/// <summary>The tick, or the byte 64 where there is none.</summary>
		public BlockWriter WriteTick(Tick tick)
		{
			return tick == null ? Write(64) : WriteTick(tick.Price, tick.Volume, Wire.LPTime(tick.Time));
		}

		private BlockWriter WriteBig(ulong value, int count)
		{
			for (int i = count - 1; i >= 0; i--)
				_data.Add((byte)(value >> (8 * i)));
			return this;
		}
	}

	public static class Wire
	{
		public const int MaxBlockData = 4092;
		public static readonly Encoding Encoding;

		static Wire()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Encoding = Encoding.GetEncoding(1252);
		}

		/// <summary>LP date: 693960 + days since 1899-12-30.</summary>
		public static int LPDate(DateTime date) { return 693960 + (int)(date.Date - new DateTime(1899, 12, 30)).TotalDays; }
		public static DateTime FromLPDate(int lpDate) { return new DateTime(1899, 12, 30).AddDays(lpDate - 693960); }
		/// <summary>LP time: seconds since midnight.</summary>
		public static int LPTime(DateTime time) { return (int)time.TimeOfDay.TotalSeconds; }
	}

	/// <summary>One client connection: its request header and the blocks and raw values that go each way.</summary>
	public class Connection
	{
		public readonly Socket Socket;
		public byte RequestId;
		public byte Command;
		public int SessionId;
		public Guid Signature;
		public Session Session;

		public Connection(Socket socket) { Socket = socket; }

		public byte[] ReadExactly(int count)
		{
			var bytes = new byte[count];
			int done = 0;
			while (done < count)
			{
				int n = Socket.Receive(bytes, done, count - done, SocketFlags.None);
				if (n <= 0)
					throw new SocketException((int)SocketError.ConnectionReset);
				done += n;
			}
			return bytes;
		}

		/// <summary>The next block, or null for the empty block that ends a list.</summary>
		public BlockReader ReadBlock()
		{
			int size = ReadRawInt32();
			return size <= 0 ? null : new BlockReader(ReadExactly(size));
		}

		/// <summary>The values of the blocks up to the empty block, each read with read.</summary>
		public List<T> ReadList<T>(Func<BlockReader, T> read)
		{
			var values = new List<T>();
			for (BlockReader r = ReadBlock(); r != null; r = ReadBlock())
				while (r.HasData)
					values.Add(read(r));
			return values;
		}

		public int ReadRawInt32() { return new BlockReader(ReadExactly(4)).ReadInt32(); }
		/// <summary>The request's WriteInt64 is little-endian (BitConverter order).</summary>
		public long ReadRawInt64() { return BitConverter.ToInt64(ReadExactly(8), 0); }

		public void Send(BlockWriter block)
		{
			var all = new BlockWriter().WriteInt32(block.Length).WriteBytes(block.ToArray());
			Socket.Send(all.ToArray());
		}

		/// <summary>The empty block: ends a list, or tells success where the client tests ReadResultInfo() == 0.</summary>
		public void SendEmpty() { SendRawInt32(0); }

		public void SendRawInt32(int value) { Socket.Send(new BlockWriter().WriteInt32(value).ToArray()); }
		public void SendRawInt64(long value) { Socket.Send(BitConverter.GetBytes(value)); }
		public void SendRawByte(byte value) { Socket.Send(new[] { value }); }

		/// <summary>Sends the records packed into blocks of at most 4092 bytes, then the empty block.</summary>
		public void SendList<T>(IEnumerable<T> items, Action<BlockWriter, T> write)
		{
			var block = new BlockWriter();
			foreach (T item in items)
			{
				var record = new BlockWriter();
				write(record, item);
				if (block.Length + record.Length > Wire.MaxBlockData)
				{
					Send(block);
					block = new BlockWriter();
				}
				block.WriteBytes(record.ToArray());
			}
			if (block.Length > 0)
				Send(block);
			SendEmpty();
		}
	}
}
