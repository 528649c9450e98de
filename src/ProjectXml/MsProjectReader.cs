namespace ProjectXml
{
	using System.Collections;
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// Reads a project XML file into the table that MeltaZa.Utils.MSProject.Read returns.
	/// </summary>
	public class MsProjectReader
	{
		/// <summary>
		/// An element that holds only text becomes an entry with its text; a plural element whose
		/// children all bear its singular name (Tasks/Task) becomes a list with one table per child;
		/// any other element that holds elements becomes a list with one table per occurrence.
		/// </summary>
		public static Hashtable ParseXmlFile(string fileName)
		{
			return Table(XDocument.Load(fileName).Root);
		}

		private static Hashtable Table(XElement element)
		{
			Hashtable table = new Hashtable();
			foreach (XElement child in element.Elements())
			{
				string name = child.Name.LocalName;
				string singular = name.Substring(0, name.Length - 1);
				if (!child.HasElements)
				{
					table[name] = child.Value;
				}
				else if (name.EndsWith("s") && child.Elements().All(item => item.Name.LocalName == singular))
				{
					table[name] = new ArrayList(child.Elements().Select(Table).ToArray());
				}
				else
				{
					if (!(table[name] is ArrayList))
					{
						table[name] = new ArrayList();
					}
					((ArrayList)table[name]).Add(Table(child));
				}
			}
			return table;
		}
	}
}
