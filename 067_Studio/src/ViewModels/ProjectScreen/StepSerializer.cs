using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using VALVINOR.Core;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Steps as XML (the script file's DataContract form): the clipboard format and the undo snapshots.</summary>
	public static class StepSerializer
	{
		public const string ClipboardFormat = "EVVIVIO.Steps";

		private static DataContractSerializer Serializer => new(typeof(List<AbstractStep>), ActivityManager.SerializableTypes);

		public static string Serialize(IEnumerable<AbstractStep> steps)
		{
			using var writer = new StringWriter();
			using (var xml = XmlWriter.Create(writer))
				Serializer.WriteObject(xml, steps.ToList());
			return writer.ToString();
		}

		/// <summary>Fresh copies of the serialized steps, with new ids (they can sit beside their originals).</summary>
		public static AbstractStep[] Deserialize(string text, bool newIds = true)
		{
			using var reader = XmlReader.Create(new StringReader(text));
			var steps = ((List<AbstractStep>)Serializer.ReadObject(reader)!).ToArray();
			if (newIds)
				foreach (var step in steps)
					step.UpdateId(true);
			return steps;
		}
	}
}
