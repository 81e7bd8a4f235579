/*
 * One template file from JSON, where Key holds the name and Value the zipped bytes, read by
 * Json.NET from base64.
 */
using Newtonsoft.Json;

namespace VALVINOR.Master.Templates
{
	public class TemplateFileInfo : ITenplateFileInfo
	{
		#region Public Properties

		[JsonProperty("Key")]
		public string Name { get; set; } 

		[JsonProperty("Value")]
		public byte[] ZipCompressedContent { get; set; }

		#endregion Public Properties
	}
}
