/*
 * Fetches a stored entry from the global Master connection, by Id or by Key, and exposes it only
 * as a SecureString in Value. The entry is read through the credential lookup calls. The raw
 * string returned is handed to a NetworkCredential, whose SecurePassword gives the SecureString
 * form. GetRepresentation handles the same two options as Execute and reuses the GetData display
 * texts.
 */
using System;
using System.Net;
using System.Security;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

namespace Activities.Master.Data
{
	/// <summary>
	/// Activity to retrieve data from Master DB in a secure manner for handling sensitive data like credentials.
	/// </summary>
	[LocalizableScreenName("GetDataAsSecureString_ScreenName", typeof(Properties.Resources))]
	[LocalizableDescription("GetDataAsSecureString_Description", typeof(Properties.Resources))]
	[PathIndex(20, 10, 20)]
	public class GetDataAsSecureString : DataActivityBase
	{
		/// <summary>
		/// Gets or sets the value retrieved from Master.
		/// </summary>
		[LocalizableScreenName("GetDataAsSecureString_Value_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("GetDataAsSecureString_Value_Description", typeof(Properties.Resources))]
		[IsOut(true, false)]
		public SecureString? Value { get; set; }

		/// <summary>
		/// Both lookups block on Result. Any option id other than ById or ByKey, including null,
		/// matches no case and throws. That check comes after the connection check.
		/// </summary>
		public override void Execute(int? optionID)
		{
			var connection = MasterConnection.GlobalConnection;
			if (connection is null)
			{
				throw new NotConnectedToMasterException();
			}

			// Each case that does not throw assigns this before it is converted below.
			string? result;

			switch (optionID)
			{
				case (int) DataActivityOptions.ById:
					result = connection.GetCredentialByIdAsync(Id, CancellationToken).Result;
					break;

				case (int) DataActivityOptions.ByKey:
					result = connection.GetCredentialByKeyAsync(Key!, CancellationToken).Result;
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}

			// The NetworkCredential, built with an empty user name, serves only as a converter:
			// its SecurePassword property turns the plain result into a SecureString.
			Value = new NetworkCredential(string.Empty, result).SecurePassword;

		}

		/// <summary>
		/// The two options map to the same resource texts that GetData uses.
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
