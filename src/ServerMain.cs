/*
 * Windows Forms window that runs the server. The constructor creates a ServerProtocol, subscribes
 * to its user-add, log and user-delete events, and shows its IP. When the window loads, the user
 * and course XML files are read on the form's thread and passed to the list controls and to the
 * server. The Start/Stop button toggles the server on the port typed in the box and swaps the
 * title suffix between " - Running" and " - Stopped". The three event handlers keep the
 * connected-user list, its count label and the log box in step with the server.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Kudzu_Globals;

namespace Server
{
	public class ServerMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox UserGroup;
		private System.Windows.Forms.ListBox UserBox;
		private System.Windows.Forms.Button Start_Stop_Button;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox SettingsGroup;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox PortBox;
		/// <summary>
		/// Chooses which branch the Start/Stop button takes and is flipped only after that action
		/// succeeds.
		/// </summary>
		private bool Running=false;
		private ServerProtocol server;
		private CourseList courseList;
		private UserList userList;
		/// <summary>
		/// Relative paths, so both files are resolved against the process's current directory.
		/// </summary>
		const string UserDataFile="KudzuUsers.xml";
		const string CourseDataFile="KudzuCourses.xml";
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label IPLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label NumUserLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox MaxUserBox;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage GeneralPage;
		private System.Windows.Forms.TabPage LogPage;
		private System.Windows.Forms.GroupBox LogGroup;
		private System.Windows.Forms.RichTextBox LogBox;
		private System.Windows.Forms.TabPage UserPage;
		private System.Windows.Forms.TabPage CoursePage;
		private CourseListControl courseListControl1;
		private UserListControl userListControl1;

		public ServerMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Handlers are attached before anything else touches the server, so no user or log
			// event is missed.
			server=new ServerProtocol();
			server.OnUserAdd+=new UserAdd(server_OnUserAdd);
			server.OnLogEvent+=new AddLogEvent(server_OnLogEvent);
			server.OnUserDelete+=new UserDelete(server_OnUserDelete);
			IPLabel.Text=server.ServerIP;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.UserGroup = new System.Windows.Forms.GroupBox();
			this.UserBox = new System.Windows.Forms.ListBox();
			this.Start_Stop_Button = new System.Windows.Forms.Button();
			this.PortBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SettingsGroup = new System.Windows.Forms.GroupBox();
			this.MaxUserBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.NumUserLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.IPLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.GeneralPage = new System.Windows.Forms.TabPage();
			this.LogPage = new System.Windows.Forms.TabPage();
			this.LogGroup = new System.Windows.Forms.GroupBox();
			this.LogBox = new System.Windows.Forms.RichTextBox();
			this.UserPage = new System.Windows.Forms.TabPage();
			this.CoursePage = new System.Windows.Forms.TabPage();
			this.courseListControl1 = new Server.CourseListControl();
			this.userListControl1 = new Server.UserListControl();
			this.UserGroup.SuspendLayout();
			this.SettingsGroup.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.GeneralPage.SuspendLayout();
			this.LogPage.SuspendLayout();
			this.LogGroup.SuspendLayout();
			this.UserPage.SuspendLayout();
			this.CoursePage.SuspendLayout();
			this.SuspendLayout();
			// 
			// UserGroup
			// 
			this.UserGroup.Controls.Add(this.UserBox);
			this.UserGroup.Location = new System.Drawing.Point(172, 4);
			this.UserGroup.Name = "UserGroup";
			this.UserGroup.Size = new System.Drawing.Size(152, 216);
			this.UserGroup.TabIndex = 0;
			this.UserGroup.TabStop = false;
			this.UserGroup.Text = "Connected Users";
			// 
			// UserBox
			// 
			this.UserBox.IntegralHeight = false;
			this.UserBox.Location = new System.Drawing.Point(4, 16);
			this.UserBox.Name = "UserBox";
			this.UserBox.Size = new System.Drawing.Size(144, 196);
			this.UserBox.TabIndex = 0;
			// 
			// Start_Stop_Button
			// 
			this.Start_Stop_Button.Location = new System.Drawing.Point(4, 196);
			this.Start_Stop_Button.Name = "Start_Stop_Button";
			this.Start_Stop_Button.TabIndex = 1;
			this.Start_Stop_Button.Text = "Start Server";
			this.Start_Stop_Button.Click += new System.EventHandler(this.Start_Stop_Button_Click);
			// 
			// PortBox
			// 
			this.PortBox.Location = new System.Drawing.Point(80, 16);
			this.PortBox.Name = "PortBox";
			this.PortBox.Size = new System.Drawing.Size(60, 20);
			this.PortBox.TabIndex = 2;
			this.PortBox.Text = "699";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Listening Port:";
			// 
			// SettingsGroup
			// 
			this.SettingsGroup.Controls.Add(this.MaxUserBox);
			this.SettingsGroup.Controls.Add(this.label2);
			this.SettingsGroup.Controls.Add(this.PortBox);
			this.SettingsGroup.Controls.Add(this.label1);
			this.SettingsGroup.Location = new System.Drawing.Point(4, 76);
			this.SettingsGroup.Name = "SettingsGroup";
			this.SettingsGroup.Size = new System.Drawing.Size(164, 116);
			this.SettingsGroup.TabIndex = 4;
			this.SettingsGroup.TabStop = false;
			this.SettingsGroup.Text = "Server Settings";
			// 
			// MaxUserBox
			// 
			this.MaxUserBox.Location = new System.Drawing.Point(80, 40);
			this.MaxUserBox.Name = "MaxUserBox";
			this.MaxUserBox.Size = new System.Drawing.Size(60, 20);
			this.MaxUserBox.TabIndex = 4;
			this.MaxUserBox.Text = "100";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Max Users:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.NumUserLabel);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.IPLabel);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(4, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(164, 72);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Server Info";
			// 
			// NumUserLabel
			// 
			this.NumUserLabel.Location = new System.Drawing.Point(100, 32);
			this.NumUserLabel.Name = "NumUserLabel";
			this.NumUserLabel.Size = new System.Drawing.Size(60, 16);
			this.NumUserLabel.TabIndex = 3;
			this.NumUserLabel.Text = "0";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(4, 32);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Number of Users:";
			// 
			// IPLabel
			// 
			this.IPLabel.Location = new System.Drawing.Point(60, 16);
			this.IPLabel.Name = "IPLabel";
			this.IPLabel.Size = new System.Drawing.Size(100, 16);
			this.IPLabel.TabIndex = 1;
			this.IPLabel.Text = "0.0.0.0";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Server IP:";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.GeneralPage);
			this.tabControl1.Controls.Add(this.LogPage);
			this.tabControl1.Controls.Add(this.CoursePage);
			this.tabControl1.Controls.Add(this.UserPage);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(332, 260);
			this.tabControl1.TabIndex = 9;
			// 
			// GeneralPage
			// 
			this.GeneralPage.Controls.Add(this.groupBox1);
			this.GeneralPage.Controls.Add(this.Start_Stop_Button);
			this.GeneralPage.Controls.Add(this.UserGroup);
			this.GeneralPage.Controls.Add(this.SettingsGroup);
			this.GeneralPage.Location = new System.Drawing.Point(4, 22);
			this.GeneralPage.Name = "GeneralPage";
			this.GeneralPage.Size = new System.Drawing.Size(324, 234);
			this.GeneralPage.TabIndex = 0;
			this.GeneralPage.Text = "General";
			// 
			// LogPage
			// 
			this.LogPage.Controls.Add(this.LogGroup);
			this.LogPage.Location = new System.Drawing.Point(4, 22);
			this.LogPage.Name = "LogPage";
			this.LogPage.Size = new System.Drawing.Size(324, 234);
			this.LogPage.TabIndex = 1;
			this.LogPage.Text = "Logs";
			// 
			// LogGroup
			// 
			this.LogGroup.Controls.Add(this.LogBox);
			this.LogGroup.Location = new System.Drawing.Point(4, 4);
			this.LogGroup.Name = "LogGroup";
			this.LogGroup.Size = new System.Drawing.Size(320, 220);
			this.LogGroup.TabIndex = 8;
			this.LogGroup.TabStop = false;
			this.LogGroup.Text = "Event Logs";
			// 
			// LogBox
			// 
			this.LogBox.Location = new System.Drawing.Point(4, 16);
			this.LogBox.Name = "LogBox";
			this.LogBox.Size = new System.Drawing.Size(312, 200);
			this.LogBox.TabIndex = 0;
			this.LogBox.Text = "";
			// 
			// UserPage
			// 
			this.UserPage.Controls.Add(this.userListControl1);
			this.UserPage.Location = new System.Drawing.Point(4, 22);
			this.UserPage.Name = "UserPage";
			this.UserPage.Size = new System.Drawing.Size(324, 234);
			this.UserPage.TabIndex = 2;
			this.UserPage.Text = "Users";
			// 
			// CoursePage
			// 
			this.CoursePage.Controls.Add(this.courseListControl1);
			this.CoursePage.Location = new System.Drawing.Point(4, 22);
			this.CoursePage.Name = "CoursePage";
			this.CoursePage.Size = new System.Drawing.Size(324, 234);
			this.CoursePage.TabIndex = 3;
			this.CoursePage.Text = "Courses";
			// 
			// courseListControl1
			// 
			this.courseListControl1.Location = new System.Drawing.Point(0, 4);
			this.courseListControl1.Name = "courseListControl1";
			this.courseListControl1.Size = new System.Drawing.Size(320, 232);
			this.courseListControl1.TabIndex = 0;
			// 
			// userListControl1
			// 
			this.userListControl1.Location = new System.Drawing.Point(0, 4);
			this.userListControl1.Name = "userListControl1";
			this.userListControl1.Size = new System.Drawing.Size(320, 232);
			this.userListControl1.TabIndex = 0;
			// 
			// ServerMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(330, 259);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ServerMain";
			this.Text = "Kudzu Server v0.1 Alpha";
			this.Load += new System.EventHandler(this.ServerMain_Load);
			this.UserGroup.ResumeLayout(false);
			this.SettingsGroup.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.GeneralPage.ResumeLayout(false);
			this.LogPage.ResumeLayout(false);
			this.LogGroup.ResumeLayout(false);
			this.UserPage.ResumeLayout(false);
			this.CoursePage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new ServerMain());
		}

		/// <summary>
		/// Start parses PortBox on every click, so a port edited while the server is stopped takes
		/// effect on the next start.
		/// </summary>
		private void Start_Stop_Button_Click(object sender, System.EventArgs e)
		{
			if(!Running)
			{
				server.StartServer(int.Parse(this.PortBox.Text));
				Start_Stop_Button.Text="Stop Server";
				Running=true;
				// Only a suffix after the start of the title is cut, e.g. "Kudzu Server v0.1 Alpha
				// - Stopped" becomes "Kudzu Server v0.1 Alpha" before " - Running" is added.
				if(this.Text.IndexOf(" - Stopped")>0)
					this.Text=this.Text.Substring(0,this.Text.IndexOf(" - Stopped"));
				this.Text+=" - Running";
			}
			else
			{
				// If StopServer throws, the message is shown and the button text, Running and
				// title keep their running state.
				try
				{
					server.StopServer();
					Start_Stop_Button.Text="Start Server";
					Running=false;
					this.Text=this.Text.Substring(0,this.Text.IndexOf(" - Running"))+" - Stopped";
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}

		private void ServerMain_Load(object sender, System.EventArgs e)
		{
			//Start a load thread
			Thread t=new Thread(new ThreadStart(LoadThreadStart));
			t.Name="Load Thread";
			// The thread's only work is to call LoadThreadStart, which then marshals itself back
			// onto the form's thread.
			t.Start();
		}
		private void LoadThreadStart()
		{
			//Controls are only changed on the thread that made them; while the form loads, Mono's
			//form still says no Invoke is required, so its tab control is asked
			if(tabControl1.InvokeRequired)
			{
				tabControl1.Invoke(new ThreadStart(LoadThreadStart));
				return;
			}
			this.Text=this.Text+" *** Loading ***";
			this.Cursor=Cursors.AppStarting;
			//Load in Lists
			try
			{
				userList=UserList.GetList(UserDataFile);
				courseList=CourseList.GetList(CourseDataFile);
			}
			catch(Exception ex)
			{
				//A file that can't be read is kept as it is, and nothing starts
				MessageBox.Show(ex.Message);
				Close();
				return;
			}
			// Each control is given its list and its file name, and the server gets the same list
			// objects, so all of them share one list instance.
			userListControl1.LoadList(userList,UserDataFile);
			courseListControl1.LoadList(courseList,CourseDataFile);
			server.courseList=this.courseList;
			server.userList=this.userList;
			// The title is cut where the marker starts, so the space added before "*** Loading
			// ***" stays at the end.
			this.Text=this.Text.Substring(0,this.Text.IndexOf("*** Loading ***"));
			this.Cursor=Cursors.Default;

		}
		private void server_OnUserAdd(string name)
		{
			// Called from another thread, the handler re-invokes itself on the form's thread with
			// the same name and returns, so the list is changed only once.
			if(InvokeRequired)
			{
				Invoke(new UserAdd(server_OnUserAdd),new object[]{name});
				return;
			}
			UserBox.Items.Add(name);
			// The count shown is the number of list box entries, which includes repeated names.
			NumUserLabel.Text=UserBox.Items.Count.ToString();
		}

		private void server_OnLogEvent(string entry)
		{
			if(InvokeRequired)
			{
				Invoke(new AddLogEvent(server_OnLogEvent),new object[]{entry});
				return;
			}
			//The log box ends its text at a '\0', as that of a chat message, so it shows a space
			if(entry!=null)
				LogBox.Text=entry.Replace('\0',' ')+"\n"+LogBox.Text;
		}

		private void server_OnUserDelete(string name)
		{
			if(InvokeRequired)
			{
				Invoke(new UserDelete(server_OnUserDelete),new object[]{name});
				return;
			}
			// Removes one matching entry, so with a repeated name one copy stays listed.
			UserBox.Items.Remove(name);
			NumUserLabel.Text=UserBox.Items.Count.ToString();
		}

	}
}
