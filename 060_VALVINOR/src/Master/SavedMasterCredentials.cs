/*
 * Pairs a display name with a MasterCredentials object for storage; the private name field is
 * serialized under NameOfCredentials and change notification runs through its setter.
 */
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Master
{
	[DataContract]
	public class SavedMasterCredentials : PropertyChangedCatcher
	{
		#region Private Fields

		[DataMember(Name = "NameOfCredentials")]
		private string _nameOfCredentials;

		#endregion Private Fields

		#region Public Properties

		public string NameOfCredentials
		{
			get => _nameOfCredentials;
			set
			{
				if (SetProperty(ref _nameOfCredentials, value))
				{
					RaisePropertyChanged();
				}
			}
		}

		[DataMember]
		public MasterCredentials Credentials { get; set; }
		#endregion Public Properties

	}
}
