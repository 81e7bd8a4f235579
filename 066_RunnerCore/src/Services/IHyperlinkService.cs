/*
 * Declares a single asynchronous scan of a message for hyperlinks.
 */
using Runner.Core.Models.Messages;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface IHyperlinkService
{
	Task ScanHyperlinkAsync(IMessage message);
}
