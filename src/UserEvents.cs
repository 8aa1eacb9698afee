/*
 * Declares two delegate types, each taking a user name string.
 */
namespace Server
{
	public delegate void UserAdd(string name);
	public delegate void UserDelete(string name);
}
