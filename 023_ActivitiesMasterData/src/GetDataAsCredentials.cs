using System;
using System.Net;
using System.Security;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using Newtonsoft.Json;

namespace Activities.Master.Data
{
	/// <summary>
	/// Activity to retrieve data from Master DB in a secure manner for handling sensitive data like credentials.
	/// </summary>
	[LocalizableScreenName("GetDataAsCredentials_ScreenName", typeof(Properties.Resources))]
	[LocalizableOptionList(typeof(Properties.Resources), "GetDataAsCredentials_Option0", "GetDataAsCredentials_Option1", "DataActivityBase_Option2", "DataActivityBase_Option3")]
	[LocalizableOptionsDescriptions(typeof(Properties.Resources), "GetDataAsCredentials_Option0_Description", "GetDataAsCredentials_Option1_Description", "DataActivityBase_Option2_Description", "DataActivityBase_Option3_Description")]
	[LocalizableDescription("GetDataAsCredentials_Description", typeof(Properties.Resources))]
	[PathIndex(20, 10, 30)]
	public class GetDataAsCredentials : DataActivityBase
	{
		/// <summary>
		/// Gets or sets the ID of the data to retrieve.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Id_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Id_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ById, (int)DataActivityOptions.ById2)]
		[IsRequired(true)]
		public new int Id { get; set; }

		/// <summary>
		/// Gets or sets the Key of the data to retrieve.
		/// </summary>
		[LocalizableScreenName("DataActivityBase_Key_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("DataActivityBase_Key_Description", typeof(Properties.Resources))]
		[Options((int)DataActivityOptions.ByKey, (int)DataActivityOptions.ByKey2)]
		[IsRequired(true)]
		public new string Key { get; set; }

		/// <summary>
		/// Gets or sets the login value retrieved from Master.
		/// </summary>
		[LocalizableScreenName("GetDataAsCredentials_Login_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("GetDataAsCredentials_Login_Description", typeof(Properties.Resources))]
		[IsOut(true, false)]
		[Options((int) DataActivityOptions.ById, (int) DataActivityOptions.ByKey)]
		public SecureString? Login { get; set; }

		/// <summary>
		/// Gets or sets the login value retrieved from Master.
		/// </summary>
		[LocalizableScreenName("GetDataAsCredentials_LoginNonSecure_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("GetDataAsCredentials_LoginNonSecure_Description", typeof(Properties.Resources))]
		[IsOut(true, false)]
		[Options((int) DataActivityOptions.ById2, (int) DataActivityOptions.ByKey2)]
		public string? LoginNonSecure { get; set; }

		/// <summary>
		/// Gets or sets the password value retrieved from Master.
		/// </summary>
		[LocalizableScreenName("GetDataAsCredentials_Password_ScreenName", typeof(Properties.Resources))]
		[LocalizableDescription("GetDataAsCredentials_Password_Description", typeof(Properties.Resources))]
		[IsOut(true, false)]
		public SecureString? Password { get; set; }

		/// <summary>
		/// Options ById and ByKey return the login as a SecureString in Login. ById2 and ByKey2
		/// return it as plain text in LoginNonSecure. All four always fill Password.
		/// </summary>
		public override void Execute(int? optionID)
		{
			var connection = MasterConnection.GlobalConnection;
			if (connection is null)
			{
				throw new NotConnectedToMasterException();
			}

			string result;

			// Any AggregateException from the blocking call becomes DataElementNotFoundException,
			// so a timeout, cancellation or network failure looks the same as a missing entry.
			try
			{
				if (IsById(optionID))
				{
					result = connection.GetCredentialByIdAsync(Id, CancellationToken).Result;
				}
				else if (IsByKey(optionID))
				{
					result = connection.GetCredentialByKeyAsync(Key!, CancellationToken).Result;
				}
				else
				{
					// This throw is inside the try, but it is not an AggregateException, so the
					// catch below does not turn it into DataElementNotFoundException.
					throw new ArgumentOutOfRangeException(nameof(optionID));
				}
			}
			catch (AggregateException)
			{
				throw new DataElementNotFoundException();
			}

			// deserialize the value
			var obj = JsonConvert.DeserializeObject<AuthCredentialModel>(result);
			// DeserializeObject returns null for JSON "null" or empty input, so such a payload is
			// reported as a missing entry.
			if (obj is null)
			{
				throw new DataElementNotFoundException();
			}

			// wrap the values in a System.Net.NetworkCredential and retrieve the value only as a SecureString
			if (optionID is (int) DataActivityOptions.ById or (int) DataActivityOptions.ByKey)
			{
				// NetworkCredential is used only to turn a plain string into a SecureString. Its
				// user name is left empty and never read.
				Login = new System.Net.NetworkCredential(string.Empty, obj.Login).SecurePassword;
			}
			else
			{
				// On the credential options Login is not assigned. It keeps whatever value it held
				// before, and likewise LoginNonSecure on the other options.
				LoginNonSecure = obj.Login;
			}
			Password = new System.Net.NetworkCredential(string.Empty, obj.Password).SecurePassword;
		}

		public override string GetRepresentation(int? optionID)
		{
			if (IsById(optionID))
			{
				return Activities.Master.Data.Properties.Resources.GetData_Representation_Option0;
			}

			if (IsByKey(optionID))
			{
				return Activities.Master.Data.Properties.Resources.GetData_Representation_Option1;
			}

			throw new ArgumentOutOfRangeException(nameof(optionID));
		}

		/// <summary>
		/// ById2 shares the Id lookup with ById. The options differ only in which login output is
		/// filled.
		/// </summary>
		public bool IsById(int? optionID) => optionID is (int)DataActivityOptions.ById or (int)DataActivityOptions.ById2;

		public bool IsByKey(int? optionID) => optionID is (int)DataActivityOptions.ByKey or (int)DataActivityOptions.ByKey2;
	}

	/// <summary>
	/// JSON shape of a stored credential, holding a login and a password. Either field may be
	/// absent, in which case it comes back null.
	/// </summary>
	internal class AuthCredentialModel
	{
		public string? Login { get; set; }

		public string? Password { get; set; }
	}
}
