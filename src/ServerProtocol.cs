using System;
using System.Collections;
using Kudzu_Globals;

namespace Server
{
	/// <summary>
	/// Summary description for ServerProtocol.
	/// </summary>
	public class ServerProtocol:Socket_Protocol
	{
		ArrayList Errors=new ArrayList();
		public CourseList courseList;
		public UserList userList;
		public event UserAdd OnUserAdd;
		public event UserDelete OnUserDelete;
		string WelMsg="Welcome";
		public event AddLogEvent OnLogEvent;

		public ServerProtocol():base(Protocol_Type.Server)
		{
			this.OnNew+=new ProtocolNew(ServiceNewConnection);
			this.OnRecieve+=new ProtocolRecieve(ServiceRecieveData);
			this.OnDisconnect+=new ProtocolDisconnect(ServiceDisconnect);
		}

		/// <summary>
		/// This wires the same three handlers as the default constructor and also sets the port.
		/// </summary>
		public ServerProtocol(int port):base(Protocol_Type.Server)
		{
			this.port=port;
			this.OnNew+=new ProtocolNew(ServiceNewConnection);
			this.OnRecieve+=new ProtocolRecieve(ServiceRecieveData);
			this.OnDisconnect+=new ProtocolDisconnect(ServiceDisconnect);
		}

		private void ServiceNewConnection(ProtocolArgs pa)
		{
			// Every later receive and disconnect casts ExtraInfo back to this ClientInfo. The name
			// starts as the remote endpoint text.
			ClientInfo info=new ClientInfo(pa.Data);
			info.ClientName=pa.Sock.RemoteEndPoint.ToString();
			OnUserAdd(info.ClientName);
			pa.Data.ExtraInfo=info;
		}
		
		/// <summary>
		/// Looks at data recieved from a client, takes the neccesary actions
		/// </summary>
		public void ServiceRecieveData(ProtocolArgs pa)
		{
			OnLogEvent("Recieve Event");
			ClientInfo info=(ClientInfo)pa.Data.ExtraInfo;
			// The whole buffer is read as ASCII. Its first character picks the command and the
			// rest is the argument, so an empty buffer throws at data[0].
			string data=System.Text.ASCIIEncoding.ASCII.GetString(pa.Buffer);
			string oldname=info.ClientName;
			OnLogEvent(data);
			const char PREFIX_CHAT='\0';
			const char PREFIX_NICK='\x05';
			const char PREFIX_PASSWORD='\x06';
			const char PREFIX_COURSELIST='\x14';
			const char PREFIX_STUDENTLIST='\x15';
			const char PREFIX_LECTUREJOIN='\r';
			char command=data[0];
			string arg=data.Substring(1);
			switch(command)
			{
				case PREFIX_CHAT:
					this.Broadcast("F"+"[ "+oldname+" ] "+arg);
					break;

				case PREFIX_NICK://Nickname change
					// A nick change clears LoggedIn. CheckPassword looks up the current
					// ClientName, so the password has to follow the nick.
					this.Send("L"+arg,pa.Data);
					OnUserDelete(info.ClientName);
					info.ClientName=arg;
					info.LoggedIn=false;
					OnUserAdd(info.ClientName);
					break;

				case PREFIX_PASSWORD://Password check
					//check to make sure user is in database
					if(userList.CheckPassword(info.ClientName,arg))
					{
						info.LoggedIn=true;
						this.Send("M"+oldname,pa.Data);
					}
					else
						this.Send("N"+oldname,pa.Data);
					break;

				case PREFIX_COURSELIST://Course Listing
					this.Send('d'+courseList.Listing,pa.Data);
					break;

				case PREFIX_STUDENTLIST://A Student joins the room
					if(SendNickList(info,arg))
						this.Broadcast('_'+arg+'\0'+oldname);
					break;

				case PREFIX_LECTUREJOIN://A lecture joins the room
					SendNickList(info,arg);
					break;

				default:
					OnLogEvent("Unknown Message Type: "+command+"-"+(int)command);
					break;
			}
		}

		private void ServiceDisconnect(ProtocolArgs pa)
		{
			ClientInfo info=(ClientInfo)pa.Data.ExtraInfo;
			// Connected makes this run once, so the user is removed and announced only on the
			// first disconnect.
			if(info.Connected)
			{
				info.Connected=false;
				OnUserDelete(info.ClientName);
				this.Broadcast('`'+info.ClientName);
			}
		}

		/// <summary>
		/// Sends the nicklist for a lecture, if successful
		/// </summary>
		private bool SendNickList(ClientInfo client,string lecture)
		{
			//check to see if user has logged in, lecture exists and user is part of
			if(!client.LoggedIn||!courseList.LectureLogin(client.ClientName,lecture))
			{
				// A ']' reply tells the client it was refused, either because it is not logged in
				// or the lecture login failed.
				this.Send(']'+lecture,client.Parent);
				return false;
			}
			// The lecture and each member end with '\x01', e.g. lecture "L1" with users a and b
			// gives "^L1\x01a\x01b\x01".
			string data="^"+lecture+'\x01';
			Course_EnrolledUsers list;
			list=courseList.GetLectureUserList(lecture);//Get Members
			for(int i=0;i<list.Count;i++)//Append to Nickname List
				data+=list[i]+'\x01';
			
			Send(data,client.Parent);//Send data to Client
			return true;
		}

		public string WelcomeMessage
		{
			get{return WelMsg;}
			set{WelMsg=value;}
		}
		
	}
}
