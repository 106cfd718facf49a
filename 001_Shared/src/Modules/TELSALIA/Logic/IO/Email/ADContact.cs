/*
 * Holds one contact's first name, last name and mail address, each empty by default.
 */
namespace TELSALIA.Logic.IO.Email
{
	public record ADContact
	{
		public string firstName = "";
		public string lastName = "";
		public string mail = "";
	}
}
