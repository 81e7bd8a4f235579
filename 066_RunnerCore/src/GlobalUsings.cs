// Runner.Core.Statuses.TaskStatus, not System.Threading.Tasks.TaskStatus, in every file of the part.
global using TaskStatus = Runner.Core.Statuses.TaskStatus;
global using Runner.Core.Models.Messages;
global using Runner.Core.Models.Messages.Content;
global using Runner.Core.ViewModels.Contacts;
global using Runner.Core.Models;
global using VALVINOR.Extensions;
