/*
 * Reads one value from the global Master connection and stores it in Value. The option id picks
 * the lookup: ById uses the numeric Id and ByKey uses the string Key. Execute and
 * GetRepresentation switch on the same two ids, and both throw ArgumentOutOfRangeException for any
 * other id, including null.
 */
using System;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

namespace Activities.Master.Data
{
	/// <summary>
	/// Activity to retrieve data from Master DB.
	/// </summary>
	[LocalizableScreenName("GetData_ScreenName", typeof(Properties.Resources))]
	[LocalizableDescription("GetData_Description", typeof(Properties.Resources))]
	[PathIndex(20, 10, 10)]
	public class GetData : DataActivityBase
	{
		/// <summary>
		/// Gets or sets the value retrieved from Master.
		/// </summary>
		[LocalizableScreenName("GetData_Value_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("GetData_Value_Description", typeof(Properties.Resources))]
		[IsOut(true, false)]
		public string? Value { get; set; }

		/// <summary>
		/// Blocks on the async Master call through Result, so the activity finishes only once the
		/// value has arrived. A faulted or cancelled task surfaces here as an AggregateException,
		/// not as the inner exception.
		/// </summary>
		public override void Execute(int? optionID)
		{
			// The shared static connection is read once, so the null check and the call below use
			// the same instance.
			var connection = MasterConnection.GlobalConnection;
			if (connection is null)
			{
				throw new NotConnectedToMasterException();
			}

			switch (optionID)
			{
				case (int)DataActivityOptions.ById:
					Value = connection.GetValueByIdAsync(Id, CancellationToken).Result;
					return;

				case (int)DataActivityOptions.ByKey:
					Value = connection.GetValueByKeyAsync(Key!, CancellationToken).Result;
					return;

				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}
		}

		/// <summary>
		/// Returns the localized text for the chosen option. Only the ById and ByKey ids are
		/// recognised here.
		/// </summary>
		public override string GetRepresentation(int? optionID)
		{
			switch (optionID)
			{
				case (int)DataActivityOptions.ById:
					return Activities.Master.Data.Properties.Resources.GetData_Representation_Option0;

				case (int)DataActivityOptions.ByKey:
					return Activities.Master.Data.Properties.Resources.GetData_Representation_Option1;

				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}
		}
	}
}
