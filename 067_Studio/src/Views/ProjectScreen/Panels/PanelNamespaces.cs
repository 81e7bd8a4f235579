// Namespace UserVariablesPanelView imports; it holds no type in this tree (see Namespaces.cs).
namespace Studio.Utils.Extensions { }

// Namespaces the panel and step property views import that hold no type they use.
namespace Activities.Interactive.Extensions { }
namespace Studio.Views.ProjectScreen.Panels.Extension { }
namespace Studio.ViewModels.ProjectScreen.Panels.Enums { }
namespace Studio.ViewModels.Extensions { }
namespace VALVINOR.Core.Extensions { }
namespace VALVINOR.Engine.Extensions { }
namespace Studio.ViewModels.Extensions.MessageBox { }
