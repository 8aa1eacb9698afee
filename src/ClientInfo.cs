/*
 * Holds the state of one client connection: a nickname, connection and login flags, and a text
 * buffer that AddToMessage grows and ClearMessage empties. The socket is read through the parent
 * CliData, not stored here.
 */
using System.Net.Sockets;
using Kudzu_Globals;

namespace Server
{
	/// <summary>
	/// Summary description for ClientInfo.
	/// </summary>
	public class ClientInfo
	{
		// properties
		private CliData ParentData;
		public ClientInfo(CliData cd) { ParentData = cd; }
	
		public CliData	Parent { get { return ParentData; } }
		
		private string	ClientNick = null;
		private string	ClientMessage = "";
		
		public bool		Connected = true;
		public bool		LoggedIn = false;
		
		public string AddToMessage(string message) { ClientMessage += message; return ClientMessage;}
		public void ClearMessage() { ClientMessage = ""; }

		public Socket Sock {
			get { return Parent.Sock; } }
		public string Message {
			get { return ClientMessage; } }
		/// <summary>
		/// Until a nickname is assigned, the remote endpoint of the parent's socket, as text,
		/// serves as the name.
		/// </summary>
		public string ClientName {
			get { if (ClientNick == null) return Parent.Sock.RemoteEndPoint.ToString();
					else return ClientNick ;}
			set { ClientNick = value;} }
		
	}
}
