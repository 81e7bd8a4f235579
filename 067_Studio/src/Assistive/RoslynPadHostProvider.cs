using System;
using Microsoft.CodeAnalysis;
using ObsaNex.Assemblies;
using RoslynPad.Roslyn;
using VALVINOR.Engine;

namespace Studio.Assistive
{
	/// <summary>The one Roslyn host the C# code editors open their documents in.</summary>
	public interface IRoslynPadHostProvider
	{
		IRoslynHost Host { get; }

		void CloseDocument(DocumentId documentId);
	}

	/// <summary>
	/// Builds the host on first use, from the references the script engine compiles against
	/// (IAssemblyLoadContextService) and the engine's default namespaces, so editor and engine see the same API.
	/// </summary>
	public class RoslynPadHostProvider : IRoslynPadHostProvider
	{
		private readonly Lazy<IRoslynHost> _host;

		public RoslynPadHostProvider(IAssemblyLoadContextService assemblyLoadContextService) =>
			_host = new Lazy<IRoslynHost>(() => new RoslynHost(assemblyLoadContextService.GetExecutableReferencesMetadata(), Coder.DefaultNamespaces));

		public IRoslynHost Host => _host.Value;

		/// <summary>Closing is a no-op until the host exists (nothing was opened then).</summary>
		public void CloseDocument(DocumentId documentId)
		{
			if (_host.IsValueCreated && documentId is not null)
				_host.Value.CloseDocument(documentId);
		}
	}
}
