/*
 * Keeps the course catalogue. CourseList holds Course objects, finds them by ID, and saves or
 * loads the whole list as XML through XmlSerializer. Each Course keeps the logins of its enrolled
 * users and a separate set of users marked online. A lecture login passes from the list to the
 * course, which admits only enrolled users.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace Server
{
	// <summary>
	// Collection of Course objects
	// Written for interoperability with XML Serialization.
	// </summary>
	public class CourseList : CollectionBase
	{
		// Properties
		public IList SourceList { get { return List; } }

		// Constructor
		public CourseList() { }

		// Default accessor for the collection.
		public Course this[int index] 
		{
			get { return (Course) List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// Lookup by course ID is a linear scan through IndexOf. An unknown ID reads as null, and
		/// assigning to an unknown ID is ignored rather than added.
		/// </summary>
		public Course this[string courseID]
		{
			get
			{
				int ind = IndexOf(courseID);
				if (ind < 0)
					return null;
				return (Course) List[ind];
			}
			set
			{
				int ind = IndexOf(courseID);
				if (ind < 0)
					return;
				List[ind] = value;
			}
		}
		public int IndexOf(Course c) 
		{
			return List.IndexOf(c);
		}
		/// <summary>
		/// The string == comparison makes the match exact and case-sensitive; if IDs repeat, the
		/// first match wins.
		/// </summary>
		public int IndexOf(string courseID) 
		{ 
			for (int i = 0; i < List.Count; i++)
				if (courseID == ((Course) List[i]).ID) return i;
			return -1;
		}
		/// <summary>
		/// A null course is refused with -1 instead of being stored; otherwise the index where the
		/// course landed is returned.
		/// </summary>
		public int Add(Course c)
		{
			if (c == null)
				return -1;
			return List.Add(c);
		}
		public void Remove(Course c)
		{
			if (c == null)
				return;
			List.Remove(c);
		}
		/// <summary>
		/// Every exception while writing, for example from a bad or empty path, is reported as
		/// false instead of being thrown.
		/// </summary>
		public bool SaveList(string file) {
			try {
				System.IO.StreamWriter s  = new System.IO.StreamWriter(file);
				XmlSerializer filecons = new XmlSerializer( typeof( CourseList ) );
				filecons.Serialize(s, this);
				s.Close();
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
		/// <summary>
		/// The whole list is rebuilt from the XML file, and a null result is swapped for an empty
		/// list so callers always get an object back.
		/// </summary>
		public static CourseList GetList(string file) {
			try {
				XmlSerializer filecons = new XmlSerializer( typeof( CourseList ) );
				System.IO.StreamReader s  = new System.IO.StreamReader(file);

				CourseList ret = (CourseList) filecons.Deserialize(s);
				s.Close();
				if (ret == null)
					return new CourseList();
				return ret;
			}
			catch (System.IO.FileNotFoundException) {
				// A missing file gives an empty list; an unreadable file or bad XML throws, so
				// that no later save writes over it.
				return new CourseList();
			}
		}
		/// <summary>
		/// Each ID is followed by a NUL character, so IDs A and B give "A\0B\0" with a trailing
		/// NUL; an empty list gives "".
		/// </summary>
		public string Listing {
			get {
				string cList = "";
				for (int i = 0; i < List.Count; i++)
					cList += ((Course) List[i]).ID + '\0';
				return cList;			
			}
		}
		/// <summary>
		/// False when the course ID is unknown or when the user is not enrolled in that course.
		/// </summary>
		public bool LectureLogin(string user, string course)
		{
			Course c = this[course];
			if (c == null)
				return false;
			return c.LectureLogin(user);
		}
		/// <summary>
		/// Returns the course's own online collection object, so changes to it show up in the
		/// course.
		/// </summary>
		public Course_EnrolledUsers GetLectureUserList(string course)
		{
			Course c = this[course];
			return c.UsersOnline;
		}
	}
	
	// 
	// The class contains information on a single course.
	// Written for interoperability with XML Serialization.
	// 
	public class Course
	{
		private string name = "";
		private string id = "";
		private string admin = "";
		private Course_EnrolledUsers users = new Course_EnrolledUsers();
		private Course_EnrolledUsers usersOnline = new Course_EnrolledUsers();

		/// <summary>
		/// Each constructor chains down to the ID-only one, so id is set first and the later ones
		/// fill in name and admin; the User overload keeps only its Login.
		/// </summary>
		public Course(string id, string name, string admin) : this (id, name) { this.admin = admin; }
		public Course(string id, string name, User admin) : this (id, name) { this.admin = admin.Login; }
		public Course(string id, string name) : this(id) { this.name = name; }
		public Course(string id) { this.id = id; }
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to rebuild courses when a list is
		/// loaded.
		/// </summary>
		public Course() {}
		
		/// <summary>
		/// These element names fix the tags in the saved file; renaming them means files saved
		/// earlier no longer fill these fields.
		/// </summary>
		[XmlElement("Course-Name", DataType="string")]
		public string Name { 
			get { return name; } 
			set { name = value; } }
		
		public override string ToString() { return ID; }
		[XmlElement("Course-ID", DataType="string")]
		public string ID { 
			get { return id; } 
			set { id = value; } }

		[XmlElement("Administrator", DataType="string")]
		public string Administrator { 
			get { return admin; } 
			set { admin = value; } }

		[XmlElement()]
		public Course_EnrolledUsers UsersEnrolled { 
			get { return users; } 
			set { users = value; } }

		public Course_EnrolledUsers UsersOnline {
			get { return usersOnline; } }
		public int NumUsersOnline {
			get { return usersOnline.Count; } }

		public void AddUser(User u) { users.Add(u.Login); }
		public void AddUser(string user) { users.Add(user); }
		public void RemoveUser(User u) { users.Remove(u.Login); }
		public void RemoveUser(string user) { users.Remove(user); }
		public bool ContainsUser(User u) { return users.Contains(u.Login); }
		public bool ContainsUser(string user) { return users.Contains(user); }

		/// <summary>
		/// Only enrolled users get in. A repeated login leaves a single entry in the online set and
		/// still returns true.
		/// </summary>
		public bool LectureLogin(string user) 
		{
			if (!ContainsUser(user)) return false;
			if (!usersOnline.Contains(user)) usersOnline.Add( user );
			return true;
		}
		public void LectureLogout(string user) { usersOnline.Remove( user ); }
	}

	[Serializable()] 
	public class Course_EnrolledUsers : CollectionBase { 
		// Constructor
		public Course_EnrolledUsers() {	}

		/// <summary>
		/// No duplicate check is made here, so enrolling the same login twice stores it twice.
		/// </summary>
		public int	Add( string userID ) { return List.Add( userID ); }
		public void	Remove( string userID) { List.Remove( userID ); }
		public bool Contains( string userID) { return List.Contains( userID ); }

		// Default accessor for the collection.
		public string this[int i] 
		{
			// An index out of range reads as an empty string instead of throwing.
			get { 
				try { return (string)List[i];} 
				catch (ArgumentOutOfRangeException) { return ""; } } 
			set { List[i] = value; }
		}
	}
}
