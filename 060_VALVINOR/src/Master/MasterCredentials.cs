/*
 * Server credentials as a data contract: address, user name and encrypted password bytes are
 * serialized under the names server, username and password, while the raw password has no data
 * member and is ignored by Json.NET, so it stays in memory only.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using VALVINOR.Core;
using QLicense;

namespace VALVINOR.Master
{
	[DataContract]
	public sealed class MasterCredentials : PropertyChangedCatcher
	{
		#region Private Fields

		[DataMember(Name = "server")]
		public string ServerAddress { get; set; }

		[DataMember(Name = "username")]
		public string UserName { get; set; }

		[DataMember(Name = "password")]
		public byte[] EncryptedPassword { get; set; }

		private string _rawPassword;

		#endregion Private Fields

		[JsonIgnore]
		public string RawPassword
		{
			get => _rawPassword;
			set
			{
				if (SetProperty(ref _rawPassword, value))
				{
					RaisePropertyChanged();
				}
			}
		}
	}
}
