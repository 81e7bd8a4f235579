using System;

namespace Studio
{
	/// <summary>
	/// An error the user is told about while Studio keeps running: App's unhandled-exception handler shows its
	/// inner exception under its message and marks it handled.
	/// </summary>
	public class NonFatalException : Exception
	{
		public NonFatalException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
