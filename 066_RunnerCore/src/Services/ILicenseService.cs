/*
 * Declares license state flags and asynchronous getting and releasing of a license for a task
 * contact.
 */
using Runner.Core.Contacts.Tasks;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface ILicenseService
{
	bool HaveLocalLicense { get; }
	bool MasterConnected { get; }
	Task<string> GetLicense(ITaskContact contact);
	Task ReleaseLicense(ITaskContact contact);
}
