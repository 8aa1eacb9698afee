/*
 * Loads a CourseListControl or UserListControl with sample lists and a temporary file, shows it in
 * a host form, and drives it through its private list boxes, text boxes, buttons and menu items,
 * reached by reflection. Each test checks both the controls and the list read back from the file.
 * Dispose deletes the host form and the file. The last test uses the list classes alone: a round
 * trip, a missing file and a truncated one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static Server.Tests.Helpers;

namespace Server.Tests
{
	/// <summary>
	/// The Courses and Users tabs loaded as ServerMain loads them, driven through their own
	/// controls, each change read back from the file.
	/// </summary>
	public class ListControlTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets its own empty file
		/// from GetTempFileName.
		/// </summary>
		string file = Path.GetTempFileName();
		Form host;

		public void Dispose()
		{
			// The file round-trip test builds no control, so host stays null there.
			if (host != null)
				host.Dispose();
			File.Delete(file);
		}

		CourseListControl Courses(CourseList cl)
		{
			CourseListControl c = new CourseListControl();
			c.LoadList(cl, file);
			host = Host(c);
			return c;
		}

		UserListControl Users(UserList ul)
		{
			UserListControl c = new UserListControl();
			c.LoadList(ul, file);
			host = Host(c);
			return c;
		}

		// The controls replace their list boxes on a refresh, so each is looked up anew.
		static void Select(Control c, string list, int index)
		{
			Field<ListBox>(c, list).SelectedIndex = index;
		}

		/// <summary>
		/// Add and delete actions are menu items on some controls and buttons on others, so the
		/// field is read as object and cast by its runtime type.
		/// </summary>
		static void Click(Control c, string name)
		{
			object o = Field<object>(c, name);
			if (o is MenuItem)
				((MenuItem) o).PerformClick();
			else
				((Button) o).PerformClick();
		}

		[Fact]
		public void CourseEditsAreShownAndSavedOnTheNextSelection()
		{
			CourseListControl c = Courses(Helpers.Courses());
			// Selecting 0 and then 1 makes CS 202 the newly selected course. The edits below are
			// expected in the file only once the selection moves back to 0.
			Select(c, "CourseListBox", 0);
			Select(c, "CourseListBox", 1);
			Assert.Equal("Networks", Field<TextBox>(c, "CourseNameBox").Text);
			Assert.Equal("CS 202", Field<TextBox>(c, "CourseIDBox").Text);
			Assert.Equal("prof", Field<TextBox>(c, "CourseAdminBox").Text);
			Field<TextBox>(c, "CourseNameBox").Text = "Routing";
			Field<TextBox>(c, "CourseAdminBox").Text = "dean";
			Select(c, "CourseListBox", 0);
			Assert.Single(Field<ListBox>(c, "CourseUserBox").Items);
			Course saved = CourseList.GetList(file)[1];
			Assert.Equal("Routing", saved.Name);
			Assert.Equal("dean", saved.Administrator);
		}

		[Fact]
		public void AddAndDeleteCourseFromTheMenu()
		{
			CourseListControl c = Courses(new CourseList());
			// On an empty list, the second added course is expected to get NEW 101.002, and
			// deleting the first is expected to leave only that one.
			Click(c, "AddCourseMenuItem");
			Click(c, "AddCourseMenuItem");
			Assert.Equal("NEW 101.002", CourseList.GetList(file)[1].ID);
			Select(c, "CourseListBox", 0);
			Click(c, "DeleteCourseMenuItem");
			CourseList saved = CourseList.GetList(file);
			Assert.Single(saved);
			Assert.Equal("NEW 101.002", saved[0].ID);
		}

		[Fact]
		public void AddAndRemoveStudentOfACourse()
		{
			CourseListControl c = Courses(Helpers.Courses());
			Select(c, "CourseListBox", 0);
			Field<TextBox>(c, "NewUserBox").Text = "bob";
			Click(c, "AddUserButton");
			Assert.True(CourseList.GetList(file)[0].ContainsUser("bob"));
			// The box is cleared so that selecting bob's row, index 1 after ann, can be seen to
			// fill it again.
			Field<TextBox>(c, "NewUserBox").Text = "";
			Select(c, "CourseUserBox", 1);
			Assert.Equal("bob", Field<TextBox>(c, "NewUserBox").Text);
			Click(c, "DeleteUserButton");
			Course saved = CourseList.GetList(file)[0];
			Assert.False(saved.ContainsUser("bob"));
			Assert.True(saved.ContainsUser("ann"));
		}

		[Fact]
		public void UserEditsAreShownAndSavedOnTheNextSelection()
		{
			UserListControl c = Users(Helpers.Users());
			Select(c, "UserListBox", 0);
			Select(c, "UserListBox", 1);
			Assert.Equal("Bob Jones", Field<TextBox>(c, "UserNameBox").Text);
			Assert.Equal("bob", Field<TextBox>(c, "UserLoginBox").Text);
			TextBox sid = Field<TextBox>(c, "UserSIDBox");
			sid.Text = "";
			// The digits are typed one at a time, so the box's handling of each change can insert
			// the dashes.
			foreach (char digit in "111223333")
				sid.Text += digit;
			Assert.Equal("111-22-3333", sid.Text);
			Field<TextBox>(c, "UserNameBox").Text = "Robert Jones";
			Select(c, "UserListBox", 0);
			Assert.Equal("CS 101", Field<ListBox>(c, "UserCourseBox").Items[0].ToString());
			User saved = UserList.GetList(file)[1];
			Assert.Equal("Robert Jones", saved.Name);
			Assert.Equal("111-22-3333", saved.SID);
		}

		[Fact]
		public void AddAndDeleteUserFromTheMenu()
		{
			UserListControl c = Users(Helpers.Users());
			Click(c, "AddUserItem");
			Assert.Equal("New User", UserList.GetList(file)[2].Login);
			Select(c, "UserListBox", 2);
			Assert.Equal("New User", Field<TextBox>(c, "UserLoginBox").Text);
			Click(c, "DeleteUserItem");
			UserList saved = UserList.GetList(file);
			Assert.Equal(2, saved.Count);
			Assert.Null(saved["New User"]);
		}

		[Fact]
		public void ResetPasswordStoresANewRandomPasswordAndSaysSo()
		{
			UserListControl c = Users(Helpers.Users());
			Select(c, "UserListBox", 0);
			// Resetting is expected to open a window titled Password Reset that keeps Click from
			// returning. A WinForms timer, ticking inside that window's message loop, records the
			// title and closes it.
			string shown = null;
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.Text == "Password Reset")
					{
						shown = f.Text;
						f.Close();
						return;
					}
			};
			t.Start();
			Click(c, "ResetPasswordButton");
			t.Stop();
			Assert.Equal("Password Reset", shown);
			string password = UserList.GetList(file)["ann"].Password;
			Assert.NotEqual("qwerty123", password);
			// The second reset, on bob, must store a value other than the one just given to ann.
			Select(c, "UserListBox", 1);
			t.Start();
			Click(c, "ResetPasswordButton");
			t.Stop();
			Assert.NotEqual(password, UserList.GetList(file)["bob"].Password);
		}

		[Fact]
		public void AddAndRemoveCourseOfAUser()
		{
			UserListControl c = Users(Helpers.Users());
			Select(c, "UserListBox", 0);
			Field<TextBox>(c, "NewCourseBox").Text = "CS 202";
			Click(c, "AddCourseButton");
			Assert.Equal("CS 202", UserList.GetList(file)[0].CoursesEnrolled[1]);
			Field<TextBox>(c, "NewCourseBox").Text = "";
			Select(c, "UserCourseBox", 1);
			Click(c, "DeleteCourseButton");
			User saved = UserList.GetList(file)[0];
			Assert.Single(saved.CoursesEnrolled);
			Assert.Equal("CS 101", saved.CoursesEnrolled[0]);
		}

		[Fact]
		public void ListsReadBackAsWrittenAMissingFileIsEmptyAndABrokenOneThrows()
		{
			Helpers.Users().SaveList(file);
			User ann = UserList.GetList(file)["ann"];
			Assert.Equal(new[] { "Ann Smith", "123-45-6789", "secret", "CS 101" }, new[] { ann.Name, ann.SID, ann.Password, ann.CoursesEnrolled[0] });
			Helpers.Courses().SaveList(file);
			Course c = CourseList.GetList(file)["CS 101"];
			Assert.Equal(new[] { "Intro", "prof", "ann" }, new[] { c.Name, c.Administrator, c.UsersEnrolled[0] });
			Assert.Empty(UserList.GetList(file + ".missing"));
			Assert.Empty(CourseList.GetList(file + ".missing"));
			// Keeping only the first 200 characters cuts the saved course list short. Both readers
			// are expected to throw InvalidOperationException, the user reader too, on this same
			// course file.
			File.WriteAllText(file, File.ReadAllText(file).Substring(0, 200));
			Assert.Throws<InvalidOperationException>(() => CourseList.GetList(file));
			Assert.Throws<InvalidOperationException>(() => UserList.GetList(file));
		}
	}
}
