namespace VALVINOR.Diagnostic;

/// <summary>
/// Records what goes into a diagnostics archive; the saver writes the archive afterwards.
/// </summary>
public interface IDiagnosticsCollector
{
    void CollectDiagnostics(DiagnosticSaver saver);
}
