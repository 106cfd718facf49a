/*
 * Reads person entries from Active Directory and turns them into a sorted list of contacts. Search
 * is a static shortcut for Get. Get runs the directory query and parses every result into
 * contacts. It then orders them by first name, last name and mail, and removes duplicates. Only
 * the givenName, sn and mail attributes are requested.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;


namespace TELSALIA.Logic.IO.Email
{
	public class ADContacts
	{
		private const string
			firstName = "givenName",
			lastName = "sn",
			mail = "mail";

		public static List<ADContact> Search()
		{
			ADContacts c = new ADContacts();
			return c.Get();
		}

		public List<ADContact> Get()
		{
			using (var searchResults = SearchAD())
			{
				var nameList = ParseSearchCollection(searchResults);

				return nameList.OrderBy(x => x.firstName).ThenBy(x => x.lastName).ThenBy(x => x.mail).Distinct().ToList();
			}
		}

		private SearchResultCollection SearchAD()
		{
			using (DirectoryEntry searchRoot = new DirectoryEntry())
			using (DirectorySearcher adSearcher = new DirectorySearcher(searchRoot))
			{
				adSearcher.Filter = "(&(objectCategory=person)(objectClass=person))";
				adSearcher.PropertiesToLoad.Add(firstName);
				adSearcher.PropertiesToLoad.Add(lastName);
				adSearcher.PropertiesToLoad.Add(mail);
				return adSearcher.FindAll();
			}
		}

		private List<ADContact> ParseSearchCollection(SearchResultCollection collection)
		{
			var contacts = new List<ADContact>();
			foreach (SearchResult result in collection)
				ParseSearchResult(result, contacts);

			return contacts;
		}

		private void ParseSearchResult(SearchResult result, List<ADContact> list)
		{
			// A result yields contacts only up to the smallest value count of the three
			// attributes, so an entry lacking any one of them yields no contact; with two mail
			// values but one given name and one surname, only the first mail is used.
			var end =
				Math.Min(
					Math.Min(result.Properties.Contains(mail) ? result.Properties[mail].Count : 0,
						result.Properties.Contains(firstName) ? result.Properties[firstName].Count : 0),
					result.Properties.Contains(lastName) ? result.Properties[lastName].Count : 0);

			for (var i = 0; i < end; i++)
				list.Add(
					new ADContact()
					{
						firstName = (String)result.Properties[firstName][i],
						lastName = (String)result.Properties[lastName][i],
						mail = (String)result.Properties[mail][i],
					});
		}
	}
}
