/*
 * Tests the wire encodings by writing values with the output stream and reading them back with an
 * input stream. The Received helper finishes the block's size, copies the bytes into a fresh input
 * buffer and parses the size, so each round trip runs without a socket. One test instead uses a
 * loopback listener to feed raw bytes to CALNENORequest.ReadData, which checks how empty and
 * truncated blocks are handled.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	/// <summary>The value encodings that the library writes with CALNENODataOutputStream and reads with CALNENODataInputStream.</summary>
	public class WireFormatTests
	{
		/// <summary>Hands the written block to an input stream as ReadData would.</summary>
		private static CALNENODataInputStream Received(CALNENODataOutputStream dataOut)
		{
			// WriteSize has to run before the copy so that ReadSize on the copy can recover how
			// many bytes belong to the block.
			Assert.True(dataOut.WriteSize());
			var dataIn = new CALNENODataInputStream();
			Array.Copy(dataOut.Buffer, dataIn.Buffer, dataOut.SendSize());
			Assert.True(dataIn.ReadSize());
			return dataIn;
		}

		[Fact]
		public void CompressedSignedIntsTakeOneToFourBytesAndKeepTheSign()
		{
			// The two arrays pair up: 31 and -31 take one byte and 32 takes two; 8191 and -8192
			// take two, 2097151 and -2097152 take three, and 0x1FFFFFFF takes four.
			int[] values = { 0, 31, -31, 32, 8191, -8192, 2097151, -2097152, 0x1FFFFFFF };
			int[] lengths = { 1, 1, 1, 2, 2, 3, 3, 4, 4 };
			var dataOut = new CALNENODataOutputStream();
			for (int i = 0; i < values.Length; i++)
			{
				int before = dataOut.SendSize();
				dataOut.WriteInt32CompressSigned(values[i]);
				Assert.Equal(lengths[i], dataOut.SendSize() - before);
			}
			CALNENODataInputStream dataIn = Received(dataOut);
			foreach (int value in values)
				Assert.Equal(value, dataIn.ReadInt32Signed());
			// No bytes are left over, so the reader consumed exactly what the writer produced.
			Assert.False(dataIn.DataAvailable());
		}

		[Fact]
		public void StringsGoInCodePage1252ZeroTerminated()
		{
			var dataOut = new CALNENODataOutputStream();
			dataOut.WriteString("Börse Zürich €");
			dataOut.WriteString("");
			dataOut.WriteInt32(-7);
			// The payload starts after four header bytes, so "B" sits at index 4 and "ö" at 5. In
			// "Börse Zürich €" the euro sign is character 13, at index 17, and the terminating
			// zero follows at 18.
			Assert.Equal(0xF6, dataOut.Buffer[5]); // ö
			Assert.Equal(0x80, dataOut.Buffer[4 + 13]); // €
			Assert.Equal(0, dataOut.Buffer[4 + 14]);

			CALNENODataInputStream dataIn = Received(dataOut);
			Assert.Equal("Börse Zürich €", dataIn.ReadString(CALNENOConstant.NameSize));
			Assert.Equal("", dataIn.ReadString(CALNENOConstant.NameSize));
			Assert.Equal(-7, dataIn.ReadInt32());
		}

		[Fact]
		public void AStringAndABoolEndingExactlyAtTheBlocksEndFit()
		{
			var dataOut = new CALNENODataOutputStream();
			// Seven bytes are left for "Xetra": five characters, one terminator and one bool byte.
			while (dataOut.BytesAvailable() > 7)
				dataOut.WriteByte(7);
			Assert.True(dataOut.WriteString("Xetra"));
			Assert.True(dataOut.WriteBool(true));
			Assert.Equal(0, dataOut.BytesAvailable());

			CALNENODataInputStream dataIn = Received(dataOut);
			// The reader skips to the same offset, on the assumption that the input buffer is
			// exactly as long as the written block.
			while (dataIn.Index < dataIn.Buffer.Length - 7)
				dataIn.ReadByte();
			Assert.Equal("Xetra", dataIn.ReadString(CALNENOConstant.NameSize));
			Assert.True(dataIn.ReadBool());
		}

		[Fact]
		public void FloatsAndDoublesRoundTripAndALoneByte128ReadsAsZero()
		{
			var dataOut = new CALNENODataOutputStream();
			dataOut.WriteFloat(180.25f);
			dataOut.WriteFloatSigned(0);   // the lone byte 128
			dataOut.WriteInt64(-1234567890123L);
			dataOut.WriteFloat(-0.5f);
			CALNENODataInputStream dataIn = Received(dataOut);
			Assert.Equal(180.25f, dataIn.ReadFloat());
			// The lone byte that WriteFloatSigned(0) wrote comes back from ReadFloat as zero.
			Assert.Equal(0f, dataIn.ReadFloat());
			Assert.Equal(-1234567890123L, dataIn.ReadInt64());
			Assert.Equal(-0.5f, dataIn.ReadFloat());
		}

		[Fact]
		public void AnEmptyBlockEndsAListAndACutOffBlockFails()
		{
			// Port 0 lets the system pick a free port, and LocalEndpoint then reports the one
			// actually bound.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var request = new CALNENORequest((IPEndPoint)listener.LocalEndpoint);
				Assert.True(request.ConnectToServer());
				using (Socket server = listener.AcceptSocket())
				{
					// One block with a length of 2 and the payload bytes 0x12 0x34, then a block
					// with a length of 0.
					server.Send(new byte[] { 0, 0, 0, 2, 0x12, 0x34, 0, 0, 0, 0 });
					Assert.True(request.ReadData());
					Assert.Equal(2, request.DataIn.ReadResultInfo());
					Assert.Equal(0x1234, request.DataIn.ReadShort());
					// The empty block makes ReadData return false and leaves the result info at 0,
					// which ends a list.
					Assert.False(request.ReadData());
					Assert.Equal(0, request.DataIn.ReadResultInfo());

					// a block that the closed connection cuts off is no block
					server.Send(new byte[] { 0, 0, 0, 9, 0x12, 0x34 });
					// Shutting down the send side ends the stream, so only 2 of the announced 9
					// bytes ever arrive.
					server.Shutdown(SocketShutdown.Send);
					Assert.False(request.ReadData());
				}
				request.Close();
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
