/*
 * Drives a hidden Microsoft Project instance over COM to read a plan's tasks, build a four-task
 * sample plan, resave a file in .mpp form, and export a copy through a second instance. The state
 * field records whether a blank project has been opened. CreateNewProject opens one only while
 * state is Active and then sets it to Inactive. CloseProject closes the document, quits the
 * instance and sets state back to Active. ReadTasks, CreateSampleProject and OpenProjectAs call
 * CreateNewProject first and reach CloseProject either directly or through SaveProjectAs, while
 * ConvertToXml uses its own instance.
 */
namespace Automation
{
	using Microsoft.Office.Interop.MSProject;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Protection;
	using ProjectXml;
	using MeltaZa.Utils;
	using Licensing;
	using Export;

	internal class ProjectApplication
	{
		/// <summary>
		/// Created hidden in the constructor; every method except ConvertToXml works through this
		/// one instance.
		/// </summary>
		private ApplicationClass application = null;

		/// <summary>
		/// Starts as Active so the first CreateNewProject call opens a blank project.
		/// </summary>
		private ProtectionState state = ProtectionState.Active;

		public ProjectApplication()
		{
			application = new ApplicationClass();
			application.Visible = false;
		}
		public ProtectionState State
		{
			get
			{
				return state;
			}
		}
		/// <summary>
		/// Calling this again before CloseProject does nothing, because state is already Inactive.
		/// </summary>
		public void CreateNewProject()
		{
			if (state == ProtectionState.Active)
			{
				application.FileNew(Type.Missing, Type.Missing, false, false);
				state = ProtectionState.Inactive;
			}
		}
		/// <summary>
		/// A missing file returns an empty list without starting a project. Otherwise the file is
		/// opened read-only without merging, every task of every open project becomes one Wbs, and
		/// the instance is closed on both the success and failure paths.
		/// </summary>
		public List<Wbs> ReadTasks(string fileName)
		{
			List<Wbs> tasks = new List<Wbs>();
			try
			{
				if (!System.IO.File.Exists(fileName))
				{
					return tasks;
				}
				CreateNewProject();
				application.FileOpen(fileName, true, PjMergeType.pjNoMerge, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, PjPoolOpen.pjPoolReadOnly, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
				foreach (Project project in application.Projects)
				{
					foreach (Task task in project.Tasks)
					{
						// A blank row in the plan is a null entry.
						if (task == null)
						{
							continue;
						}
						Wbs wbs = new Wbs();
						// The indent holds one copy of the decoded piece per outline level, so a
						// level-3 task gets three copies. It is used only in the console output,
						// not stored in the Wbs.
						string indent = "";
						int level = task.OutlineLevel;
						for (int i = 0; i < level; i++)
						{
							indent += ProtectionGuard.DecodeBase64("LQAtAA==");
						}
						wbs.TaskId = task.ID.ToString();
						wbs.TaskName = task.Name;
						wbs.Priority = task.Priority.ToString();
						// Start and Finish are shown with the current culture's short date
						// pattern, so the stored text depends on the machine's locale.
						wbs.StartTime = Convert.ToDateTime(task.Start).ToShortDateString();
						wbs.FinishTime = Convert.ToDateTime(task.Finish).ToShortDateString();
						wbs.ResourceNames = task.ResourceNames;
						wbs.WBS = task.WBS;
						wbs.OutlineLevel = task.OutlineLevel.ToString();
						wbs.PercentComplete = task.PercentComplete.ToString() + ProtectionGuard.DecodeBase64("JQA=");
						wbs.ActualFinish = task.ActualFinish.ToString();
						wbs.Notes = task.Notes;
						foreach (Task predecessor in task.PredecessorTasks)
						{
							// PredecessorTasks is null before the first predecessor, so only later
							// entries get a leading comma. Each entry is the predecessor's WBS, a
							// decoded separator, then its name.
							wbs.PredecessorTasks += (wbs.PredecessorTasks == null ? "" : ",") + predecessor.WBS + ProtectionGuard.DecodeBase64("OgA=") + predecessor.Name;
						}
						// The console block is diagnostic output only; it does not change the
						// returned list.
						Console.WriteLine(ProtectionGuard.DecodeBase64("LQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0A"));
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("+06hUkkARAA6AA==") + task.ID);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("+06hUg1U8Hk6AA==") + task.Name);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("GE9IUad+OgA=") + task.Priority);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("AF/LWfZl9JU6AA==") + Convert.ToDateTime(task.Start).ToShortDateString());
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("jFsQYvZl9JU6AA==") + Convert.ToDateTime(task.Finish).ToShortDateString());
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("RI2QbjoA") + task.ResourceNames);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("VwBCAFMA91M6AA==") + task.WBS);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("jFsQYn52BlLUazoA") + task.PercentComplete);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("L2YmVIxbEGI6AA==") + task.ActualFinish);
						Console.Out.Write(indent + ProtectionGuard.DecodeBase64("WGSBiQ==") + task.Notes);
						Console.Out.Write(ProtectionGuard.DecodeBase64("TVJuf/tOoVI=") + task.WBS + ProtectionGuard.DecodeBase64("OgA=") + task.Name);
						Console.WriteLine(ProtectionGuard.DecodeBase64("LQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0ALQAtAC0A"));
						tasks.Add(wbs);
					}
				}
			}
			catch (Exception ex)
			{
				// CloseProject below is not reached from here, so the instance is closed and quit
				// before the error goes on.
				tasks = new List<Wbs>();
				CloseProject();
				throw ex;
			}
			// On success the instance is closed and quit before the list is returned.
			CloseProject();
			return tasks;
		}

		/// <summary>
		/// Adds four tasks at positions 1 to 4, with the second and fourth at outline level 2.
		/// Their dates are parsed from decoded text with the current culture. The plan is saved
		/// under a name built from the current time, and SaveProjectAs also closes the instance.
		/// Any error propagates to the caller.
		/// </summary>
		public String CreateSampleProject()
		{
			String file = String.Empty;
			try
			{
				CreateNewProject();
				Project project = application.ActiveProject;
				Task task = null;
				task = project.Tasks.Add(ProtectionGuard.DecodeBase64("VABhAHMAawAxAA=="), 1);

				task.Start = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAxAA=="));
				task.Finish = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAxADgA"));

				task.SetField(PjField.pjTaskName, ProtectionGuard.DecodeBase64("VABhAHMAawAxAA=="));
				task = null;
				task = project.Tasks.Add(ProtectionGuard.DecodeBase64("VABhAHMAawAxAC0AMQA="), 2);
				task.Start = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQA4AA=="));
				task.Finish = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAyADgA"));
				task.OutlineLevel = 2;
				task.SetField(PjField.pjTaskNotes, ProtectionGuard.DecodeBase64("agBhAGMAawAsAHQAbwBtACwAcwBhAG0AdQBlAGwA"));
				task = null;
				task = project.Tasks.Add(ProtectionGuard.DecodeBase64("VABhAHMAawAyAA=="), 3);
				task.Start = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAxADEA"));
				task.Finish = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAxADgA"));
				task.SetField(PjField.pjTaskName, ProtectionGuard.DecodeBase64("VABhAHMAawAyAA=="));
				task.Notes = task.Notes + ProtectionGuard.DecodeBase64("2Y8vZktt1YtYZIGJLgAuAC4ALgA=");
				task.OutlineLevel = 1;

				task = null;
				task = project.Tasks.Add(ProtectionGuard.DecodeBase64("VABhAHMAawAyAC0AMQA="), 4);
				task.Start = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAxADgA"));
				task.Finish = DateTime.Parse(ProtectionGuard.DecodeBase64("MgAwADAAOAAtADgALQAyADgA"));
				task.OutlineLevel = 2;
				task.SetField(PjField.pjTaskNotes, ProtectionGuard.DecodeBase64("cwBhAG0AdQBlAGwA"));

				// A decoded format string is filled with DateTime.Now, formatted by a decoded
				// pattern, to produce the output path.
				file = string.Format(ProtectionGuard.DecodeBase64("YwA6AFwAewAwAH0ALgBtAHAAcAA="), DateTime.Now.ToString(ProtectionGuard.DecodeBase64("eQB5AHkAeQBNAE0AZABkAGgAaABtAG0AcwBzAA==")));
				SaveProjectAs(file);
			}
			catch (Exception ex)
			{
				file = string.Empty;
				throw ex;
			}

			return file;
		}

		/// <summary>
		/// Opens openFileName read-only and resaves it in .mpp form under saveFileName, returning
		/// that name unchanged. On failure the instance is closed before the error propagates.
		/// </summary>
		public String OpenProjectAs(String saveFileName, String openFileName)
		{
			object readOnly = true;
			try
			{
				CreateNewProject();
				application.FileOpen(openFileName, readOnly, PjMergeType.pjNoMerge, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, PjPoolOpen.pjPoolReadOnly, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
				SaveProjectAs(saveFileName);
			}
			catch (Exception ex)
			{
				CloseProject();
				throw ex;
			}
			return saveFileName;
		}

		/// <summary>
		/// Uses a separate hidden instance, so the shared application and state are untouched. The
		/// output goes next to the source under a new GUID name, so each call writes a distinct
		/// file, and the caller owns that file.
		/// </summary>
		public String ConvertToXml(String fileName)
		{
			String directory = Path.GetDirectoryName(fileName) + ProtectionGuard.DecodeBase64("XAA=");
			String xmlFile = directory + Guid.NewGuid().ToString() + ProtectionGuard.DecodeBase64("LgB4AG0AbAA=");
			ApplicationClass converter = null;
			try
			{
				converter = new ApplicationClass();
				converter.Visible = false;
				converter.FileOpen(fileName, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, PjPoolOpen.pjPoolReadOnly, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
				// The tenth FileSaveAs argument is a decoded format identifier string passed
				// together with pjMPP.
				converter.FileSaveAs(xmlFile, PjFileFormat.pjMPP, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, ProtectionGuard.DecodeBase64("TQBTAFAAcgBvAGoAZQBjAHQALgBYAE0ATAA="), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Closing without saving means only the copy written by FileSaveAs exists. A close
				// that fails, as after a failed open, neither hides the first error nor skips Quit.
				try
				{
					converter?.FileClose(PjSaveType.pjDoNotSave, false);
				}
				catch
				{
				}
				// Quit runs even when the close above failed.
				converter?.Quit(PjSaveType.pjDoNotSave);
				try
				{
					Marshal.ReleaseComObject(converter);
				}
				catch
				{
				}
				finally
				{
					converter = null;
				}
				// Forces a collection and waits for finalizers so the released COM wrappers are
				// finalized now rather than at some later collection.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			return xmlFile;
		}

		/// <summary>
		/// Also closes and quits the instance, so after this call the project can no longer be used
		/// and state is Active again.
		/// </summary>
		public void SaveProjectAs(String fileName)
		{
			application.FileSaveAs(fileName, PjFileFormat.pjMPP, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			CloseProject();
		}

		/// <summary>
		/// The null check only guards the field; the document is closed and the instance quit
		/// without saving.
		/// </summary>
		public void CloseProject()
		{
			if (application != null)
			{
				application.DocClose();
				application.Quit(PjSaveType.pjDoNotSave);
				state = ProtectionState.Active;
			}
		}
		/// <summary>
		/// Drops the COM reference held by the field, then forces a collection so the wrapper is
		/// finalized promptly.
		/// </summary>
		public void ReleaseApplication()
		{
			ReleaseComObject(application);
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		/// <summary>
		/// Errors from the release are swallowed so ReleaseApplication still reaches its collection
		/// step.
		/// </summary>
		private void ReleaseComObject(object comObject)
		{
			try
			{
				Marshal.ReleaseComObject(comObject);
			}
			catch
			{
			}
			finally
			{
				comObject = null;
			}
		}
	}
}
