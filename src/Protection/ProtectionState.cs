namespace Protection
{
	/// <summary>
	/// Whether a ProjectApplication may start a new document (Active) or has one started (Inactive).
	/// </summary>
	public enum ProtectionState
	{
		Active,
		Inactive
	}
}
