// Stand-in for the planning application's automation interface, a host program that these
// machines lack. It holds each document as project XML, whatever the file name or format asked
// for, and offers only the members that the program calls.
namespace Microsoft.Office.Interop.MSProject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	public enum PjMergeType { pjNoMerge }
	public enum PjPoolOpen { pjPoolReadOnly }
	public enum PjFileFormat { pjMPP }
	public enum PjSaveType { pjDoNotSave }
	public enum PjField { pjTaskName, pjTaskNotes }

	public class ApplicationClass
	{
		private readonly List<Project> projects = new List<Project>();

		public bool Visible { get; set; }
		public IEnumerable<Project> Projects => projects;
		public Project ActiveProject => projects.LastOrDefault();

		public void FileNew(params object[] options)
		{
			projects.Add(new Project(new XDocument(new XElement(Project.Ns + "Project"))));
		}

		/// <summary>
		/// The options, such as read-only, are ignored here and only project XML loads; the real
		/// FileOpen honours them and also opens binary project files.
		/// </summary>
		public void FileOpen(object name, params object[] options)
		{
			projects.Add(new Project(XDocument.Load((string)name)));
		}

		/// <summary>
		/// The active document is always saved as project XML, whatever format the options ask for,
		/// while the real FileSaveAs writes the format given, such as pjMPP.
		/// </summary>
		public void FileSaveAs(object name, params object[] options)
		{
			ActiveProject.Document.Save((string)name);
		}

		public void FileClose(params object[] options)
		{
			DocClose();
		}

		public void DocClose()
		{
			projects.Remove(ActiveProject);
		}

		/// <summary>
		/// Only the list of open documents is cleared; the real Quit also ends the host
		/// application.
		/// </summary>
		public void Quit(params object[] options)
		{
			projects.Clear();
		}
	}

	public class Project
	{
		internal static readonly XNamespace Ns = "http://schemas.microsoft.com/project";

		internal Project(XDocument document)
		{
			Document = document;
			Tasks = new Tasks(this);
		}

		internal XDocument Document { get; }
		public Tasks Tasks { get; }

		internal IEnumerable<XElement> Items(string list)
		{
			return Document.Root.Elements(Ns + list + "s").Elements(Ns + list);
		}
	}

	public class Tasks : IEnumerable<Task>
	{
		private readonly Project project;

		internal Tasks(Project project)
		{
			this.project = project;
		}

		/// <summary>
		/// Inserts a task at the 1-based position and numbers every task's ID by its position.
		/// </summary>
		public Task Add(string name, int position)
		{
			XElement root = project.Document.Root;
			if (root.Element(Project.Ns + "Tasks") == null)
			{
				root.Add(new XElement(Project.Ns + "Tasks"));
			}
			List<XElement> rows = Rows().ToList();
			int uid = project.Items("Task").Select(item => (int?)item.Element(Project.Ns + "UID") ?? 0).DefaultIfEmpty().Max() + 1;
			XElement element = new XElement(Project.Ns + "Task", new XElement(Project.Ns + "UID", uid), new XElement(Project.Ns + "Name", name), new XElement(Project.Ns + "OutlineLevel", 1));
			if (position <= rows.Count)
			{
				rows[position - 1].AddBeforeSelf(element);
			}
			else
			{
				root.Element(Project.Ns + "Tasks").Add(element);
			}
			int id = 1;
			foreach (XElement row in Rows())
			{
				row.SetElementValue(Project.Ns + "ID", id++);
			}
			return new Task(project, element);
		}

		/// <summary>
		/// A blank row, marked IsNull, is a null entry.
		/// </summary>
		public IEnumerator<Task> GetEnumerator()
		{
			return Rows().Select(element => (string)element.Element(Project.Ns + "IsNull") == "1" ? null : new Task(project, element)).GetEnumerator();
		}

		private IEnumerable<XElement> Rows()
		{
			// The project summary task, ID 0, is not one of the tasks.
			return project.Items("Task").Where(element => (string)element.Element(Project.Ns + "ID") != "0");
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class Task
	{
		private readonly Project project;

		internal Task(Project project, XElement element)
		{
			this.project = project;
			Element = element;
		}

		internal XElement Element { get; }

		public int ID => Number("ID");
		public string Name { get => Text("Name"); set => Element.SetElementValue(Project.Ns + "Name", value); }
		public int Priority => Number("Priority");
		public object Start { get => Text("Start"); set => Element.SetElementValue(Project.Ns + "Start", value); }
		public object Finish { get => Text("Finish"); set => Element.SetElementValue(Project.Ns + "Finish", value); }
		public string WBS => Text("WBS");
		public int OutlineLevel { get => Number("OutlineLevel"); set => Element.SetElementValue(Project.Ns + "OutlineLevel", value); }
		public int PercentComplete => Number("PercentComplete");
		public string ActualFinish => Text("ActualFinish");
		public string Notes { get => Text("Notes"); set => Element.SetElementValue(Project.Ns + "Notes", value); }

		/// <summary>
		/// The names of the resources that the document's assignments give this task.
		/// </summary>
		public string ResourceNames => string.Join(",", project.Items("Assignment")
			.Where(assignment => (string)assignment.Element(Project.Ns + "TaskUID") == Text("UID"))
			.SelectMany(assignment => project.Items("Resource").Where(resource => (string)resource.Element(Project.Ns + "UID") == (string)assignment.Element(Project.Ns + "ResourceUID")))
			.Select(resource => (string)resource.Element(Project.Ns + "Name")));

		/// <summary>
		/// The tasks that this task's PredecessorLink elements name by UID.
		/// </summary>
		public IEnumerable<Task> PredecessorTasks => Element.Elements(Project.Ns + "PredecessorLink")
			.SelectMany(link => project.Tasks.Where(task => task != null && task.Text("UID") == (string)link.Element(Project.Ns + "PredecessorUID")));

		public void SetField(PjField field, string value)
		{
			Element.SetElementValue(Project.Ns + (field == PjField.pjTaskName ? "Name" : "Notes"), value);
		}

		private string Text(string name)
		{
			return (string)Element.Element(Project.Ns + name) ?? "";
		}

		private int Number(string name)
		{
			int number;
			int.TryParse(Text(name), out number);
			return number;
		}
	}
}
