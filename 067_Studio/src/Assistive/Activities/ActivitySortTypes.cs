namespace Studio.Assistive.Activities
{
	public enum ActivitySortTypes
	{
		/// <summary>In the order the activities give (their PathIndex).</summary>
		Default,
		Alphabetical,
	}
}

namespace Studio.Assistive.RepresentationEngine.Enums
{
	/// <summary>The operating system the activity panel shows activities for (None: all).</summary>
	public enum OSType
	{
		None,
		Windows,
		Linux,
	}
}
