using System;
using VALVINOR.Core;

namespace VALVINOR.Remote.Commands
{
    public sealed class RemoteMessageFactoryOptions
    {
        /// <summary>
        /// Written into every message the factory makes.
        /// </summary>
        public Version MessageVersion { get; set; } = new(1, 0);
    }

    /// <summary>
    /// Makes the requests a remote runtimer sends.
    /// </summary>
    public sealed class RemoteMessageFactory
    {
        private readonly RemoteMessageFactoryOptions _options;

        public RemoteMessageFactory(RemoteMessageFactoryOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public ExecuteActivityRequest CreateExecuteActivityRequest(Activity activity, int? selectedOption) => new()
        {
            MessageVersion = _options.MessageVersion,
            Activity = activity ?? throw new ArgumentNullException(nameof(activity)),
            SelectedOption = selectedOption,
        };
    }
}
