namespace Export
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using Sorting;

	/// <summary>
	/// Writes the table that MeltaZa.Utils.MSProject.Read returns back to a project XML file.
	/// </summary>
	public class ProjectExporter
	{
		private static readonly XNamespace Ns = "http://schemas.microsoft.com/project";

		public static void SaveProjectXml(string fileName, Hashtable dataProject)
		{
			new XDocument(new XElement(Ns + "Project", Elements(dataProject))).Save(fileName);
		}

		/// <summary>
		/// A text entry becomes one element; a list under a plural name becomes that element with
		/// one child of the singular name per item, and any other list one element per item. Items
		/// are written in ItemOrderComparer's order, and items that it finds equal keep theirs.
		/// </summary>
		private static IEnumerable<XElement> Elements(Hashtable table)
		{
			Comparer<object> order = Comparer<object>.Create(new ItemOrderComparer().Compare);
			foreach (DictionaryEntry entry in table)
			{
				string name = (string)entry.Key;
				ArrayList list = entry.Value as ArrayList;
				if (list == null)
				{
					yield return new XElement(Ns + name, entry.Value);
					continue;
				}
				bool plural = name.EndsWith("s");
				IEnumerable<XElement> items = list.Cast<object>().OrderBy(item => item, order)
					.Select(item => new XElement(Ns + (plural ? name.Substring(0, name.Length - 1) : name), Elements((Hashtable)item)));
				if (plural)
				{
					yield return new XElement(Ns + name, items);
					continue;
				}
				foreach (XElement item in items)
				{
					yield return item;
				}
			}
		}
	}
}
