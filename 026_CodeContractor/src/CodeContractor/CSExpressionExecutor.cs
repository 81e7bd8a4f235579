/*
 * Compiles a C# source string with Roslyn into an in-memory library, either only to collect its
 * errors or to load it and return a new instance of a named class. Evaluated assemblies are cached
 * by source text and class name, so evaluating the same code again reuses the loaded assembly. A
 * static reader-writer lock serializes the cache check, the compilation and the cache insert
 * across threads. A failed evaluation becomes a CompilationException whose line numbers are
 * counted from the line that starts the Execute method.
 */
using CodeContractor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using System.Threading;
using System.Runtime;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Host.Mef;
using System.IO;
using CodeContractor.Completion;
using CodeContractor.Exceptions;

namespace CodeContractor
{
    public class CSExpressionExecutor
    {
        /// <summary>
        /// Shared by all instances. EvaluateCode takes it in upgradeable mode, which only one
        /// thread can hold at a time, so lookup, emit and insert never interleave between callers.
        /// </summary>
        private static readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        public CompilationError[] AnalyzeCode(string expression, string classType)
        {
            // Stream.Null discards the emitted bytes because only the diagnostics matter here;
            // nothing is loaded or cached.
            var result = EmitAssembly(expression, classType, Stream.Null);

            return !result.Success ? GetCompilationErrors(result.Diagnostics).ToArray() : Array.Empty<CompilationError>();
        }

        public object EvaluateCode(string expression, string classType)
        {
            using (_lock.GetUpgradeableReadLock())
            {
                if (EmitAssemblyCache.TryGetAssembly(expression, classType, out var cachedAssembly))
                {
                    return cachedAssembly.CreateInstance(classType);
                }

                // Upgrades to exclusive mode while still holding the upgradeable lock, so no other
                // evaluator can add the same key between the failed lookup and AddAssembly.
                using (_lock.GetWriteLock())
                {
                    try
                    {

                        using (var memoryStream = new MemoryStream())
                        {
                            var result = EmitAssembly(expression, classType, memoryStream);
                            if (result.Success)
                            {
                                memoryStream.Seek(0, SeekOrigin.Begin);

                                // The default load context cannot unload assemblies, so each
                                // successful compile stays loaded; the cache keeps identical code
                                // from being loaded again.
                                var assembly = AssemblyLoadContext.Default.LoadFromStream(memoryStream);

                                EmitAssemblyCache.AddAssembly(expression, classType, assembly);

                                return assembly.CreateInstance(classType);
                            }

                            var errors = GetCompilationErrors(result.Diagnostics).ToArray();

                            int index = expression.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                                .ToList().FindIndex(x => x.StartsWith("public void Execute")) + 1;

                            throw new CompilationException(
                                string.Format(Properties.Resources.CompilationErrorFormat,
                                    string.Join(Environment.NewLine, errors.Select(x =>
                                        string.Format(Properties.Resources.PositionFormat, x.Line - index, x.Text)))),
                                errors);
                        }
                    }
                    catch (AggregateException exception)
                    {
                        // Unwraps a CompilationException that arrives inside an AggregateException
                        // so callers see it directly; other aggregates are rethrown unchanged.
                        if (exception.InnerException is CompilationException)
                        {
                            throw exception.InnerException;
                        }
                        throw;
                    }
                }
            }
        }

        private static EmitResult EmitAssembly(string expression, string classType, Stream destinationStream)
        {
            var completion = new RoslynCompletion();
            // The random suffix gives each emit a distinct assembly name, so the same class type
            // can be loaded again after its source changes.
            var asmName = classType + "_" + Path.GetRandomFileName();
            var syntaxTree = CSharpSyntaxTree.ParseText(expression);
            var references = completion.MetadataReferences;

            var compilation = CSharpCompilation.Create(
                asmName,
                new SyntaxTree[] { syntaxTree },
                references,
                _compilationOptions);

            return compilation.Emit(destinationStream);
        }

        /// <summary>
        /// Builds a library; the second argument turns off reporting of suppressed diagnostics.
        /// </summary>
        private static readonly CSharpCompilationOptions _compilationOptions = new CSharpCompilationOptions(
            OutputKind.DynamicallyLinkedLibrary,
            false);

        private const bool _useEmitAssemblyCache = true;

        private static IEnumerable<CompilationError> GetCompilationErrors(IEnumerable<Diagnostic> diagnostics)
        {
            foreach (var diag in diagnostics)
            {
                // Keeps only errors and warnings promoted to errors. Line is Roslyn's zero-based
                // start line, and Column is left at 0.
                if (diag.IsWarningAsError || diag.Severity == DiagnosticSeverity.Error)
                {
                    yield return new CompilationError()
                    {
                        Text = diag.GetMessage(),
                        Line = diag.Location.GetLineSpan().StartLinePosition.Line,
                        Column = 0,
                    };
                }
            }
        }
    }
}
