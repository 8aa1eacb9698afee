/*
 * Shows an editor for a course list. A list box bound to a CourseList picks a course, text boxes
 * show its name, ID and administrator, and a second list box shows its enrolled logins. Text box
 * edits go back into the course only when the course selection changes. Each add, delete or
 * written-back edit is followed by SaveList to the file passed to LoadList. A context menu adds
 * and deletes courses, and the plus and minus buttons add or remove the login typed under the
 * students list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Server
{
	/// <summary>
	/// Summary description for CourseListControl.
	/// </summary>
	public class CourseListControl : System.Windows.Forms.UserControl
	{
		private CourseList cl = null;
		// must have a CourseList object to function
		// valid only for constructor from start of form load

		private Course curCourse = null;
		// Currently Selected Course Object
		// Set to null when a new list is loaded
		
		private string CourseFileName = "";

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ListBox CourseUserBox;
		private System.Windows.Forms.TextBox CourseAdminBox;
		private System.Windows.Forms.TextBox CourseIDBox;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox CourseNameBox;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ListBox CourseListBox;
		private System.Windows.Forms.ContextMenu CourseListMenu;
		private System.Windows.Forms.TextBox NewUserBox;
		private System.Windows.Forms.MenuItem AddCourseMenuItem;
		private System.Windows.Forms.MenuItem DeleteCourseMenuItem;
		private System.Windows.Forms.Button DeleteUserButton;
		private System.Windows.Forms.Button AddUserButton;

		public CourseListControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ){
				if (components != null){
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
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.DeleteUserButton = new System.Windows.Forms.Button();
			this.NewUserBox = new System.Windows.Forms.TextBox();
			this.AddUserButton = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.CourseUserBox = new System.Windows.Forms.ListBox();
			this.CourseAdminBox = new System.Windows.Forms.TextBox();
			this.CourseIDBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.CourseNameBox = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.CourseListBox = new System.Windows.Forms.ListBox();
			this.CourseListMenu = new System.Windows.Forms.ContextMenu();
			this.AddCourseMenuItem = new System.Windows.Forms.MenuItem();
			this.DeleteCourseMenuItem = new System.Windows.Forms.MenuItem();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.DeleteUserButton);
			this.groupBox2.Controls.Add(this.NewUserBox);
			this.groupBox2.Controls.Add(this.AddUserButton);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.CourseUserBox);
			this.groupBox2.Controls.Add(this.CourseAdminBox);
			this.groupBox2.Controls.Add(this.CourseIDBox);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.CourseNameBox);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Location = new System.Drawing.Point(144, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(172, 212);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Course Info";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(4, 80);
			this.label8.Name = "label8";
			this.label8.TabIndex = 8;
			this.label8.Text = "Students:";
			this.label8.Size = new System.Drawing.Size(100, 16);
			// 
			// CourseUserBox
			// 
			this.CourseUserBox.IntegralHeight = false;
			this.CourseUserBox.Location = new System.Drawing.Point(4, 96);
			this.CourseUserBox.Name = "CourseUserBox";
			this.CourseUserBox.TabIndex = 7;
			this.CourseUserBox.Size = new System.Drawing.Size(164, 92);
			this.CourseUserBox.SelectedIndexChanged += new System.EventHandler(this.CourseUserBox_SelectedIndexChanged);
			// 
			// CourseAdminBox
			// 
			this.CourseAdminBox.Location = new System.Drawing.Point(44, 56);
			this.CourseAdminBox.Name = "CourseAdminBox";
			this.CourseAdminBox.Size = new System.Drawing.Size(124, 20);
			this.CourseAdminBox.TabIndex = 6;
			this.CourseAdminBox.Text = "";
			// 
			// CourseIDBox
			// 
			this.CourseIDBox.Location = new System.Drawing.Point(44, 36);
			this.CourseIDBox.Name = "CourseIDBox";
			this.CourseIDBox.Size = new System.Drawing.Size(124, 20);
			this.CourseIDBox.TabIndex = 5;
			this.CourseIDBox.Text = "";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(4, 60);
			this.label9.Name = "label9";
			this.label9.TabIndex = 3;
			this.label9.Text = "Admin:";
			this.label9.Size = new System.Drawing.Size(40, 16);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(4, 40);
			this.label10.Name = "label10";
			this.label10.TabIndex = 2;
			this.label10.Text = "ID:";
			this.label10.Size = new System.Drawing.Size(40, 16);
			// 
			// CourseNameBox
			// 
			this.CourseNameBox.Location = new System.Drawing.Point(44, 16);
			this.CourseNameBox.Name = "CourseNameBox";
			this.CourseNameBox.Size = new System.Drawing.Size(124, 20);
			this.CourseNameBox.TabIndex = 1;
			this.CourseNameBox.Text = "";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(4, 20);
			this.label11.Name = "label11";
			this.label11.TabIndex = 0;
			this.label11.Text = "Name:";
			this.label11.Size = new System.Drawing.Size(40, 16);
			// 
			// CourseListBox
			// 
			this.CourseListBox.ContextMenu = this.CourseListMenu;
			this.CourseListBox.Location = new System.Drawing.Point(4, 4);
			this.CourseListBox.Name = "CourseListBox";
			this.CourseListBox.Size = new System.Drawing.Size(132, 212);
			this.CourseListBox.TabIndex = 8;
			this.CourseListBox.SelectedIndexChanged += new System.EventHandler(this.CourseListBox_SelectedIndexChanged);
			// 
			// CourseListMenu
			// 
			this.CourseListMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.AddCourseMenuItem,
																						   this.DeleteCourseMenuItem});
			// 
			// AddCourseMenuItem
			// 
			this.AddCourseMenuItem.Index = 0;
			this.AddCourseMenuItem.Text = "Add Course";
			this.AddCourseMenuItem.Click += new System.EventHandler(this.AddCourseMenuItem_Click);
			// 
			// DeleteCourseMenuItem
			// 
			this.DeleteCourseMenuItem.Index = 1;
			this.DeleteCourseMenuItem.Text = "Delete Course";
			this.DeleteCourseMenuItem.Click += new System.EventHandler(this.DeleteCourseMenuItem_Click);
			// 
			// DeleteUserButton
			// 
			this.DeleteUserButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.DeleteUserButton.Location = new System.Drawing.Point(148, 190);
			this.DeleteUserButton.Name = "DeleteUserButton";
			this.DeleteUserButton.Size = new System.Drawing.Size(20, 19);
			this.DeleteUserButton.TabIndex = 15;
			this.DeleteUserButton.Text = "-";
			this.DeleteUserButton.Click += new System.EventHandler(this.DeleteUserButton_Click);
			// 
			// NewUserBox
			// 
			this.NewUserBox.Location = new System.Drawing.Point(4, 188);
			this.NewUserBox.Name = "NewUserBox";
			this.NewUserBox.Size = new System.Drawing.Size(120, 20);
			this.NewUserBox.TabIndex = 14;
			this.NewUserBox.Text = "";
			// 
			// AddUserButton
			// 
			this.AddUserButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.AddUserButton.Location = new System.Drawing.Point(126, 190);
			this.AddUserButton.Name = "AddUserButton";
			this.AddUserButton.Size = new System.Drawing.Size(20, 19);
			this.AddUserButton.TabIndex = 13;
			this.AddUserButton.Text = "+";
			this.AddUserButton.Click += new System.EventHandler(this.AddUserButton_Click);
			// 
			// CourseListControl
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.CourseListBox);
			this.Name = "CourseListControl";
			this.Size = new System.Drawing.Size(320, 220);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadList(CourseList c, string fileName)
		{
			CourseFileName = fileName;
			LoadList(c);
		}
		/// <summary>
		/// Binding fills the box with each course's ToString, which is its ID. The selection
		/// handler relies on that text to find the course again.
		/// </summary>
		public void LoadList(CourseList c)
		{
			cl = c;
			CourseListBox.DataSource = cl;
		}

		// Index Change Events

		private void CourseListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The previous course's text boxes are written back before switching, so edits are
			// kept only when another course gets selected.
			if (curCourse != null) {
				// changed the selectedindex, update course info
				bool dirty = false;

				if (curCourse.ID != CourseIDBox.Text)
				{
					// A changed ID rebuilds the course list box so it shows the new ID.
					dirty = true;
					curCourse.ID = CourseIDBox.Text;
					RefreshCourseList();
				}
				if (curCourse.Name != CourseNameBox.Text)
				{
					dirty = true;
					curCourse.Name = CourseNameBox.Text;
				}
				if (curCourse.Administrator != CourseAdminBox.Text)
				{
					dirty = true;
					curCourse.Administrator = CourseAdminBox.Text;
				}
				// One save covers all three fields.
				if (dirty)
					cl.SaveList(CourseFileName);
			}

			// The course is looked up by the box's text, which is its ID. When nothing matches,
			// all fields and the students list are cleared.
			curCourse = cl[CourseListBox.Text];
			if (curCourse == null)
			{
				CourseNameBox.Text = "";
				CourseIDBox.Text = "";
				CourseAdminBox.Text = "";
				CourseUserBox.DataSource = null;
			}
			else
			{
				CourseNameBox.Text = curCourse.Name;
				CourseIDBox.Text = curCourse.ID;
				CourseAdminBox.Text = curCourse.Administrator;
				CourseUserBox.DataSource = curCourse.UsersEnrolled;
			}
		}

		// button events
		private void AddUserButton_Click(object sender, System.EventArgs e)
		{
			if (curCourse == null)
				return;
			// The typed login is added as it is, even when it is empty or already enrolled.
			curCourse.AddUser(NewUserBox.Text);
			RefreshUserList();
			cl.SaveList(CourseFileName);
		}

		private void DeleteUserButton_Click(object sender, System.EventArgs e)
		{
			if (curCourse == null)
				return;
			// What gets removed is the login typed in the box, which a click in the students list
			// copies there, not the list's own selection.
			string UserToDelete = NewUserBox.Text;
			CourseUserBox.ClearSelected();
			curCourse.UsersEnrolled.Remove(UserToDelete);
			RefreshUserList();
			cl.SaveList(CourseFileName);
		}
		
		// MenuItem Events
		private void AddCourseMenuItem_Click(object sender, System.EventArgs e)
		{
			// Numbers are tried upward until an ID is free. With NEW 101.001 taken, i becomes 2,
			// and the course gets NEW 101.002 and the name New Course 2.
			int i = 1;
			string nextID = "NEW 101.00" + i.ToString();
			// look for an open id
			while (cl[nextID] != null) {
				i++;
				nextID = "NEW 101.00" + i.ToString();
			}
			cl.Add(new Course(nextID,  "New Course " + i.ToString(), "None"));
			RefreshCourseList();
			cl.SaveList(CourseFileName);
		}

		private void DeleteCourseMenuItem_Click(object sender, System.EventArgs e)
		{
			Course CourseToDelete = cl[CourseListBox.Text];
			CourseListBox.ClearSelected();
			// Remove ignores null, so when no course matches the box text the list is only rebuilt
			// and saved.
			cl.Remove(CourseToDelete);
			RefreshCourseList();
			cl.SaveList(CourseFileName);
		}

		// copy the selected string in the CourseUserBox to the new user box
		private void CourseUserBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			NewUserBox.Text = CourseUserBox.Text;
		}

		// Refresh the CourseListBox to reset the selectedindex to -1
		private void RefreshCourseList()
		{
			// Replaces the list box instead of resetting it, so nothing is selected afterwards;
			// the settings below must match InitializeComponent.
			// Under Mono a disposed list box still follows its data source, so it is unbound first.
			CourseListBox.SelectedIndexChanged -= new System.EventHandler(this.CourseListBox_SelectedIndexChanged);
			CourseListBox.DataSource = null;
			CourseListBox.Dispose();
			CourseListBox = new System.Windows.Forms.ListBox();
			CourseListBox.ClearSelected();
			CourseListBox.ContextMenu = this.CourseListMenu;
			CourseListBox.Location = new System.Drawing.Point(4, 4);
			CourseListBox.Name = "CourseListBox";
			CourseListBox.Size = new System.Drawing.Size(132, 212);
			CourseListBox.TabIndex = 8;
			CourseListBox.SelectedIndexChanged += new System.EventHandler(this.CourseListBox_SelectedIndexChanged);
			if (cl.Count>0)
				CourseListBox.DataSource = cl;
			else
				CourseListBox.DataSource = null;
			CourseListBox.Show();

			// The new box has to be added to this control's Controls, or it is never shown.
			this.Controls.Add(CourseListBox);
		}
		// Refresh the CourseUserBox to reset the selectedindex to -1
		private void RefreshUserList()
		{
			// Rebuilt the same way as the course list box, with settings that match
			// InitializeComponent. It reads curCourse, which both callers check for null first.
			CourseUserBox.SelectedIndexChanged -= new System.EventHandler(this.CourseUserBox_SelectedIndexChanged);
			CourseUserBox.DataSource = null;
			CourseUserBox.Dispose();
			CourseUserBox = new System.Windows.Forms.ListBox();
			CourseUserBox.ClearSelected();
			CourseUserBox.IntegralHeight = false;
			CourseUserBox.Location = new System.Drawing.Point(4, 96);
			CourseUserBox.Name = "CourseUserBox";
			CourseUserBox.Size = new System.Drawing.Size(164, 92);
			CourseUserBox.TabIndex = 7;
			CourseUserBox.SelectedIndexChanged += new System.EventHandler(this.CourseUserBox_SelectedIndexChanged);
			if (curCourse.UsersEnrolled.Count>0)
				CourseUserBox.DataSource = curCourse.UsersEnrolled;
			else
				CourseUserBox.DataSource = null;
			CourseUserBox.Show();

			// The students box sits inside groupBox2, not on the control itself.
			this.groupBox2.Controls.Add(CourseUserBox);
		}
	}
}
