using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.Master.Data
{
	/// <summary>
	/// Base for data activities.
	/// </summary>
	[LocalizablePath("DataActivityBase_Path", typeof(Properties.Resources))]
	[LocalizableOptionList(typeof(Properties.Resources), "DataActivityBase_Option0", "DataActivityBase_Option1")]
	[LocalizableOptionsDescriptions(typeof(Properties.Resources), "DataActivityBase_Option0_Description", "DataActivityBase_Option1_Description")]
	[DefaultOption((int)DataActivityOptions.ByKey)]
	[Image(typeof(GetData), "Activities.Master.Data.Icons.data.png")]
	[PlatformCompatibility(PlatformCompatibilityTypes.Server, PlatformCompatibilityTypes.Development)]
	public abstract class DataActivityBase: Activity
	{
		/// <summary>
		/// Gets or sets the ID of the data to retrieve.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Id_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Id_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ById)]
		[IsRequired(true)]
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the Key of the data to retrieve.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Key_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Key_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ByKey)]
		[IsRequired(true)]
		public string Key { get; set; }
	}
}
