/*
 * Declares tracking of unread counts keyed by view model objects, binding of view models together,
 * and saving unread state to a file.
 */
using Runner.Core.Models;

namespace Runner.Core.Services;

public interface IUnreadMessageService
{
	T GetViewModel<T>(object viewModel) where T : class;
	void SetUnreadCount(object viewModel, int count);
	/// <summary>
	/// Overload that adds a delay argument.
	/// </summary>
	void SetUnreadCount(object viewModel, int count, int delay);
	void SetBind(params object[] viewModels);
	BindModel GetBind(object viewModel);
	void SaveUnreadMessagesToFile();

	void Remove(object viewModel);
}
