namespace Studio.Services.Models
{
	/// <summary>A package whose licence the user must accept before it is installed.</summary>
	public class NugetLicenseConfirmModel
	{
		public string PackageId { get; set; } = string.Empty;

		public Uri? LicenseUrl { get; set; }
	}
}
