// Namespaces that the Runner's files import but that hold nothing the Runner uses (their libraries are not part of
// this tree); declared empty so those using directives compile.
namespace ActivitiesInteractive { }
namespace Core.Network { }
namespace Evvivio.Common.Services { }
namespace InteractiveRunner.Services.PipeCalltoRunner { }
namespace InteractiveRunner.Services.WebStart { }
namespace ObsaNex.Images.Desktop { }
namespace ObsaNex.Logs { }
namespace ObsaNex.WebServices.Clients { }
namespace ReactiveUI.Validation.Abstractions { }
namespace ReactiveUI.Validation.Components.Abstractions { }
namespace ReactiveUI.Validation.Contexts { }
namespace ReactiveUI.Validation.Extensions { }
namespace Runner.Core.MainWindowStates { }
namespace Runner.Core.Model.Contacts.Impacts { }
namespace Runner.Core.Models.DesignersItems.ParametersItems { }
namespace Runner.Core.Models.InteractiveRunner { }
namespace Runner.Core.Services.CommandManagerService { }
namespace Runner.Core.Services.PipeCalltoRunner { }
namespace Runner.Core.Services.ProcessService { }
namespace Runner.Core.Services.ScopeManagerService { }
namespace Runner.Core.Util.Extensions { }
namespace Runner.Core.ViewModels.ChatComponents { }
namespace Runner.Core.ViewModels.Statuses { }
namespace Runner.ViewModels { }
namespace Runner.Views.Contacts.Common { }
namespace Runner.Views.Contacts.Helper { }
