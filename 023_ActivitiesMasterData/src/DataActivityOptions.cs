namespace Activities.Master.Data
{
	/// <summary>
	/// The option numbers of the data activities, in the order of their option lists: the data by
	/// API id or key, then (credential activities only) the credential by API id or key.
	/// </summary>
	public enum DataActivityOptions
	{
		ById,
		ByKey,
		ById2,
		ByKey2,
	}
}
