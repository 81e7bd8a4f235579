// Namespaces the files name whose own types are not used here.
namespace UI.ComponentModel { }
namespace UI.Controls.Flowchart.Automation { }
// Namespaces Studio (067) imports. A namespace exists for another assembly only if it holds a type, so each
// holds an internal anchor; the types Studio uses from them, if any, are declared in their own files.
namespace UI.Themes { internal static class NamespaceAnchor { } }
namespace UI.Windows.Alerts { internal static class NamespaceAnchor { } }
namespace UI.ViewModels.CodeEditor.Settings { internal static class NamespaceAnchor { } }
namespace UI.Toolbars.Interfaces { internal static class NamespaceAnchor { } }
namespace UI.ToastNotification { internal static class NamespaceAnchor { } }
namespace UI.Resources { internal static class NamespaceAnchor { } }
namespace UI.Pages.SchedulerPage.Controls.TreeView { internal static class NamespaceAnchor { } }
namespace UI.Pages.ExecutionLogPage.Controls { internal static class NamespaceAnchor { } }
namespace UI.Messages { internal static class NamespaceAnchor { } }
namespace UI.Input { internal static class NamespaceAnchor { } }
namespace UI.HighliteControl { internal static class NamespaceAnchor { } }
namespace UI.Helpers { internal static class NamespaceAnchor { } }
namespace UI.Elements.Searches { internal static class NamespaceAnchor { } }
namespace UI.Dialogs { internal static class NamespaceAnchor { } }
namespace UI.DataTemplateSelectors { internal static class NamespaceAnchor { } }
namespace UI.Core.Extensions { internal static class NamespaceAnchor { } }
namespace UI.Controls.MessageBoxes { internal static class NamespaceAnchor { } }
namespace UI.Controls.Images { internal static class NamespaceAnchor { } }
namespace UI.Core { internal static class NamespaceAnchor { } }
namespace UI.Contracts.Controls.Editors { internal static class NamespaceAnchor { } }
