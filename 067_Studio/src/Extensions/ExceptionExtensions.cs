using System;
using System.Linq;

namespace ObsaNex.Helpers.Extensions
{
	public static class ExceptionExtensions
	{
		/// <summary>
		/// The exception's message followed by those of its inner exceptions (all of them for an
		/// AggregateException), one per line.
		/// </summary>
		public static string GetFullMessage(this Exception exception) =>
			exception switch
			{
				null => string.Empty,
				AggregateException aggregate => string.Join(Environment.NewLine,
					new[] { aggregate.Message }.Concat(aggregate.InnerExceptions.Select(GetFullMessage))),
				{ InnerException: { } inner } => exception.Message + Environment.NewLine + inner.GetFullMessage(),
				_ => exception.Message,
			};
	}
}
