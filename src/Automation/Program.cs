namespace Automation
{
	using MeltaZa.Utils;

	internal static class Program
	{
		/// <summary>
		/// Lists the tasks of args[0], or of the sample project built when no file is given, and with
		/// a second argument converts the file to it.
		/// </summary>
		internal static void Main(string[] args)
		{
			ProjectApplication application = new ProjectApplication();
			string file = args.Length > 0 ? args[0] : new ProjectApplication().CreateSampleProject();
			application.ReadTasks(file);
			if (args.Length > 1)
			{
				MSProject.Write(args[1], MSProject.Read(file));
			}
			application.ReleaseApplication();
		}
	}
}
