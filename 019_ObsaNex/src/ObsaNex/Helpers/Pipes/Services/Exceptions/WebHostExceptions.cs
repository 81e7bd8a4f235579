using System;

namespace ObsaNex.Helpers.Pipes.Services.Exceptions;

public class WebHostConnectException : Exception
{
    public WebHostConnectException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// The embedded spinner image is missing from the assembly.
/// </summary>
public class WebHostSpinnerException : Exception
{
    public WebHostSpinnerException() : base("Spinner image resource not found.")
    {
    }
}
