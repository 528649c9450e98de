/*
 * Reads and writes project data as a Hashtable. The path is chosen by whether the lowercased file
 * name contains a decoded extension string. Names without it are parsed or exported as XML
 * directly. Names with it go through a temporary GUID-named XML file in the same directory,
 * converted by ProjectApplication and deleted afterward.
 */
using Microsoft.Office.Interop.MSProject;
using System;
using Automation;
using Export;
using Licensing;

namespace MeltaZa.Utils
{
	public class MSProject
	{
		public MSProject()
		{
		}

		public static System.Collections.Hashtable Read(string fileName)
		{
			// IndexOf returns -1 when the text is absent, and a match anywhere in the name counts,
			// not only at the end.
			bool isXMLFile = (fileName.ToLower().IndexOf(ProtectionGuard.DecodeBase64("LgBtAHAAcAA=")) == -1);
			System.Collections.Hashtable dataProject = null;
			if (isXMLFile)
			{
				dataProject = ProjectXml.MsProjectReader.ParseXmlFile(fileName);
			}
			else
			{
				ProjectApplication msProject = new ProjectApplication();
				String file = msProject.ConvertToXml(fileName);
				msProject.ReleaseApplication();
				dataProject = ProjectXml.MsProjectReader.ParseXmlFile(file);
				// The temporary file is deleted only after ParseXmlFile returns, so an exception
				// thrown earlier leaves it on disk.
				System.IO.File.Delete(file);
			}
			return dataProject;
		}

		public static void Write(string fileName, System.Collections.Hashtable dataProject)
		{
			bool isXMLFile = (fileName.ToLower().IndexOf(ProtectionGuard.DecodeBase64("LgBtAHAAcAA=")) == -1);
			if (isXMLFile)
			{
				ProjectExporter.SaveProjectXml(fileName, dataProject);
			}
			else
			{
				string tempPath = System.IO.Path.GetDirectoryName(fileName) + ProtectionGuard.DecodeBase64("XAA=");
				string path = tempPath + System.Guid.NewGuid().ToString() + ProtectionGuard.DecodeBase64("LgB4AG0AbAA=");
				ProjectExporter.SaveProjectXml(path, dataProject);

				ProjectApplication msProject = new ProjectApplication();
				// Opens the temporary XML and saves it as fileName; OpenProjectAs closes the
				// instance on both the success and failure paths.
				msProject.OpenProjectAs(fileName, path);

				System.IO.File.Delete(path);
			}
		}
	}
}
