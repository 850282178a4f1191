/*
 * Wraps a Socket so that sends and receives never throw. Failures become a return value of 0, and
 * the bytes actually moved are added to the SentBytes and ReceivedBytes counters. Receive is
 * all-or-nothing: it loops until the requested count has arrived.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GarteTia
{
	internal class CALNENOSocket
	{
		private int _currentReceivedBytes = 0;
		private int _currentSentBytes = 0;
		int _receivedBytes = 0;
		int _sentBytes = 0;

		public int SentBytes 
		{ 
			get 
			{ 
				return _sentBytes; 
			} 
			set 
			{ 
				// Only a value equal to Int32.MaxValue is ignored; any other value, including a
				// negative one, is stored.
				if (value < Int32.MaxValue)
					_sentBytes = value; 
			} 
		}
		public int ReceivedBytes 
		{ 
			get 
			{ 
				return _receivedBytes; 
			} 
			set 
			{ 
				if (value < Int32.MaxValue)
					_receivedBytes = value; 
			} 
		}

		private Socket _socket;
		public Socket Socket 
		{ 
			get 
			{ 
				return _socket; 
			} 
			set 
			{ 
				_socket = value; 
			} 
		}
		public bool Connected { get { return _socket.Connected; } }
		public bool Blocking  { get { return _socket.Blocking ; } set { _socket.Blocking = value ; } }
		public int  ReceiveTimeout { get { return _socket.ReceiveTimeout ; } set { _socket.ReceiveTimeout = value ; } }
		public int  ReceiveBufferSize { get { return _socket.ReceiveBufferSize; } set { _socket.ReceiveBufferSize = value; } }

		public CALNENOSocket(AddressFamily adressFamily, SocketType socketType, ProtocolType protocolType)
		{
			_socket = new Socket(adressFamily, socketType, protocolType);
		}

		public CALNENOSocket(Socket socket)
		{
			_socket = socket;
		}

		public void Close()
		{
			_socket.Close();
		}

		public void Connect(IPEndPoint endPoint)
		{
			_socket.Connect(endPoint);
		}

		public int Send(byte[] buffer, int size, SocketFlags socketFlags)
		{
			try
			{
				_currentSentBytes = _socket.Send(buffer, size, socketFlags);
				SentBytes += _currentSentBytes;
				return _currentSentBytes;
			}
			catch (Exception)
			{				
				return 0;
			}
		}

		public int Send(byte[] buffer, SocketFlags socketFlags)
		{
			try
			{
				_currentSentBytes = _socket.Send(buffer, socketFlags);
				SentBytes += _currentSentBytes;
				return _currentSentBytes;
			}
			catch (Exception)
			{				
				return 0;
			}
		}

		public int Send(byte[] buffer)
		{
			try
			{
				_currentSentBytes = _socket.Send(buffer);
				SentBytes += _currentSentBytes;
				return _currentSentBytes;
			}
			catch (Exception)
			{				
				return 0;
			}
		}

		public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			int totalBytes = 0;
            SocketError sErrCode = SocketError.Success;

			try
			{
				// The loop ends when size bytes have arrived or a receive returns 0. This
				// Socket.Receive overload returns 0 on a closed connection and on socket errors
				// such as a timeout, and reports those errors through sErrCode instead of
				// throwing.
				while(totalBytes < size && (_currentReceivedBytes = _socket.Receive(buffer, offset + totalBytes, size - totalBytes, socketFlags, out sErrCode)) > 0)
                    totalBytes += _currentReceivedBytes;
			}
			catch (Exception)
			{
				return 0;
			}

            // Bytes from a partial read are counted even though the caller then gets 0. For
            // example, asking for 8 bytes and receiving 5 before a timeout adds 5 and returns 0.
            ReceivedBytes += totalBytes;
            if (totalBytes < size)
                return 0;

			return totalBytes;
		}

		/// <summary>
		/// Reads into the buffer starting at offset 0.
		/// </summary>
		public int Receive(byte[] buffer, int size, SocketFlags socketFlags)
		{
            _currentReceivedBytes = Receive(buffer, 0, size, socketFlags);
			return _currentReceivedBytes;
		}
	}
}
