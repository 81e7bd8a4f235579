using System;

namespace ObsaNex.Helpers.Pipes.Exceptions;

public class PipeSendException : Exception
{
    public PipeSendException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
