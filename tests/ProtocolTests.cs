/*
 * Starts a ServerProtocol on a free loopback port with the sample user and course lists, connects
 * two clients through Helpers.Connect, and checks the bytes each client gets back for what it
 * sends. names tracks what OnUserAdd and OnUserDelete report, and Dispose stops the server.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using Xunit;
using static Server.Tests.Helpers;

namespace Server.Tests
{
	/// <summary>
	/// A ServerProtocol with its two lists, as ServerMain joins it, on a loopback port.
	/// </summary>
	public class ProtocolTests : IDisposable
	{
		ServerProtocol server = new ServerProtocol();
		/// <summary>
		/// The list is synchronized because the handlers that fill it may run off the test thread
		/// while WaitFor reads it.
		/// </summary>
		ArrayList names = ArrayList.Synchronized(new ArrayList());
		TcpClient a, b;

		public ProtocolTests()
		{
			server.userList = Users();
			server.courseList = Courses();
			server.OnUserAdd += new UserAdd(name => names.Add(name));
			server.OnUserDelete += new UserDelete(name => names.Remove(name));
			server.OnLogEvent += new AddLogEvent(entry => { });
			int port = FreePort();
			server.StartServer(port);
			a = Connect(port);
			b = Connect(port);
		}

		public void Dispose()
		{
			server.StopServer();
		}

		void Nick(TcpClient c, string nick)
		{
			Say(c, "\x05" + nick);
			Expect(c, "L" + nick);
		}

		void Login(TcpClient c, string nick, string password)
		{
			Nick(c, nick);
			Say(c, "\x06" + password);
			Expect(c, "M" + nick);
		}

		[Fact]
		public void ChatGoesToEveryClient()
		{
			// Before any nick, the sender is expected to be named by its endpoint, which the
			// server sees as this client's local endpoint.
			string name = a.Client.LocalEndPoint.ToString();
			Say(a, "\0hello");
			Expect(a, "F[ " + name + " ] hello");
			Expect(b, "F[ " + name + " ] hello");
		}

		[Fact]
		public void NicknameRenamesTheClient()
		{
			string old = a.Client.LocalEndPoint.ToString();
			Nick(a, "ann");
			// The rename is expected to reach the events as an add of the new name and a delete of
			// the old one.
			WaitFor(() => names.Contains("ann") && !names.Contains(old));
			Say(a, "\0hi");
			Expect(a, "F[ ann ] hi");
		}

		[Fact]
		public void PasswordOfTheLoginIsAccepted()
		{
			Login(a, "ann", "secret");
		}

		[Fact]
		public void WrongPasswordOrUnknownLoginIsRefused()
		{
			Nick(a, "ann");
			Say(a, "\x06hunter2");
			Expect(a, "Nann");
			Nick(b, "nobody");
			Say(b, "\x06secret");
			Expect(b, "Nnobody");
		}

		[Fact]
		public void CourseListingNamesEveryCourse()
		{
			Say(a, "\x14");
			Expect(a, "dCS 101\0CS 202\0");
		}

		[Fact]
		public void StudentJoinsOnlyAnExistingCourseHeIsEnrolledIn()
		{
			Login(a, "ann", "secret");
			Say(a, "\x15" + "CS 101");
			// Expect checks by total length, so the reply to the join and the announcement also
			// sent to b may arrive split or joined.
			Expect(a, "^CS 101\x01" + "ann\x01" + "_CS 101\0ann");
			Expect(b, "_CS 101\0ann");
			Login(b, "bob", "hunter2");
			Say(b, "\x15" + "CS 101");
			Expect(b, "]CS 101");
			Say(b, "\x15" + "NOPE");
			Expect(b, "]NOPE");
			// A new nick is not logged in, even as an enrolled student.
			Nick(b, "ann");
			Say(b, "\x15" + "CS 101");
			Expect(b, "]CS 101");
			Say(b, "\0still here");
			Expect(b, "F[ ann ] still here");
			Expect(a, "F[ ann ] still here");
		}

		[Fact]
		public void LecturerJoinGetsTheMembersWithNoBroadcast()
		{
			Login(a, "ann", "secret");
			Say(a, "\r" + "CS 101");
			Expect(a, "^CS 101\x01" + "ann\x01");
			Say(b, "\0next");
			// b's next read being its own chat echo shows that a's join announced nothing to b.
			Expect(b, "F[ " + b.Client.LocalEndPoint + " ] next");
		}

		[Fact]
		public void ClientThatLeavesIsAnnouncedAndOthersStay()
		{
			Nick(a, "ann");
			a.Close();
			Expect(b, "`ann");
			WaitFor(() => !names.Contains("ann") && names.Count == 1);
			Say(b, "\0alone");
			Expect(b, "F[ " + b.Client.LocalEndPoint + " ] alone");
		}
	}
}
