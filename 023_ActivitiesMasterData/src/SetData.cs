/*
 * Writes Value to the global Master connection under the numeric Id or the string Key, as the
 * option id chooses. Execute waits for the async write to finish. GetRepresentation maps the same
 * two options to their own display texts, and any other id throws ArgumentOutOfRangeException in
 * both methods.
 */
using System;
using System.Security;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Data;

namespace Activities.Master.Data
{
	/// <summary>
	/// Activity to update Master DB data.
	/// </summary>
	[LocalizableScreenName("SetData_ScreenName", typeof(Properties.Resources))]
	[LocalizableDescription("SetData_Description", typeof(Properties.Resources))]
	[PathIndex(20, 10, 40)]
	public class SetData : DataActivityBase
	{
		/// <summary>
		/// Gets or sets the value to send Master to update.
		/// </summary>
		[LocalizableScreenName("SetData_Value_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("SetData_Value_Description", typeof(Properties.Resources))]
		[IsRequired(true)]
		public string? Value { get; set; }

		/// <summary>
		/// Wait blocks until the write task ends. A failed or cancelled write is rethrown as an
		/// AggregateException, so the activity fails instead of carrying on.
		/// </summary>
		public override void Execute(int? optionID)
		{
			var connection = MasterConnection.GlobalConnection;
			if (connection is null)
			{
				throw new NotConnectedToMasterException();
			}

			// The option decides whether the inherited Id or Key addresses the entry; the other
			// property is not read.
			switch (optionID)
			{
				case (int) DataActivityOptions.ById:
					connection.SetValueByIdAsync(Id, Value!, CancellationToken).Wait();
					return;
				case (int) DataActivityOptions.ByKey:
					connection.SetValueByKeyAsync(Key!, Value!, CancellationToken).Wait();
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}
		}

		/// <summary>
		/// Uses the SetData texts rather than the GetData ones, so a read and a write on the same
		/// entry are described differently.
		/// </summary>
		public override string GetRepresentation(int? optionID)
		{
			switch (optionID)
			{
				case (int)DataActivityOptions.ById:
					return Activities.Master.Data.Properties.Resources.SetData_Representation_Option0;

				case (int)DataActivityOptions.ByKey:
					return Activities.Master.Data.Properties.Resources.SetData_Representation_Option1;

				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}
		}
	}
}
