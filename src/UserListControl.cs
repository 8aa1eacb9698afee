/*
 * A Windows Forms control that shows a UserList in a list box beside boxes for the selected user's
 * name, SID, login and courses, and writes the list to UserDataFile through SaveList after edits.
 * LoadList must run before any handler, since the handlers use list. When the user selection
 * changes, edits typed into the boxes are first copied into curUser and saved, then the newly
 * selected user is loaded. Adding or deleting users or courses rebuilds the affected list box
 * through RefreshUserList or RefreshCourseList.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Server
{
	public delegate void AddLogEvent(string entry);

	public class UserListControl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ContextMenu UserListMenu;
		private System.Windows.Forms.MenuItem AddUserItem;
		private System.Windows.Forms.MenuItem DeleteUserItem;
		private System.Windows.Forms.GroupBox UserInfoGroup;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ListBox UserCourseBox;
		private System.Windows.Forms.TextBox UserLoginBox;
		private System.Windows.Forms.TextBox UserSIDBox;
		private System.Windows.Forms.Button ResetPasswordButton;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox UserNameBox;
		private System.Windows.Forms.Label NameLabel;
		private System.Windows.Forms.ListBox UserListBox;
		/// <summary>
		/// Null until LoadList runs; every handler except the SID box ones uses it.
		/// </summary>
		private UserList list=null;
		/// <summary>
		/// The user shown in the boxes, or null when none is selected; box edits reach it only when
		/// the list selection changes.
		/// </summary>
		private User curUser=null;
		private System.Windows.Forms.Button AddCourseButton;
		private System.Windows.Forms.TextBox NewCourseBox;
		private System.Windows.Forms.Button DeleteCourseButton;
		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Passed to every SaveList call; it stays empty unless LoadList is given a file name or
		/// the field is set directly.
		/// </summary>
		public string UserDataFile="";	// location of file

		public UserListControl()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.UserListMenu = new System.Windows.Forms.ContextMenu();
			this.AddUserItem = new System.Windows.Forms.MenuItem();
			this.DeleteUserItem = new System.Windows.Forms.MenuItem();
			this.UserInfoGroup = new System.Windows.Forms.GroupBox();
			this.AddCourseButton = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.UserCourseBox = new System.Windows.Forms.ListBox();
			this.UserLoginBox = new System.Windows.Forms.TextBox();
			this.UserSIDBox = new System.Windows.Forms.TextBox();
			this.ResetPasswordButton = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.UserNameBox = new System.Windows.Forms.TextBox();
			this.NameLabel = new System.Windows.Forms.Label();
			this.UserListBox = new System.Windows.Forms.ListBox();
			this.NewCourseBox = new System.Windows.Forms.TextBox();
			this.DeleteCourseButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.UserInfoGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// UserListMenu
			// 
			this.UserListMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.AddUserItem,
																						 this.DeleteUserItem});
			// 
			// AddUserItem
			// 
			this.AddUserItem.Index = 0;
			this.AddUserItem.Text = "Add User";
			this.AddUserItem.Click += new System.EventHandler(this.AddUserItem_Click);
			// 
			// DeleteUserItem
			// 
			this.DeleteUserItem.Index = 1;
			this.DeleteUserItem.Text = "Delete User";
			this.DeleteUserItem.Click += new System.EventHandler(this.DeleteUserItem_Click);
			// 
			// UserInfoGroup
			// 
			this.UserInfoGroup.Controls.Add(this.DeleteCourseButton);
			this.UserInfoGroup.Controls.Add(this.NewCourseBox);
			this.UserInfoGroup.Controls.Add(this.AddCourseButton);
			this.UserInfoGroup.Controls.Add(this.label7);
			this.UserInfoGroup.Controls.Add(this.UserCourseBox);
			this.UserInfoGroup.Controls.Add(this.UserLoginBox);
			this.UserInfoGroup.Controls.Add(this.UserSIDBox);
			this.UserInfoGroup.Controls.Add(this.ResetPasswordButton);
			this.UserInfoGroup.Controls.Add(this.label6);
			this.UserInfoGroup.Controls.Add(this.label5);
			this.UserInfoGroup.Controls.Add(this.UserNameBox);
			this.UserInfoGroup.Controls.Add(this.NameLabel);
			this.UserInfoGroup.Location = new System.Drawing.Point(144, 4);
			this.UserInfoGroup.Name = "UserInfoGroup";
			this.UserInfoGroup.Size = new System.Drawing.Size(172, 212);
			this.UserInfoGroup.TabIndex = 6;
			this.UserInfoGroup.TabStop = false;
			this.UserInfoGroup.Text = "User Info";
			// 
			// AddCourseButton
			// 
			this.AddCourseButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.AddCourseButton.Location = new System.Drawing.Point(126, 190);
			this.AddCourseButton.Name = "AddCourseButton";
			this.AddCourseButton.Size = new System.Drawing.Size(20, 19);
			this.AddCourseButton.TabIndex = 9;
			this.AddCourseButton.Text = "+";
			this.toolTip.SetToolTip(this.AddCourseButton, "Add Course to User");
			this.AddCourseButton.Click += new System.EventHandler(this.AddCourseButton_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(4, 100);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 16);
			this.label7.TabIndex = 8;
			this.label7.Text = "Courses:";
			// 
			// UserCourseBox
			// 
			this.UserCourseBox.IntegralHeight = false;
			this.UserCourseBox.Location = new System.Drawing.Point(4, 116);
			this.UserCourseBox.Name = "UserCourseBox";
			this.UserCourseBox.Size = new System.Drawing.Size(164, 72);
			this.UserCourseBox.TabIndex = 7;
			this.UserCourseBox.SelectedIndexChanged += new System.EventHandler(this.UserCourseBox_SelectedIndexChanged);
			// 
			// UserLoginBox
			// 
			this.UserLoginBox.Location = new System.Drawing.Point(44, 56);
			this.UserLoginBox.Name = "UserLoginBox";
			this.UserLoginBox.Size = new System.Drawing.Size(124, 20);
			this.UserLoginBox.TabIndex = 6;
			this.UserLoginBox.Text = "Doe_J";
			this.toolTip.SetToolTip(this.UserLoginBox, "User Login Name");
			// 
			// UserSIDBox
			// 
			this.UserSIDBox.Location = new System.Drawing.Point(44, 36);
			this.UserSIDBox.Name = "UserSIDBox";
			this.UserSIDBox.Size = new System.Drawing.Size(124, 20);
			this.UserSIDBox.TabIndex = 5;
			this.UserSIDBox.Text = "111-12-1234";
			this.toolTip.SetToolTip(this.UserSIDBox, "Student ID");
			this.UserSIDBox.TextChanged += new System.EventHandler(this.UserSIDBox_TextChanged);
			this.UserSIDBox.Leave += new System.EventHandler(this.UserSIDBox_Leave);
			this.UserSIDBox.Enter += new System.EventHandler(this.UserSIDBox_Enter);
			// 
			// ResetPasswordButton
			// 
			this.ResetPasswordButton.Location = new System.Drawing.Point(32, 80);
			this.ResetPasswordButton.Name = "ResetPasswordButton";
			this.ResetPasswordButton.Size = new System.Drawing.Size(96, 20);
			this.ResetPasswordButton.TabIndex = 4;
			this.ResetPasswordButton.Text = "Reset Password";
			this.toolTip.SetToolTip(this.ResetPasswordButton, "Reset User Password");
			this.ResetPasswordButton.Click += new System.EventHandler(this.ResetPasswordButton_Click);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(4, 60);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(40, 16);
			this.label6.TabIndex = 3;
			this.label6.Text = "Login:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(4, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 16);
			this.label5.TabIndex = 2;
			this.label5.Text = "SID:";
			// 
			// UserNameBox
			// 
			this.UserNameBox.Location = new System.Drawing.Point(44, 16);
			this.UserNameBox.Name = "UserNameBox";
			this.UserNameBox.Size = new System.Drawing.Size(124, 20);
			this.UserNameBox.TabIndex = 1;
			this.UserNameBox.Text = "John Doe";
			this.toolTip.SetToolTip(this.UserNameBox, "User Name");
			// 
			// NameLabel
			// 
			this.NameLabel.Location = new System.Drawing.Point(4, 20);
			this.NameLabel.Name = "NameLabel";
			this.NameLabel.Size = new System.Drawing.Size(40, 16);
			this.NameLabel.TabIndex = 0;
			this.NameLabel.Text = "Name:";
			// 
			// UserListBox
			// 
			this.UserListBox.ContextMenu = this.UserListMenu;
			this.UserListBox.Location = new System.Drawing.Point(4, 4);
			this.UserListBox.Name = "UserListBox";
			this.UserListBox.Size = new System.Drawing.Size(132, 212);
			this.UserListBox.TabIndex = 5;
			this.UserListBox.SelectedIndexChanged += new System.EventHandler(this.UserListBox_SelectedIndexChanged);
			// 
			// NewCourseBox
			// 
			this.NewCourseBox.Location = new System.Drawing.Point(4, 188);
			this.NewCourseBox.Name = "NewCourseBox";
			this.NewCourseBox.Size = new System.Drawing.Size(120, 20);
			this.NewCourseBox.TabIndex = 11;
			this.NewCourseBox.Text = "";
			this.toolTip.SetToolTip(this.NewCourseBox, "Course to Add or Delete");
			// 
			// DeleteCourseButton
			// 
			this.DeleteCourseButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.DeleteCourseButton.Location = new System.Drawing.Point(148, 190);
			this.DeleteCourseButton.Name = "DeleteCourseButton";
			this.DeleteCourseButton.Size = new System.Drawing.Size(20, 19);
			this.DeleteCourseButton.TabIndex = 12;
			this.DeleteCourseButton.Text = "-";
			this.toolTip.SetToolTip(this.DeleteCourseButton, "Delete Course - Not Implemented Yet");
			this.DeleteCourseButton.Click += new System.EventHandler(this.DeleteCourseButton_Click);
			// 
			// UserListControl
			// 
			this.Controls.Add(this.UserInfoGroup);
			this.Controls.Add(this.UserListBox);
			this.Name = "UserListControl";
			this.Size = new System.Drawing.Size(320, 220);
			this.UserInfoGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void LoadList(UserList ul,string fileName)
		{
			UserDataFile=fileName;
			LoadList(ul);
		}
		
		public void LoadList(UserList ul)
		{ 
			list=ul;
			UserListBox.DataSource=ul;
		}

		private void UserListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// This runs before curUser is reassigned, so the box contents are still credited to
			// the previously shown user.
			if (curUser!=null) // be sure to save changes
			{
				bool changed=false;
				if (curUser.Name != UserNameBox.Text)
				{
					changed=true;
					curUser.Name=UserNameBox.Text;
				}
				if (curUser.SID != UserSIDBox.Text)
				{
					changed=true;
					curUser.SID=UserSIDBox.Text;
				}
				if (curUser.Login != UserLoginBox.Text)
				{
					changed=true;
					// The list is rebound only when Login changes; hold keeps the selected index,
					// which unbinding clears.
					int hold=UserListBox.SelectedIndex;
					curUser.Login=UserLoginBox.Text;
					UserListBox.DataSource=null;
					UserListBox.DataSource = list;
					UserListBox.SelectedIndex=hold;
				}
				if (changed)
					list.SaveList(UserDataFile);
			}
			// The user is found by the indexer using the selected item's text; a null result
			// blanks every box.
			curUser = list[UserListBox.Text];
			if (curUser== null)
			{
				UserNameBox.Text="";
				UserSIDBox.Text="";
				UserLoginBox.Text="";
				UserCourseBox.DataSource=null;
			}
			else
			{
				UserNameBox.Text=curUser.Name;
				UserSIDBox.Text=curUser.SID;
				UserLoginBox.Text=curUser.Login;
				UserCourseBox.DataSource=curUser.CoursesEnrolled;
			}
		}

		private void AddUserItem_Click(object sender, System.EventArgs e)
		{
			list.Add(new User("New User","New User","###-##-####"));
			// The list box is rebuilt before saving so the new entry appears.
			RefreshUserList();
			list.SaveList(UserDataFile);
		}

		private void DeleteUserItem_Click(object sender, System.EventArgs e)
		{
			// ClearSelected can raise UserListBox_SelectedIndexChanged, which saves edits and
			// reassigns curUser, so the user to delete is captured first.
			User hold = curUser;
			UserListBox.ClearSelected();
			list.Remove(hold);
			curUser=null;
			RefreshUserList();
			list.SaveList(UserDataFile);
		}

		/// <summary>
		/// True while the SID box has focus; set by Enter and Leave and read by TextChanged.
		/// </summary>
		bool UserSIDBoxActive=false;

		/// <summary>
		/// Dashes are inserted as digits are typed: "123456789" becomes "123-456789", then
		/// "123-45-6789", 11 characters, the cap. Setting Text re-raises this handler, but that
		/// pass finds both dashes in place and leaves the text unchanged.
		/// </summary>
		private void UserSIDBox_TextChanged(object sender, System.EventArgs e)
		{
			string SID = UserSIDBox.Text;
			if (SID.Length>3)
				if (SID.IndexOf("-")<0  || SID.IndexOf("-")>3)
					SID=SID.Insert(3,"-");
			if (SID.Length>6)
				if (SID.IndexOf("-",4)<0 || SID.IndexOf("-",4)>6)
					SID=SID.Insert(6,"-");
			if (SID.Length>11)
				SID=SID.Substring(0,11);
			UserSIDBox.Text=SID;
			// Replacing Text moves the caret, so while typing it is put back at the end.
			if (UserSIDBoxActive) UserSIDBox.SelectionStart=UserSIDBox.Text.Length;
		}

		private void UserSIDBox_Enter(object sender, System.EventArgs e)
		{
			UserSIDBoxActive=true;
		}

		private void UserSIDBox_Leave(object sender, System.EventArgs e)
		{
			UserSIDBoxActive=false;
		}

		private void ResetPasswordButton_Click(object sender, System.EventArgs e)
		{
			if (curUser==null)
				return;
			// Nine bytes is a multiple of three, so Base64 yields exactly 12 characters with no
			// padding.
			byte[] random=new byte[9];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(random);
			curUser.Password=Convert.ToBase64String(random);
			list.SaveList(UserDataFile);
			MessageBox.Show(ParentForm,
				curUser.Login+" password changed to \""+curUser.Password+"\"",
				"Password Reset",
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		private void AddCourseButton_Click(object sender, System.EventArgs e)
		{
			if (curUser==null)
				return;
			// The course box is rebuilt to show the added course, then the list is saved.
			curUser.AddCourse(NewCourseBox.Text);
			RefreshCourseList();
			list.SaveList(UserDataFile);
		}

		private void DeleteCourseButton_Click(object sender, System.EventArgs e)
		{
			if (NewCourseBox.Text=="" || curUser==null)
				return;
			// Clearing the selection copies the list's text into the box, so the course is read first.
			string hold=NewCourseBox.Text;
			UserCourseBox.ClearSelected();
			curUser.RemoveCourse(hold);
			RefreshCourseList();
			// The box is emptied so the removed course name is not left ready for another delete.
			NewCourseBox.Text="";
			list.SaveList(UserDataFile);
		}

		private void UserCourseBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selecting a course copies its name into NewCourseBox, which the minus button reads
			// as the course to remove.
			NewCourseBox.Text=UserCourseBox.Text;
		}

		/// <summary>
		/// Replaces UserCourseBox with a new list box carrying the designer settings; curUser must
		/// be non-null because its courses are read.
		/// </summary>
		private void RefreshCourseList()
		{
			// Under Mono a disposed list box still follows its data source, so it is unbound first.
			UserCourseBox.SelectedIndexChanged -= new System.EventHandler(UserCourseBox_SelectedIndexChanged);
			UserCourseBox.DataSource=null;
			UserCourseBox.Dispose();
			UserCourseBox = new ListBox();
			UserCourseBox.IntegralHeight = false;
			UserCourseBox.Location = new System.Drawing.Point(4, 116);
			UserCourseBox.Name = "UserCourseBox";
			UserCourseBox.Size = new System.Drawing.Size(164, 72);
			UserCourseBox.TabIndex = 7;
			UserCourseBox.SelectedIndexChanged += new System.EventHandler(UserCourseBox_SelectedIndexChanged);
			// An empty course list is bound as null rather than as an empty collection.
			if (curUser.CoursesEnrolled.Count>0)
				UserCourseBox.DataSource=curUser.CoursesEnrolled;
			else
				UserCourseBox.DataSource=null;
			UserCourseBox.Show();
			// The new box is only visible once it is added to the group.
			UserInfoGroup.Controls.Add(UserCourseBox);
		}

		/// <summary>
		/// Replaces UserListBox with a new list box carrying the designer settings, reattaching the
		/// context menu so Add and Delete User stay available.
		/// </summary>
		private void RefreshUserList()
		{
			// The handler is detached first so unbinding and disposing do not run the
			// save-and-load logic.
			UserListBox.SelectedIndexChanged -= new System.EventHandler(UserListBox_SelectedIndexChanged);
			UserListBox.DataSource=null;
			UserListBox.Dispose();
			UserListBox = new ListBox();
			UserListBox.ContextMenu = this.UserListMenu;
			UserListBox.Location = new System.Drawing.Point(4, 4);
			UserListBox.Name = "UserListBox";
			UserListBox.Size = new System.Drawing.Size(132, 212);
			UserListBox.TabIndex = 5;
			UserListBox.SelectedIndexChanged += new System.EventHandler(UserListBox_SelectedIndexChanged);
			if (list.Count>0)
				UserListBox.DataSource=list;
			else
				UserListBox.DataSource=null;
			UserListBox.Show();
			Controls.Add(UserListBox);
		}
	}
}
