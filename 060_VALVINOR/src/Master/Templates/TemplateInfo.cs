/*
 * Template metadata with its list of versions, filled by Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Immutable;
using Core.Master.Projects;
using VALVINOR.Master.Projects;

namespace VALVINOR.Master.Templates
{
	public class TemplateInfo : ITemplateInfo
	{
		#region Public Properties

		public int Id { get; set; }

		public string Name { get; set; }

		public int ActiveVersionId { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Json.NET cannot build the interface element type by itself, so each element goes through
		/// ConcreteConverter with TemplateVersionInfo.
		/// </summary>
		[JsonProperty(ItemConverterType = typeof(ConcreteConverter<TemplateVersionInfo>))]
		public ImmutableArray<ITemplateVersionInfo> TemplateVersions { get; set; }

		#endregion Public Properties

		#region Object

		/// <summary>
		/// String conversion yields Name, which is null when unset.
		/// </summary>
		public override string ToString() => Name;

		#endregion Object
	}
}
