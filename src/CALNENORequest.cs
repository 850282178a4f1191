/*
 * Request–response client. ConnectToServer opens a fresh TCP connection and closes any earlier
 * one. OpenRequest then sends a header naming the request and command. After that, the caller
 * writes data with WriteData or the Write… helpers and reads replies with ReadData or the Read…
 * helpers. Integers go through CALNENODataStream.Swap in both directions, except in the 64-bit
 * helpers, which use BitConverter's machine byte order unchanged.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;

namespace GarteTia
{
	internal class CALNENORequest
	{
	    private CALNENOSocket _socket = null;
		/// <summary>
		/// Set by OpenRequest and written into every header that WriteHeader sends.
		/// </summary>
		private byte _requestNr;
		
		internal CALNENODataOutputStream DataOut;
		internal CALNENODataInputStream DataIn;
		
		protected CALNENOSessionInfo SessionInfo = null;

        public IPEndPoint ServerEndPoint { get; set; }
        public byte SystemVersion { get; set; }
		public string Status { get; set; }
		public bool Connected { get { return (_socket != null) && _socket.Connected; } }

		protected byte VersionHigh = 6;
		protected byte VersionLow = 103;
		protected byte SystemVersionDotNet = 13;

        public CALNENORequest(IPEndPoint servEndPoint)
        {
            this.ServerEndPoint = servEndPoint;
            this.DoInit(null);
        }

        public CALNENORequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
            this.ServerEndPoint = servEndPoint;
            this.DoInit(sessionInfo);
        }

		private void DoInit(CALNENOSessionInfo sessionInfo)
		{
			this.SystemVersion = SystemVersionDotNet;
			this.SessionInfo = sessionInfo;			
			this.DataIn = new CALNENODataInputStream();
			this.DataOut = new CALNENODataOutputStream();
		}

        /// <summary>
        /// With bUseCurrentConnection true, no connect is attempted and the existing socket is
        /// used. Without session info, the header carries session id 0 and Guid.Empty. A header
        /// failure returns false but leaves the request number updated.
        /// </summary>
        public bool OpenRequest(CALNENORequests requestId, int requestCommand, bool bUseCurrentConnection = false)
		{
            bool bConnect = bUseCurrentConnection || ConnectToServer(); // Verbindung aufnehmen
            if ( bConnect)
			{
				this._requestNr = (byte)requestId;
				try
				{
					if (SessionInfo != null)
						this.WriteHeader(requestCommand, SessionInfo.SessionID, SessionInfo.SessionSignature);
					else
						this.WriteHeader(requestCommand, 0, Guid.Empty);
				}
				catch (Exception)
				{
					bConnect = false;
				}
			}
			return bConnect;
		}

        public bool ConnectToServer()
		{
			try
			{               
				if (this._socket != null)
                    this._socket.Close();

				// Verbindung aufnehmen
				_socket = new CALNENOSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this._socket.Connect(this.ServerEndPoint);
				this._socket.Blocking = true;
				// Fixed 20 s timeout. When it expires, CALNENOSocket.Receive returns 0 and the
				// Read… methods report failure or 0.
				this._socket.ReceiveTimeout = 20000; // 20 Sekunden
				this.DataIn.Reset();
				this.DataOut.Reset();
				return true;
			}
			catch (SocketException e)
			{
				Status = e.Message;
				return false;
			}
		}

		public void Close()
		{
			if (_socket != null)
				_socket.Close();
		}

		/// <summary>
		/// After sending the header, the method waits for the server's answer. It reads single
		/// bytes while they are 0 and stops at the first non-zero byte or when a receive fails,
		/// discarding the byte either way.
		/// </summary>
		public void WriteHeader(int tpCommand, int sessionId, Guid sessionSignature)
		{
			// Command ermitteln
			byte command = (byte)tpCommand;

			// Erstelle und fülle Info
			CALNENORequestHeader data = new CALNENORequestHeader();
			data.Set(this.SystemVersion, VersionHigh, VersionLow, this._requestNr, command, sessionId, sessionSignature);

			// Bytes tauschen
			data.Swap();

			// Header senden
			_socket.Send(data.Buffer, CALNENORequestHeader.HeaderByteLen, SocketFlags.None);

            // Receive answer from server
            byte[] buffer = new byte[1];
            buffer[0] = 0;
            while (_socket.Receive(buffer, 1, SocketFlags.None) != 0 && buffer[0] == 0)
            {
                buffer[0] = 2;
            }
		}

        /// <summary>
        /// Sends only the two-byte request and command pair, without byte swapping and without
        /// waiting for an answer.
        /// </summary>
        public void WriteUpdateHeader(CALNENORequests requestId, int tpCommand)
		{
			// Command ermitteln
			byte command = (byte)tpCommand;

			// Erstelle und fülle Info
			CALNENOUpdateRequestHeader data = new CALNENOUpdateRequestHeader();
			data.Set((byte)requestId, command);

			// Header senden
			_socket.Send(data.Buffer, 2, SocketFlags.None);
		}

        /// <summary>
        /// DataOut.WriteSize puts the size prefix into the buffer before SendSize bytes are sent.
        /// DataOut is cleared only after a send that wrote at least one byte.
        /// </summary>
        public bool WriteData()
		{
			// Datengröße schreiben
			if (DataOut.WriteSize())
			{
				// Daten senden
				if (_socket.Send(DataOut.Buffer, DataOut.SendSize(), SocketFlags.None) > 0)
				{
					DataOut.Reset();
					return true;
				}
			}
			return false;
		}

		public bool WriteShort(short valueToSend)
		{
			byte[] byteArray = new byte[2];
            CALNENODataStream.Swap(ref valueToSend, ref byteArray);
			if (_socket.Send(byteArray) > 0)
				return true;
			return false;
		}

		public bool WriteInt32(int valueToSend)
		{
			byte[] byteArray = new byte[4];
            CALNENODataStream.Swap(ref valueToSend, ref byteArray);
			if (_socket.Send(byteArray) > 0)
				return true;
			return false;
		}

		public bool WriteInt64(Int64 valueToSend)
		{
			byte[] byteArray = BitConverter.GetBytes(valueToSend);
			if (_socket.Send(byteArray) > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Reads a 4-byte size prefix, then reads ReceivedSize payload bytes into DataIn.Buffer
		/// after it, starting at offset 4. Derived classes may override this.
		/// </summary>
		public virtual bool ReadData()
		{
			// Countainer leeren
			DataIn.Reset();

			// BlockGröße lesen
			if (_socket.Receive(DataIn.Buffer, 4, SocketFlags.None) > 0 && DataIn.ReadSize())
			{
				if (_socket.Receive(DataIn.Buffer, 4, DataIn.ReceivedSize, SocketFlags.None) > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns 0 when the four bytes do not all arrive, so a failed read cannot be told apart
		/// from a real 0.
		/// </summary>
		public Int32 ReadInt32()
		{
			Int32 intValue = 0;
			byte[] buffer = new byte[4];
			if (_socket.Receive(buffer, buffer.Length, SocketFlags.None) > 0)
			{
                CALNENODataStream.Swap(ref buffer, 4);
				intValue = BitConverter.ToInt32(buffer, 0);
			}
			return intValue;
		}

		public Int64 ReadInt64()
		{
			Int64 intValue = 0;
			byte[] buffer = new byte[8];
			if (_socket.Receive(buffer, buffer.Length, SocketFlags.None) > 0)
			{
				intValue = BitConverter.ToInt64(buffer, 0);
			}
			return intValue;
		}

		public bool ReadBool()
		{
			bool blValue = false;
			byte[] buffer = new byte[1];
			if (_socket.Receive(buffer, buffer.Length, SocketFlags.None) > 0)
			{
				// Any non-zero byte reads as true.
				blValue = BitConverter.ToBoolean(buffer, 0);
			}
			return blValue;
		}
	}
}
