using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Kudzu_Globals
{
	public enum Protocol_Type
	{
		Server
	}

	public delegate void ProtocolNew(ProtocolArgs pa);
	public delegate void ProtocolRecieve(ProtocolArgs pa);
	public delegate void ProtocolDisconnect(ProtocolArgs pa);

	/// <summary>
	/// One connected client: its socket and whatever the protocol keeps with it.
	/// </summary>
	public class CliData
	{
		public Socket Sock;
		public object ExtraInfo;
		public CliData(Socket s) { Sock = s; }
	}

	/// <summary>
	/// Handed to each event; Buffer holds exactly the bytes of one receive.
	/// </summary>
	public class ProtocolArgs
	{
		public CliData Data;
		public Socket Sock;
		public byte[] Buffer;
		public ProtocolArgs(CliData cd, byte[] buffer)
		{
			Data = cd;
			Sock = cd.Sock;
			Buffer = buffer;
		}
	}

	/// <summary>
	/// TCP server that accepts and reads its clients on background threads and raises an event
	/// for each new connection, each receive and each connection lost.
	/// </summary>
	public class Socket_Protocol
	{
		protected int port;
		private TcpListener listener = null;
		private ArrayList clients = ArrayList.Synchronized(new ArrayList());

		public event ProtocolNew OnNew;
		public event ProtocolRecieve OnRecieve;
		public event ProtocolDisconnect OnDisconnect;

		public Socket_Protocol(Protocol_Type type) { }

		/// <summary>
		/// The first IPv4 address of this machine that is not a loopback one, else the loopback.
		/// </summary>
		public string ServerIP
		{
			get
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
						if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address))
							return ua.Address.ToString();
				return IPAddress.Loopback.ToString();
			}
		}

		public void StartServer(int port)
		{
			this.port = port;
			listener = new TcpListener(IPAddress.Any, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Thread t = new Thread(new ParameterizedThreadStart(AcceptThreadStart));
			t.IsBackground = true;
			t.Start(listener);
		}

		public void StopServer()
		{
			listener.Stop();
			foreach (CliData cd in (ArrayList) clients.Clone())
				Drop(cd);
		}

		public void Send(string data, CliData cd)
		{
			cd.Sock.Send(System.Text.Encoding.ASCII.GetBytes(data));
		}

		public void Broadcast(string data)
		{
			foreach (CliData cd in (ArrayList) clients.Clone())
			{
				try { Send(data, cd); }
				catch (Exception) { }
			}
		}

		private void AcceptThreadStart(object l)
		{
			while (true)
			{
				CliData cd;
				try { cd = new CliData(((TcpListener) l).AcceptSocket()); }
				catch (Exception) { return; }
				OnNew(new ProtocolArgs(cd, null));
				clients.Add(cd);
				Thread t = new Thread(new ParameterizedThreadStart(RecieveThreadStart));
				t.IsBackground = true;
				t.Start(cd);
			}
		}

		private void RecieveThreadStart(object o)
		{
			CliData cd = (CliData) o;
			byte[] buffer = new byte[4096];
			try
			{
				int n;
				while ((n = cd.Sock.Receive(buffer)) > 0)
				{
					byte[] data = new byte[n];
					Array.Copy(buffer, data, n);
					OnRecieve(new ProtocolArgs(cd, data));
				}
			}
			catch (Exception) { }
			Drop(cd);
		}

		/// <summary>
		/// Closes a client once: only the call that takes it off the list raises OnDisconnect.
		/// </summary>
		private void Drop(CliData cd)
		{
			lock (clients.SyncRoot)
			{
				if (!clients.Contains(cd))
					return;
				clients.Remove(cd);
			}
			cd.Sock.Close();
			OnDisconnect(new ProtocolArgs(cd, null));
		}
	}
}
