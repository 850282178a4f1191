// Stand-in for the CALNENO feed server: listens on 127.0.0.1, one thread a connection, reads the request
// header, answers it with one non-zero byte and serves the one command of the connection.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FeedServer
{
	public class Server
	{
		// Request ids (CALNENORequests) that the stand-in serves.
		public const byte PushConnect = 0, User = 1, WPSuche = 2, Catalog = 3, WatchListen = 5, Watch = 7, Chart = 9, News = 10;
		public const byte PreLogin = 43, Login = 120, LoadOptionsMatrix = 50;

		private TcpListener _listener;

		public void Start(int port = 5000)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					Socket socket = _listener.AcceptSocket();
					new Thread(() => Serve(socket)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
				// listener stopped
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
				// stopped between two accepts
			}
		}

		private void Serve(Socket socket)
		{
			var c = new Connection(socket);
			try
			{
				byte[] header = c.ReadExactly(24);
				c.RequestId = header[2];
				c.Command = header[3];
				c.SessionId = new BlockReader(header[4..8]).ReadInt32();
				c.Signature = new Guid(header[8..24]);
				lock (Store.Sessions)
					c.Session = Store.Sessions.TryGetValue(c.SessionId, out var s) && s.Signature == c.Signature ? s : null;

				if (c.RequestId == PushConnect)
				{
					c.ReadExactly(1); // the 25th byte of the push header; the client reads no answer
					if (c.Session != null)
						PushCommands.ServeFeed(c);
					return;
				}
				bool open = c.RequestId == User && (c.Command == PreLogin || c.Command == Login);
				if (c.Session == null && !open)
					return; // unknown session: refused
				c.SendRawByte(1);
				Dispatch(c);
			}
			catch (Exception)
			{
				// client went away or sent what the stand-in does not understand
			}
			finally
			{
				socket.Close();
			}
		}

		private static void Dispatch(Connection c)
		{
			switch (c.RequestId)
			{
				case User:
					if (PushCommands.IsSubscription(c.Command))
						PushCommands.ServeSubscription(c);
					else
						UserCommands.Serve(c);
					break;
				case WPSuche:
					if (c.Command == LoadOptionsMatrix)
						OptionsCommands.Serve(c);
					else
						SymbolCommands.Serve(c);
					break;
				case WatchListen:
				case Watch:
					WatchListCommands.Serve(c);
					break;
				case Chart:
					ChartCommands.Serve(c);
					break;
				case Catalog:
					CatalogCommands.Serve(c);
					break;
				case News:
					NewsCommands.Serve(c);
					break;
			}
		}
	}
}
