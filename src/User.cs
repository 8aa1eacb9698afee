/*
 * Account records and the collections that hold them, with XML element names for XmlSerializer. A
 * User keeps its enrolled course IDs in a User_EnrolledCourses list that refuses duplicates.
 * UserList finds users by login name, writes itself to an XML file and reads itself back, and
 * checks a login against its stored password.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace Server
{
	public class User
	{
		/// <summary>
		/// Fields start as empty strings, so a User built with fewer arguments has "" in the rest
		/// rather than null.
		/// </summary>
		private string name="";
		private string login="";
		private string id="";
		private string password="";
		private User_EnrolledCourses Courses=new User_EnrolledCourses();
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create each User while reading.
		/// </summary>
		public User(){}
		public User(string name)
		{
			this.name=name;
		}
		public User(string name,string login)
			:this(name)
		{
			this.login=login;
		}
		public User(string name,string login,string id)
			:this(name,login)
		{
			this.id=id;
		}
		public User(string name,string login,string id,string password):this(name,login,id)
		{
			this.password=password;
		}
		[XmlElement("Student-Name",DataType="string")]
		public string Name
		{
			get{return name;}
			set{name=value;}
		}
		/// <summary>
		/// Gives the login, not the name, so any place that formats a User as text shows its login.
		/// </summary>
		public override string ToString()
		{
			return login;
		}
		
		[XmlElement("Student-ID",DataType="string")]
		public string SID
		{
			get{return id;}
			set{id=value;}
		}
		[XmlElement("Login-Name",DataType="string")]
		public string Login
		{
			get{return login;}
			set{login=value;}
		}
		[XmlElement("Password",DataType="string")]
		public string Password
		{
			get{return password;}
			set{password=value;}
		}
		[XmlElementAttribute]
		public User_EnrolledCourses CoursesEnrolled
		{
			get{return Courses;}
			set{Courses=value;}
		}
		public void AddCourse(Course c)
		{
			// Only the course's ID is stored, and a repeated ID is ignored by Add.
			Courses.Add(c.ID);
		}
		public void AddCourse(string courseID)
		{
			Courses.Add(courseID);
		}
		public void RemoveCourse(Course c)
		{
			Courses.Remove(c.ID);
		}
		public void RemoveCourse(string courseID)
		{
			Courses.Remove(courseID);
		}
	}
	public class User_EnrolledCourses:CollectionBase
	{
		public User_EnrolledCourses()
		{
		}
		/// <summary>
		/// Returns -1 for a repeat, otherwise the new index: adding "A" then "A" gives 0, then -1.
		/// </summary>
		public int Add(string courseName)
		{
			if(List.Contains(courseName))
				return -1;
			return List.Add(courseName);
		}
		public void Remove(string cname)
		{
			List.Remove(cname);
		}
		public string this[int i]
		{
			// An out-of-range index gives "" on read, but the setter still throws.
			get
			{
				try
				{
					return (string)List[i];
				}catch(System.ArgumentOutOfRangeException){return "";}
			}
			set{List[i]=value;}
		}
	}
	public class UserList:CollectionBase
	{
		public UserList()
		{
		}
		public User this[int index]
		{
			get{return (User)List[index];}
			set{List[index]=value;}
		}
		/// <summary>
		/// Finds a user by login and gives null when none matches, while the setter does nothing
		/// for an unknown login.
		/// </summary>
		public User this[string user]
		{
			get
			{
				try
				{
					int i=IndexOf(user);
					if(i<0)
						return null;
					return (User)List[i];
				}
				catch{return null;}
			}
			set
			{
				int i=IndexOf(user);
				if(i<0)return;
				List[i]=value;
			}
		}
		public int IndexOf(User c)
		{
			return List.IndexOf(c);
		}
		public int IndexOf(string user)
		{
			// Linear, case-sensitive search that returns the first user whose login matches, so
			// with duplicate logins later ones can't be reached by name.
			for(int i=0;i<List.Count;i++)
				if(user==((User)List[i]).Login)
					return i;
			return -1;
		}
		public int Add(User u)
		{
			// A null is not added and gives -1, while duplicate users are accepted.
			if(u==null)return -1;
			return List.Add(u);
		}
		
		public void Remove(User u)
		{
			if(u==null)return;
			List.Remove(u);
		}
		public bool SaveList(string file)
		{
			// Overwrites the file, and any exception during writing turns into a false result.
			try
			{
				System.IO.StreamWriter sw=new System.IO.StreamWriter(file);
				XmlSerializer xs=new XmlSerializer(typeof(UserList));
				xs.Serialize(sw,this);
				sw.Close();
				return true;
			}
			catch(Exception){return false;}
		}
		public static UserList GetList(string file)
		{
			try
			{
				XmlSerializer xs=new XmlSerializer(typeof(UserList));
				System.IO.StreamReader sr=new System.IO.StreamReader(file);
				System.Xml.XmlReaderSettings settings=new System.Xml.XmlReaderSettings();
				// With DTDs prohibited and no resolver, a file that contains a DTD throws during
				// reading instead of being processed.
				settings.DtdProcessing=System.Xml.DtdProcessing.Prohibit;
				settings.XmlResolver=null;
				System.Xml.XmlReader reader=System.Xml.XmlReader.Create(sr,settings);
				//if statement is extra security incase userdata is null
				UserList list;
				list=(UserList)xs.Deserialize(reader);
				reader.Close();
				sr.Close();
				if(list==null)
					return new UserList();
				return list;
			}
			catch(System.IO.FileNotFoundException){return new UserList();}
		}
		public bool CheckPassword(string user,string password)
		{
			// Unknown logins fail, and the password must equal the stored string exactly, so "abc"
			// does not match "ABC".
			User u=this[user];
			if(u==null)return false;
			return u.Password==password;
		}
	}
}
