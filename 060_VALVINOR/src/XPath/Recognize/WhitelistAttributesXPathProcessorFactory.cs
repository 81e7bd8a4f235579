/*
 * Filters XPath node attributes against a whitelist: each enabled attribute whose name is not
 * allowed for its node is switched off. The factory builds the processor once and caches it,
 * reading a JSON rule file from local application data when a feature flag is on; otherwise, or
 * when the file is absent, empty or fails to load, it falls back to a rule holding only the
 * subclass's default attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using CodeContractor.FeatureManagement;
using Newtonsoft.Json;
using EVVIVIO.FeatureFlags;

namespace VALVINOR.XPath.Recognize
{
	[DataContract]
	public class RuleForXPathNodes
	{
		[IgnoreDataMember]
		public static string DefaultNodeName => "DefaultNodes";

		[IgnoreDataMember]
		public static string AllNodeName => "All";

		/// <summary>
		/// Keys are node names plus the special DefaultNodes and All keys; values are the permitted
		/// attribute names.
		/// </summary>
		[DataMember]
		public Dictionary<string, IEnumerable<string>> ActiveAttributesOnNodes { get; set; } = new Dictionary<string, IEnumerable<string>>();

		/// <summary>
		/// Used by the JSON deserializer, which is configured to allow non-public default
		/// constructors.
		/// </summary>
		private RuleForXPathNodes()
		{

		}

		public RuleForXPathNodes(IEnumerable<string> attributeNames)
		{
			ActiveAttributesOnNodes.Add(DefaultNodeName, attributeNames);
		}
	}

	public sealed class WhitelistAttributesXPathProcessor : IXPathProcessor
	{
		private readonly RuleForXPathNodes _ruleForXPathNodes;

		public WhitelistAttributesXPathProcessor(RuleForXPathNodes ruleForXPathNodes)
		{
			_ruleForXPathNodes = ruleForXPathNodes;
		}

		public void ProcessXPath(XPathSettings xpathSettings)
		{
			// Every rule must carry the default list; the factory adds it after deserializing.
			if (!_ruleForXPathNodes.ActiveAttributesOnNodes.TryGetValue(RuleForXPathNodes.DefaultNodeName, out var defaultAttributes))
			{
				throw new ArgumentNullException(RuleForXPathNodes.DefaultNodeName);
			}

			// With only the default entry there are no node-specific rules, so every node gets the
			// default list.
			if (_ruleForXPathNodes.ActiveAttributesOnNodes.Count == 1)
			{
				foreach (var node in xpathSettings.Nodes)
				{
					CheckByUserRule(defaultAttributes, node);
				}

				return;
			}

			foreach (var node in xpathSettings.Nodes)
			{
				_ruleForXPathNodes.ActiveAttributesOnNodes.TryGetValue(RuleForXPathNodes.AllNodeName, out var attributesForAll);

				// Precedence: a node-name entry, extended by the All list when present; else the
				// All list alone; else the defaults. Rules {div: [id], All: [class]} leave id and
				// class enabled on a div node.
				if (_ruleForXPathNodes.ActiveAttributesOnNodes.TryGetValue(node.Name, out var nodeAttributes))
				{
					nodeAttributes = attributesForAll == null ? nodeAttributes : nodeAttributes.Concat(attributesForAll);

					CheckByUserRule(nodeAttributes, node);
				}
				else if (attributesForAll != null)
				{
					CheckByUserRule(attributesForAll, node);
				}
				else
				{
					CheckByUserRule(defaultAttributes, node);
				}
			}
		}

		private void CheckByUserRule(IEnumerable<string> collectionToCheck, XPathNode node)
		{
			// Name matching ignores case; attributes already disabled stay untouched, and nothing
			// is re-enabled.
			foreach (var attr in node.Attributes.Where(attr => attr.IsEnabled && !collectionToCheck.Contains(attr.Name,
				StringComparer.InvariantCultureIgnoreCase)))
			{
				attr.IsEnabled = false;
			}
		}
	}

	public abstract class WhitelistAttributesXPathProcessorFactory : IXPathProcessorFactory
	{
		private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings()
		{
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
		};

		/// <summary>
		/// Settings files are looked up under the local application data folder, in EVVIVIO\EVVIVIO Studio.
		/// </summary>
		private readonly string _pathToAppDataStudioPath = Path.Combine(
			Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"EVVIVIO"),
			"EVVIVIO Studio");

		private WhitelistAttributesXPathProcessor _whitelistAttributesXPath;

		protected abstract string GetSettingsJsonName();

		protected abstract IEnumerable<string> EnumerateDefaultAttributes();

		public IXPathProcessor CreateXPathProcessor()
		{
			// Once any processor exists, including the fallback, later calls return it without
			// checking the flag or file again.
			if (_whitelistAttributesXPath != null)
			{
				return _whitelistAttributesXPath;
			}

			if (!RpaFeatureManager.Default.IsEnabled(Features.WhitelistAttributesFilterXPathConfig))
			{
				return GetXPathProcessorWithDefaultRule();
			}

			var pathToAppDataStudioSettingsPath = Path.Combine(_pathToAppDataStudioPath, GetSettingsJsonName());
			var jsonText = ReadJson(pathToAppDataStudioSettingsPath);

			if (string.IsNullOrEmpty(jsonText))
			{
				return GetXPathProcessorWithDefaultRule();
			}

			try
			{
				// A JSON null literal gives a null result, and the exception on the next line is
				// caught below, so it also falls back.
				var result = JsonConvert.DeserializeObject<RuleForXPathNodes>(
					jsonText, _settings);

				// Add throws if the file already defines DefaultNodes, which also lands in the
				// fallback.
				result.ActiveAttributesOnNodes.Add(RuleForXPathNodes.DefaultNodeName, EnumerateDefaultAttributes());

				_whitelistAttributesXPath = new WhitelistAttributesXPathProcessor(result);

				return _whitelistAttributesXPath;
			}
			catch
			{
				return GetXPathProcessorWithDefaultRule();
			}
		}

		private IXPathProcessor GetXPathProcessorWithDefaultRule()
		{
			var defaultResults = new RuleForXPathNodes(EnumerateDefaultAttributes());
			_whitelistAttributesXPath = new WhitelistAttributesXPathProcessor(
				defaultResults);

			return _whitelistAttributesXPath;
		}

		private string ReadJson(string path)
		{
			// A missing or unreadable file yields an empty string, which the caller treats as no
			// configuration.
			if (!File.Exists(path))
			{
				return string.Empty;
			}

			try
			{
				return File.ReadAllText(path);
			}
			catch
			{
				return string.Empty;
			}
		}
	}
}
