// Namespaces that Views/MainWindow.xaml.cs names in using directives; no type from them is used.
namespace Core.Models.Execution { }
namespace Core.Models.Execution.Report.Collector { }
namespace Core.Models.Execution.Report.DiagnosticExport { }
namespace Core.Models.Execution.Report.DiagnosticExport.v107 { }
namespace ProjectConvertor.Core.Parse { }
namespace ProjectConvertor.Core.Save { }
namespace UI.Services.Interactions { }
namespace UI.Validations.Validator { }
namespace Core.Models { }

namespace Core.Models.Execution
{
    /// <summary>Named in a using static directive of Views/MainWindow.xaml.cs; nothing of it is used.</summary>
    internal static class Constants { }
}
