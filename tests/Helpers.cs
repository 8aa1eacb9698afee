using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Server.Tests
{
	/// <summary>
	/// Sample data, a look into the forms' private controls, and a lecture client made of a socket.
	/// </summary>
	static class Helpers
	{
		public static UserList Users()
		{
			UserList ul = new UserList();
			User ann = new User("Ann Smith", "ann", "123-45-6789", "secret");
			ann.AddCourse("CS 101");
			ul.Add(ann);
			ul.Add(new User("Bob Jones", "bob", "987-65-4321", "hunter2"));
			return ul;
		}

		public static CourseList Courses()
		{
			CourseList cl = new CourseList();
			Course c = new Course("CS 101", "Intro", "prof");
			c.AddUser("ann");
			cl.Add(c);
			cl.Add(new Course("CS 202", "Networks", "prof"));
			return cl;
		}

		public static T Field<T>(object o, string name)
		{
			return (T) o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Pumps the window's messages until the condition holds, for at most five seconds.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(5);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Assert.True(condition());
		}

		public static Form Host(Control c)
		{
			Form f = new Form();
			f.Controls.Add(c);
			f.Show();
			return f;
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint) l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Connects and waits for the answer to a course listing, which shows that the server
		/// has taken the client in.
		/// </summary>
		public static TcpClient Connect(int port)
		{
			TcpClient c = new TcpClient("127.0.0.1", port);
			c.ReceiveTimeout = 5000;
			Say(c, "\x14");
			Expect(c, "dCS 101\0CS 202\0");
			return c;
		}

		public static void Say(TcpClient c, string message)
		{
			byte[] b = Encoding.ASCII.GetBytes(message);
			c.GetStream().Write(b, 0, b.Length);
		}

		/// <summary>
		/// Reads until as many characters as expected have come, since TCP may join or split
		/// the server's messages; the window's messages are pumped meanwhile.
		/// </summary>
		public static void Expect(TcpClient c, string expected)
		{
			string got = "";
			byte[] b = new byte[4096];
			while (got.Length < expected.Length)
			{
				WaitFor(() => c.Available > 0);
				int n = c.GetStream().Read(b, 0, b.Length);
				got += Encoding.ASCII.GetString(b, 0, n);
			}
			Assert.Equal(expected, got);
		}
	}
}
