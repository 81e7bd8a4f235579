/*
 * Plain data for one template version; FileSize is an int, so it holds sizes up to 2,147,483,647
 * bytes.
 */
using System;

namespace VALVINOR.Master.Templates
{
	public class TemplateVersionInfo : ITemplateVersionInfo
	{
		#region Public Properties

		public int Id { get; set; }

		public Version Version { get; set; }

		public int FileSize { get; set; }

		public bool IsActual { get; set; }

		public string FileName { get; set; }

		public string Description { get; set; }

		#endregion Public Properties
	}
}
