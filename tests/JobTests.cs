/*
 * Tests that drive the program and its helpers against the project.xml copied beside the test
 * binaries, or against temporary files. Some tests read a file back through MSProject.Read, some
 * read it as tasks through ProjectApplication.ReadTasks, and one does a plain text write and read,
 * so each result is checked by a second path.
 */
namespace Tests
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Linq;
	using Automation;
	using MeltaZa.Utils;
	using Protection;
	using Xunit;

	public class JobTests
	{
		private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "project.xml");

		private static string[] Names(Hashtable project)
		{
			return ((ArrayList)project["Tasks"]).Cast<Hashtable>().Select(task => (string)task["Name"]).ToArray();
		}

		[Fact]
		public void StartConvertsTheFileWithItsTasks()
		{
			string output = Path.GetTempFileName();
			Program.Main(new[] { Sample, output });
			// The list read back has five names, two more than ReadTasks gives for the same
			// sample: a leading Sample and a null between Draft and Build.
			Assert.Equal(new[] { "Sample", "Design", "Draft", null, "Build" }, Names(MSProject.Read(output)));
		}

		[Fact]
		public void ReadTasksListsEachTaskBelowTheSummary()
		{
			var tasks = new ProjectApplication().ReadTasks(Sample);
			Assert.Equal(new[] { "Design", "Draft", "Build" }, tasks.Select(task => task.TaskName));
			Assert.Equal(new[] { "1", "2", "1" }, tasks.Select(task => task.OutlineLevel));
			Assert.Equal(new[] { "", "Alice", "" }, tasks.Select(task => task.ResourceNames));
			Assert.Null(tasks[0].PredecessorTasks);
			// The separator comes from the DecodeBase64 call and is not written out, so the
			// expected text follows whatever that call returns.
			string separator = Licensing.ProtectionGuard.DecodeBase64("OgA=");
			Assert.Equal("1" + separator + "Design,1.1" + separator + "Draft", tasks[2].PredecessorTasks);
		}

		[Fact]
		public void ReadTasksOfAMissingFileIsEmptyAndAFileThatFailsToOpenIsClosed()
		{
			// A file that does not exist yields an empty list rather than an exception.
			Assert.Empty(new ProjectApplication().ReadTasks(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));

			string corrupt = Path.GetTempFileName();
			MeltaZa.Utils.File.Write(corrupt, "not a project");
			ProjectApplication reader = new ProjectApplication();
			Assert.ThrowsAny<Exception>(() => reader.ReadTasks(corrupt));
			// Active after the throw means the document that the failed read started was closed
			// again.
			Assert.Equal(ProtectionState.Active, reader.State);
			ProjectApplication converter = new ProjectApplication();
			Assert.ThrowsAny<Exception>(() => converter.OpenProjectAs(Path.GetTempFileName(), corrupt));
			Assert.Equal(ProtectionState.Active, converter.State);
		}

		[Fact]
		public void WriteThenReadKeepsALongTaskListInOrder()
		{
			ArrayList tasks = new ArrayList();
			// Twenty tasks give two-digit IDs, so an order that compared them as text would put
			// "10" before "2" and fail the check at 444.
			for (int id = 1; id <= 20; id++)
			{
				tasks.Add(new Hashtable { { "ID", id.ToString() }, { "Name", "Task " + id } });
			}
			((Hashtable)tasks[1])["PredecessorLink"] = new ArrayList { new Hashtable { { "PredecessorUID", "1" } }, new Hashtable { { "PredecessorUID", "3" } } };
			string file = Path.GetTempFileName();

			// The second task's two PredecessorLink tables are written as two repeated elements,
			// and the reader must gather them back into one list.
			MSProject.Write(file, new Hashtable { { "Tasks", tasks } });
			Hashtable project = MSProject.Read(file);

			Assert.Equal(Enumerable.Range(1, 20).Select(id => "Task " + id), Names(project));
			ArrayList links = (ArrayList)((Hashtable)((ArrayList)project["Tasks"])[1])["PredecessorLink"];
			Assert.Equal(new[] { "1", "3" }, links.Cast<Hashtable>().Select(item => (string)item["PredecessorUID"]));
		}

		[Fact]
		public void FileWriteReplacesTheText()
		{
			string file = Path.GetTempFileName();
			// The second text is shorter, so writing it over the first without truncating would
			// leave "secondtext" instead of "second".
			MeltaZa.Utils.File.Write(file, "first text");
			MeltaZa.Utils.File.Write(file, "second");
			Assert.Equal("second", MeltaZa.Utils.File.Read(file));
		}
	}
}
