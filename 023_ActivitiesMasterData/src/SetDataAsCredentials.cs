/*
 * Stores a login and password pair in Master as one JSON string, with the data type
 * Credential2Step, addressed by Id or by Key. Four option ids are accepted. ById and ByKey take
 * the login as a SecureString, while ById2 and ByKey2 take it as plain text in LoginNonSecure; the
 * password is a SecureString in all four. The Id and Key properties hide the base ones so that
 * their Options attributes can list both variants of each lookup. Execute builds the JSON first
 * and then picks the update call by lookup kind.
 */
using System;
using System.Net;
using System.Security;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using VALVINOR.Master.Data;
using VALVINOR.Master.Exceptions;
using Newtonsoft.Json;

namespace Activities.Master.Data
{
	/// <summary>
	/// Activity to update Master DB data in a secure manner for handling sensitive data like credentials.
	/// </summary>
	[LocalizableScreenName("SetDataAsCredentials_ScreenName", typeof(Properties.Resources))]
	[LocalizableDescription("SetDataAsCredentials_Description", typeof(Properties.Resources))]
	[LocalizableOptionList(typeof(Properties.Resources), "SetDataAsCredentials_Option0", "SetDataAsCredentials_Option1", "SetDataAsCredentials_Option2", "SetDataAsCredentials_Option3")]
	[LocalizableOptionsDescriptions(typeof(Properties.Resources), "SetDataAsCredentials_Option0_Description", "SetDataAsCredentials_Option1_Description", "SetDataAsCredentials_Option2_Description", "SetDataAsCredentials_Option3_Description")]
	[PathIndex(20, 10, 50)]
	public class SetDataAsCredentials : DataActivityBase
	{
		/// <summary>
		/// Gets or sets the ID of the data to update.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Id_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Id_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ById, (int)DataActivityOptions.ById2)]
		[IsRequired(true)]
		public new int Id { get; set; }

		/// <summary>
		/// Gets or sets the Key of the data to update.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Key_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Key_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ByKey, (int)DataActivityOptions.ByKey2)]
		[IsRequired(true)]
		public new string Key { get; set; }

		/// <summary>
		/// Gets or sets the login value to pair with the password to send Master.
		/// </summary>
		[LocalizableScreenName("SetDataAsCredentials_LoginSecure_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("SetDataAsCredentials_LoginSecure_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ById, (int)DataActivityOptions.ByKey)]
		[IsRequired(true)]
		public SecureString? Login { get; set; }

		/// <summary>
		/// Gets or sets the login value to pair with the password to send Master.
		/// </summary>
		[LocalizableScreenName("SetDataAsCredentials_LoginNonSecure_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("SetDataAsCredentials_LoginNonSecure_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ById2, (int)DataActivityOptions.ByKey2)]
		[IsRequired(true)]
		public string? LoginNonSecure { get; set; }

		/// <summary>
		/// Gets or sets the password value to send Master to update.
		/// </summary>
		[LocalizableScreenName("SetDataAsCredentials_Password_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("SetDataAsCredentials_Password_Description", typeof(Properties.Resources))]
		[IsRequired(true)]
		public SecureString? Password { get; set; }

		/// <summary>
		/// Id and Key here resolve to the hiding properties of this class, not the base ones. That
		/// way, values bound under any of the four options reach the calls.
		/// </summary>
		public override void Execute(int? optionID)
		{
			// Fails before any secret is turned back into plain text when no global connection
			// exists.
			var connection = MasterConnection.GlobalConnection ?? throw new NotConnectedToMasterException();

			// Builds the JSON text by hand. JsonConvert.ToString quotes and escapes each value, so
			// a login user1 with password p"w becomes {"login":"user1","password":"p\"w"}. The
			// SecureString login is read only for ById and ByKey; every other id uses
			// LoginNonSecure. NetworkCredential.Password turns each SecureString back into plain
			// text. Because this runs before the switch, an unknown option id still reads
			// LoginNonSecure and Password before it throws.
			string combinedString = $"{{\"login\":{JsonConvert.ToString(optionID is (int) DataActivityOptions.ById or (int) DataActivityOptions.ByKey ? new NetworkCredential(string.Empty, Login).Password : LoginNonSecure)},\"password\":{JsonConvert.ToString(new NetworkCredential(string.Empty, Password).Password)}}}";

			// Each pair of cases shares one call, so the secure and plain login variants differ
			// only in where the login came from.
			switch (optionID)
			{
				case (int) DataActivityOptions.ById:
				case (int) DataActivityOptions.ById2:
					connection.UpdateDataByIdAsync(Id, combinedString, type: DataType.Credential2Step,
						cancellationToken: CancellationToken).Wait();
					return;
				case (int) DataActivityOptions.ByKey:
				case (int) DataActivityOptions.ByKey2:
					// Lookup by Key goes through the update-or-create call, while lookup by Id
					// goes through the update call. Both wait on the task, so failures come back
					// as AggregateException.
					connection.UpdateOrCreateDataByKeyAsync(Key!, combinedString, type: DataType.Credential2Step,
						cancellationToken: CancellationToken).Wait();
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(optionID));
			}
		}

		/// <summary>
		/// Unlike the getter activities, each of the four options has its own text. Any other id,
		/// including null, throws ArgumentOutOfRangeException, matching Execute.
		/// </summary>
		public override string GetRepresentation(int? optionID) => optionID switch {
			(int) DataActivityOptions.ById => Activities.Master.Data.Properties.Resources.SetDataAsCredentials_Representation_Option0,
			(int) DataActivityOptions.ByKey => Activities.Master.Data.Properties.Resources.SetDataAsCredentials_Representation_Option1,
			(int) DataActivityOptions.ById2 => Activities.Master.Data.Properties.Resources.SetDataAsCredentials_Representation_Option2,
			(int) DataActivityOptions.ByKey2 => Activities.Master.Data.Properties.Resources.SetDataAsCredentials_Representation_Option3,
			_ => throw new ArgumentOutOfRangeException(nameof(optionID)),
		};
	}
}
