/*
 * Runs ServerMain in a fresh temporary working folder that holds the sample lists under the file
 * names it loads, waits for its loading to finish, and drives it through its private controls and
 * real loopback clients. Dispose stops the server if the button shows it running, then restores
 * the old working folder and deletes the temporary one.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using static Server.Tests.Helpers;

namespace Server.Tests
{
	/// <summary>
	/// The main window as the program starts it, in a working folder of its own.
	/// </summary>
	public class ServerMainTests : IDisposable
	{
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string oldFolder = Environment.CurrentDirectory;
		ServerMain main;

		public ServerMainTests()
		{
			Directory.CreateDirectory(folder);
			// The lists are saved by relative name, so the working folder must be switched before
			// saving them and before ServerMain is built.
			Environment.CurrentDirectory = folder;
			Users().SaveList("KudzuUsers.xml");
			Courses().SaveList("KudzuCourses.xml");
			// As under a debugger: a control touched from another thread than its own throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			main = new ServerMain();
			main.Show();
			// Loading is expected to finish on its own after Show: the protocol gets its user list
			// and the title drops Loading.
			WaitFor(() => Field<ServerProtocol>(main, "server").userList != null && !main.Text.Contains("Loading"));
		}

		public void Dispose()
		{
			if (Field<Button>(main, "Start_Stop_Button").Text == "Stop Server")
				Field<Button>(main, "Start_Stop_Button").PerformClick();
			main.Dispose();
			Environment.CurrentDirectory = oldFolder;
			Directory.Delete(folder, true);
		}

		int Start()
		{
			int port = FreePort();
			// A free port goes into PortBox before the click, so each test listens on a port of
			// its own.
			Field<TextBox>(main, "PortBox").Text = port.ToString();
			Field<Button>(main, "Start_Stop_Button").PerformClick();
			return port;
		}

		[Fact]
		public void StartLoadsBothFilesIntoTheTabsAndTheProtocol()
		{
			TabControl tabs = Field<TabControl>(main, "tabControl1");
			Assert.Equal(new[] { "General", "Logs", "Courses", "Users" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text, tabs.TabPages[3].Text });
			ServerProtocol server = Field<ServerProtocol>(main, "server");
			Assert.Equal("bob", server.userList[1].Login);
			Assert.Equal("CS 202", server.courseList[1].ID);
			Assert.Equal(2, Field<ListBox>(Field<UserListControl>(main, "userListControl1"), "UserListBox").Items.Count);
			Assert.Equal(2, Field<ListBox>(Field<CourseListControl>(main, "courseListControl1"), "CourseListBox").Items.Count);
			Assert.Equal(server.ServerIP, Field<Label>(main, "IPLabel").Text);
			Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, IPAddress.Parse(server.ServerIP).AddressFamily);
		}

		[Fact]
		public void StartStopButtonListensThenDropsEveryClient()
		{
			int port = Start();
			Assert.EndsWith(" - Running", main.Text);
			TcpClient c = Connect(port);
			Field<Button>(main, "Start_Stop_Button").PerformClick();
			Assert.EndsWith(" - Stopped", main.Text);
			// A read of 0 bytes shows the server closed this connection when stopped, and the next
			// connect must then be refused.
			Assert.Equal(0, c.GetStream().Read(new byte[16], 0, 16));
			Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
			Start();
			Assert.EndsWith(" - Running", main.Text);
		}

		[Fact]
		public void ConnectedUsersFollowConnectsNicksAndLeaves()
		{
			int port = Start();
			ListBox users = Field<ListBox>(main, "UserBox");
			TcpClient a = Connect(port);
			TcpClient b = Connect(port);
			// Before any nick, a client is expected to be listed by its endpoint.
			WaitFor(() => users.Items.Contains(a.Client.LocalEndPoint.ToString()) && Field<Label>(main, "NumUserLabel").Text == "2");
			Say(a, "\x05" + "ann");
			Expect(a, "Lann");
			WaitFor(() => users.Items.Contains("ann") && !users.Items.Contains(a.Client.LocalEndPoint.ToString()));
			a.Close();
			Expect(b, "`ann");
			WaitFor(() => !users.Items.Contains("ann") && Field<Label>(main, "NumUserLabel").Text == "1");
		}

		[Fact]
		public void LogShowsEachMessageOnTopAndUnknownTypes()
		{
			TcpClient a = Connect(Start());
			RichTextBox log = Field<RichTextBox>(main, "LogBox");
			Say(a, "\x05" + "ann");
			Expect(a, "Lann");
			// New log entries are expected at the top, so each wait checks the start of the text,
			// and the last assert reads the entries newest first.
			WaitFor(() => log.Text.StartsWith("\x05" + "ann\n"));
			Say(a, "\0hi");
			Expect(a, "F[ ann ] hi");
			Say(a, "Zzz");
			WaitFor(() => log.Text.StartsWith("Unknown Message Type: Z"));
			Assert.StartsWith("Unknown Message Type: Z-90\nZzz\nRecieve Event\n hi\nRecieve Event\n\x05" + "ann\n", log.Text);
		}
	}
}
