/*
 * Event data holding one received payload, typed as object so a pipe message or a plain string can
 * be passed.
 */
using System;

namespace ObsaNex.Helpers.Pipes.Managers.Events
{
    public sealed class PipeDataEventArgs : EventArgs
    {
        public PipeDataEventArgs(object message) => PipeData = message;

        public object PipeData { get; }
    }
}
