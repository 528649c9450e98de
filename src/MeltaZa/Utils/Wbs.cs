namespace MeltaZa.Utils
{
	/// <summary>
	/// One task of a project file, as ProjectApplication.ReadTasks reads it.
	/// </summary>
	public class Wbs
	{
		public string TaskId { get; set; }
		public string TaskName { get; set; }
		public string Priority { get; set; }
		public string StartTime { get; set; }
		public string FinishTime { get; set; }
		public string ResourceNames { get; set; }
		public string WBS { get; set; }
		public string OutlineLevel { get; set; }
		public string PercentComplete { get; set; }
		public string ActualFinish { get; set; }
		public string Notes { get; set; }
		public string PredecessorTasks { get; set; }
	}
}
