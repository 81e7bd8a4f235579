/*
 * Offers C# script assistance through Roslyn: completion items whose descriptions arrive as tasks,
 * the public overloads of the method call being typed at the cursor, and the reflection Type of a
 * script's first returned expression. Each call builds a fresh compilation or AdhocWorkspace
 * against MetadataReferences, which refreshes the reference cache on every read. All workspaces
 * share one lazily built MEF composition host. Expression types are turned from Roslyn symbols
 * into reflection-style name strings and resolved against loaded assemblies, with a per-argument
 * fallback for generics.
 */
using ObsaNex.Assemblies;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Splat;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Completion;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Recommendations;
using Microsoft.CodeAnalysis.Text;
using System.Text.RegularExpressions;

namespace CodeContractor.Completion
{
	public partial class RoslynCompletion
	{
		/// <summary>
		/// Built once on first use and shared by every AdhocWorkspace here; its parts are all types
		/// from Roslyn's default MEF host assemblies, which is where the workspace finds the
		/// completion and recommendation services. Lazy's default mode lets concurrent first calls
		/// build only one container.
		/// </summary>
		private static readonly Lazy<CompositionHost> _compositionHostLazy = new Lazy<CompositionHost>(() => {

			var parts = MefHostServices.DefaultAssemblies.SelectMany(x => x.GetTypes());
			var configuration = new ContainerConfiguration().WithParts(parts);
			return configuration.CreateContainer();
		});

		private static readonly Regex _parenthesisRegex = ParenthesisRegex();

		private static readonly Regex _methodNameRegex = MethodNameRegex();

		private readonly IAssemblyLoadContextService _assemblyLoadContextService;

		/// <summary>
		/// Static, so cache refreshes from all instances are serialized, not just those of one
		/// instance.
		/// </summary>
		private static readonly object _lock = new object();

		/// <summary>
		/// Creates a new instance of <see cref="RoslynCompletion"/>.
		/// </summary>
		public RoslynCompletion() : this(Locator.Current.GetService<IAssemblyLoadContextService>()!)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="RoslynCompletion"/>.
		/// </summary>
		public RoslynCompletion(IAssemblyLoadContextService assemblyLoadContextService)
		{
			// Also throws when the parameterless constructor's locator lookup finds no service,
			// since the ! there only silences the compiler.
			ArgumentNullException.ThrowIfNull(assemblyLoadContextService, nameof(assemblyLoadContextService));
			_assemblyLoadContextService = assemblyLoadContextService;
		}
	}

	public partial class RoslynCompletion
	{
		/// <summary>
		/// Get all the available metadata references.
		/// </summary>
		/// <returns>List of <see cref="MetadataReference"/>.</returns>
		internal IEnumerable<MetadataReference> MetadataReferences
		{
			// Every read refreshes the cache before fetching, so each call below sees newly loaded
			// assemblies but pays for a refresh; only the refresh is under the lock. A null
			// reference list yields an empty one.
			get
			{
				lock (_lock)
				{
					_assemblyLoadContextService?.RefreshReferenceCache();
				}

				var references = _assemblyLoadContextService?.GetExecutableReferencesMetadata();
				return references?.Select(x => x) ?? new List<MetadataReference>();
			}
		}

		/// <summary>
		/// Get data type of the given expression.
		/// </summary>
		/// <param name="code">The expression to execute.</param>
		/// <returns>Type of the result. <br />Returns null, if result is null.</returns>
		public Type? GetExpressionType(string code)
		{
			// Script parsing allows a top-level statement such as "return x;" with no method
			// around it.
			var tree = CSharpSyntaxTree.ParseText(code, new CSharpParseOptions(kind: SourceCodeKind.Script));
			var root = (CompilationUnitSyntax)tree.GetRoot();
			var compilation = CSharpCompilation.Create("some")
						.AddReferences(this.MetadataReferences)
						.AddSyntaxTrees(tree);

			// Obtain a Semantic Model
			var semanticModel = compilation.GetSemanticModel(tree);

			// find the first return statement and get its child type
			// so _this_ is a script-only answer. 

			var returnNode = root.DescendantNodes()
				.OfType<ReturnStatementSyntax>()
				.FirstOrDefault();

			if (returnNode == null)
			{
				return null;
			}

			Microsoft.CodeAnalysis.TypeInfo typeInfo;
			try
			{
				// The return's first child is its expression; a bare "return;" has no child, so
				// First() throws and the catch gives null.
				typeInfo = semanticModel.GetTypeInfo(returnNode.ChildNodes().First());
			}
			catch (Exception)
			{
				return null;
			}

			if (typeInfo.Type == null)
			{
				return null;
			}

			// Example: "return new List<int>();" yields
			// System.Collections.Generic.List`1[[System.Int32, A]], with A the argument's
			// assembly, the bracketed form reflection accepts for closed generics.
			var type = ConstructReflectionFriendlyTypeString(typeInfo.Type);

			try
			{
				var exactType = GetType(type);
				if (exactType != null)
				{
					return exactType;
				}

				// When the full name cannot be resolved, the generic definition and each type
				// argument are looked up separately.
				if (typeInfo.Type is INamedTypeSymbol namedTypeInfo)
				{
					return GetType(namedTypeInfo);
				}

				return null;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Creates a copy of the working script with the last character removed and gets info about the final method.
		/// </summary>
		/// <param name="code">The script to complete.</param>
		/// <param name="position">The position of the cursor.</param>
		/// <param name="usings">The used references.</param>
		/// <returns>The available methods.</returns>
		public async Task<IEnumerable<MethodInfoItem>> TryGetMethodInfoAsync(string code, int position, IEnumerable<string> usings)
		{
			try
			{
				// Text after the cursor is dropped, so everything removed later lies before the
				// cursor and position can be shifted by the removed length.
				if(code.Length > position)
				{
					code = code.Remove(position);
				}

				// When the cursor is not right after '(', closed groups are stripped and the text
				// is cut just after the last '(' left, so the call being typed ends the text.
				// Example: "list.Add(x" at position 10 becomes "list.Add(" at position 9.
				if(code[position - 1] != '(')
				{
					code = RemoveParenthesis(code, ref position);
					if(code.LastIndexOf('(') > -1)
					{
						var codelen = code.Length;
						code = code.Remove(code.LastIndexOf('(') + 1);					
						position -= codelen - code.Length;
					}
				}

				var compilationOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: usings);

				// The recommender works on a document of a workspace (a bare semantic model is refused).
				var workspace = new AdhocWorkspace(MefHostServices.Create(_compositionHostLazy.Value));
				var project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "Script", "Script", "C#",
					compilationOptions: compilationOptions, parseOptions: new CSharpParseOptions(kind: SourceCodeKind.Script, documentationMode: DocumentationMode.Parse),
					metadataReferences: this.MetadataReferences));
				var document = workspace.AddDocument(DocumentInfo.Create(DocumentId.CreateNewId(project.Id), "Script", sourceCodeKind: SourceCodeKind.Script,
					loader: TextLoader.From(TextAndVersion.Create(SourceText.From(code), VersionStamp.Create()))));
				var model = await document.GetSemanticModelAsync();

				// The pre-decrement steps back over the '(' so recommendations are taken at the
				// end of the method name: position 9 becomes 8 in the example, and that same 8 is
				// passed to each MethodInfoItem.
				var symbols = await Recommender.GetRecommendedSymbolsAtPositionAsync(document, --position);
				// Example: "a.B(x).C(" gives "C", since the last dot-name-parenthesis match wins;
				// with no match the whole text is used as the name.
				var methodName = GetMethodName(code);

				// Only public methods with exactly that name are kept, so each matching overload
				// becomes one item; the sequence is lazy and runs when the caller enumerates it.
				return symbols.OfType<IMethodSymbol>()
					.Where(methodSymbol => methodSymbol.Name == methodName && methodSymbol.DeclaredAccessibility == Accessibility.Public)
					.Select(methodSymbol => new MethodInfoItem(methodSymbol, model, position));
			}
			catch (InvalidOperationException)
			{
				return Enumerable.Empty<MethodInfoItem>();
			}
		}

		/// <summary>
		/// Deletes innermost parenthesised groups pass by pass until a pass removes nothing,
		/// lowering position by each removed character. Example: "Foo(a, Bar(1))" loses "(1)" (3
		/// chars), then "(a, Bar)" (8 chars), ending as "Foo" with position down by 11; an unclosed
		/// '(' stays.
		/// </summary>
		private static string RemoveParenthesis(string code, ref int position)
		{
			int removedlength;
			do
			{
				string strippedCode = _parenthesisRegex.Replace(code, "");
				removedlength = (code.Length - strippedCode.Length);
				position -= removedlength;
				code = strippedCode;
			}
			while(removedlength > 0);
			return code;
		}

		private static string GetMethodName(string code)
		{
			var matches = _methodNameRegex.Matches(code);

			if(matches.Count > 0)
			{
				return matches[matches.Count - 1].Groups[1].Value;
			}

			return code;
		}

		/// <summary>
		/// Returns "" for null or dynamic, which GetType(string) treats as not found. Non-generic
		/// names are namespace-qualified without keyword aliases (int becomes System.Int32); arrays
		/// go to ElementArrayType and generic named types to GetGenericTypeString.
		/// </summary>
		private static string ConstructReflectionFriendlyTypeString(ITypeSymbol? typeSymbol)
		{
			var typename = "";
			if(typeSymbol is null || typeSymbol.Kind == SymbolKind.DynamicType)
			{
				return typename;
			}

			if(typeSymbol is not INamedTypeSymbol { IsGenericType: true })
			{
				var type = typeSymbol.ToDisplayString(new SymbolDisplayFormat(
					typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
					genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters
				));

				if(typeSymbol is IArrayTypeSymbol arraySymbol && typeSymbol.Kind == SymbolKind.ArrayType)
				{
					return ElementArrayType(arraySymbol);
				}

				return type;
			}
			else
			{
				typename += GetGenericTypeString(typeSymbol!);
			}

			return typename;
		}

		/// <summary>
		/// Builds the reflection name of a closed generic: namespace, metadata name with its arity
		/// suffix, then each argument as [name, assembly] inside outer brackets. Example:
		/// Dictionary&lt;string,int&gt; gives
		/// System.Collections.Generic.Dictionary`2[[System.String, A],[System.Int32, B]]. A dynamic
		/// argument contributes "[]"; array arguments already carry their assembly from
		/// ElementArrayType.
		/// </summary>
		private static string GetGenericTypeString(ITypeSymbol typesymbol)
		{
			var namedtypesymbol = (INamedTypeSymbol)typesymbol;
			var ns = namedtypesymbol.ContainingNamespace.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithGlobalNamespaceStyle(SymbolDisplayGlobalNamespaceStyle.Omitted));

			var name = $"{ns}.{namedtypesymbol.MetadataName}";
			name += "[";
			foreach(var type in namedtypesymbol.TypeArguments)
			{
				if(type.Kind == SymbolKind.DynamicType)
				{
					name += "[],";
					continue;
				}

				if(type.Kind == SymbolKind.ArrayType)
				{
					name += $"[{ElementArrayType((IArrayTypeSymbol)type)}]";
					name += ",";
				}
				else
				{
					name += $"[{ConstructReflectionFriendlyTypeString(type)}, {type.ContainingAssembly.MetadataName}],";
				}
			}

			name = name.TrimEnd(',') + "]";
			return name;
		}

		/// <summary>
		/// Walks nested element types, adding "[]" per level: int[][] gives System.Int32[][] then a
		/// comma and the innermost element's assembly name.
		/// </summary>
		private static string ElementArrayType(IArrayTypeSymbol arrayTypeSymbol)
		{
			var arrayString = "[]";

			var elementType = arrayTypeSymbol.ElementType;
			while(elementType is IArrayTypeSymbol arrayTypeSymbol1 && elementType.Kind == SymbolKind.ArrayType)
			{
				arrayString += "[]";
				elementType = arrayTypeSymbol1.ElementType;
			}

			return ConstructReflectionFriendlyTypeString(elementType) + arrayString + ", " + elementType.ContainingAssembly.MetadataName;
		}

		/// <summary>
		/// Tries the executing assembly, then Type.GetType, then each loaded assembly's exported
		/// types by FullName, in that order; lookups that throw are ignored and the search goes on.
		/// A blank name gives null.
		/// </summary>
		private static Type? GetType(string typeName)
		{
			if(string.IsNullOrWhiteSpace(typeName))
			{
				return null;
			}

			var type = Assembly.GetExecutingAssembly().GetType(typeName);
			try
			{
				if(type == null)
				{
					type = Type.GetType(typeName);
				}
			}
			catch
			{
				// ignore
			}

			if(type != null)
			{
				return type;
			}

			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach(var assembly in assemblies)
			{
				try
				{
					type = assembly.ExportedTypes.FirstOrDefault(typeInfo => typeInfo.FullName == typeName);
					if(type != null)
					{
						return type;
					}
				}
				catch
				{
					// continue
				}
			}

			return null;
		}

		/// <summary>
		/// Resolves the open definition, such as System.Collections.Generic.List`1, then each type
		/// argument on its own, skipping dynamic ones. If no argument resolves, the open definition
		/// is returned as it is; an argument count MakeGenericType rejects with ArgumentException
		/// gives null.
		/// </summary>
		private static Type? GetType(INamedTypeSymbol typeSymbol)
		{
			var typename = typeSymbol.ContainingNamespace.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithGlobalNamespaceStyle(SymbolDisplayGlobalNamespaceStyle.Omitted)) + "." + typeSymbol.MetadataName;
			var generictype = GetType(typename);
			var typeargs = new List<Type?>();

			if(generictype != null)
			{
				foreach(var ta in typeSymbol.TypeArguments)
				{
					switch(ta.Kind)
					{
						case SymbolKind.ArrayType:
							typeargs.Add(GetType(ElementArrayType((IArrayTypeSymbol)ta)));
							break;

						case SymbolKind.DynamicType:
							break;

						default:
							typeargs.Add(GetType(ConstructReflectionFriendlyTypeString(ta)));
							break;
					}
				}

				if(typeargs.Count > 0)
				{
					if(!typeargs.All(x => x == null))
					{
						// Only construct generic if our typeargs are not null
						try
						{
							generictype = generictype.MakeGenericType(typeargs.ToArray()!);
						}
						catch(ArgumentException)
						{
							return null;
						}
					}
				}

				return generictype;
			}

			return null;
		}

		/// <summary>
		/// For four particular assembly names, hands back a predicate that rejects a fixed list of
		/// dependency names and accepts all others; any other assembly gets a null filter and
		/// false.
		/// </summary>
		private static bool TryGetAssemblyNameFilter(
			Assembly assembly,
			out Func<AssemblyName, bool>? filter)
		{
			switch(assembly.GetName().Name)
			{
				case "Microsoft.CodeAnalysis.Workspaces":

					filter = assemblyName =>
					{
						switch(assemblyName.Name)
						{
							case "SQLitePCLRaw.core":
							case "SQLitePCLRaw.batteries_v2":
								return false;
						}

						return true;
					};

					return true;

				case "Ocr.Wrapper":

					filter = assemblyName =>
					{
						switch(assemblyName.Name)
						{
							case "Foundatio":
							case "Magick.NET-Q16-AnyCPU":
							case "AWSSDK.Rekognition":
							case "AWSSDK.Core":
								return false;
						}

						return true;
					};

					return true;

				case "Oracle.ManagedDataAccess":

					filter = assemblyName =>
					{
						switch(assemblyName.Name)
						{
							case "Kerberos.NET":
								return false;
						}

						return true;
					};

					return true;

				case "System.Runtime.Serialization":

					filter = assemblyName =>
					{
						// Here a dependency is rejected only when its major version is 0 and its
						// name matches; a missing name or version counts as major -1 and is
						// accepted.
						switch(assemblyName?.Version?.Major ?? -1)
						{
							case 0:
								switch(assemblyName?.Name)
								{
									case "System.Runtime.Serialization.Schema":
										return false;
								}
								break;
						}

						return true;
					};

					return true;

				default:
					filter = null;
					return false;
			}
		}

		/// <summary>
		/// Try and get Descriptions tooltips for all the available AutoCompletion options. Tooltips are loaded lazy.
		/// </summary>
		/// <param name="code">The portion of the code before the current position.</param>
		/// <param name="position">The cursor position.</param>
		/// <param name="usings">The using references.</param>
		/// <returns>A list of <see cref="CompletionItem"/> including descriptions.</returns>
		public List<CompletionItem> Complete(string code, int position, IEnumerable<string> usings)
		{
			var adhocWorkspace = new AdhocWorkspace(MefHostServices.Create(_compositionHostLazy.Value));

			var compilationOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: usings);
			var projectInfo = ProjectInfo.Create(
					ProjectId.CreateNewId(), VersionStamp.Create(), "Script", "Script", "C#",
					isSubmission: true, compilationOptions: compilationOptions)
				.WithMetadataReferences(this.MetadataReferences)
				.WithCompilationOptions(compilationOptions);

			var documentInfo = DocumentInfo.Create(
				DocumentId.CreateNewId(adhocWorkspace.AddProject(projectInfo).Id),
				name: "Script",
				sourceCodeKind: SourceCodeKind.Script,
				loader: TextLoader.From(TextAndVersion.Create(SourceText.From(code), VersionStamp.Create())));

			var document = adhocWorkspace.AddDocument(documentInfo);

			// Blocks the caller until the list is built; the description tasks are not waited for.
			return BuildCompletionResults(document, position).Result;
		}

		/// <summary>
		/// Its awaits use ConfigureAwait(false) because Complete waits on it with .Result, and
		/// resuming on that blocked caller's context could deadlock.
		/// </summary>
		private static async Task<List<CompletionItem>> BuildCompletionResults(Document document, int position)
		{
			var result = new List<CompletionItem>();

			// Without a completion service in the workspace's host services, the result is an
			// empty list.
			var completionService = CompletionService.GetService(document);
			if (completionService == null)
			{
				return result;
			}

			// Get completion results.
			CompletionList? completionList = await completionService
				.GetCompletionsAsync(document, position)
				.ConfigureAwait(false);

			// Add completion results.
			if (completionList is not null)
			{
				foreach (var completionItem in completionList.Items)
				{
					result.Add(new CompletionItem
					{
						Text = completionItem.DisplayText,
						Description = Task.Run(() => GetDescriptionAsync(completionService, document, completionItem)),
						Tags = completionItem.Tags
					});
				}
			}

			return result;
		}

		private static async Task<string> GetDescriptionAsync(CompletionService service, Document document, Microsoft.CodeAnalysis.Completion.CompletionItem item)
		{
			var description = await service.GetDescriptionAsync(document, item).ConfigureAwait(false);
			return description?.Text ?? string.Empty;
		}

		/// <summary>
		/// Matches one innermost group: '(' then characters that are not parentheses, then ')'.
		/// </summary>
		[GeneratedRegex(@"\([^()]*\)", RegexOptions.Compiled)]
		private static partial Regex ParenthesisRegex();

		/// <summary>
		/// Captures the identifier between a dot and an opening parenthesis, such as "Add" in
		/// "list.Add(".
		/// </summary>
		[GeneratedRegex(@"\.(\w+)\(", RegexOptions.Compiled)]
		private static partial Regex MethodNameRegex();
	}
}
