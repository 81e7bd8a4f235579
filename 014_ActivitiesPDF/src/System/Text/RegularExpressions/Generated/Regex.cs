using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Text.RegularExpressions.Generated
{
    using System;
    using System.Buffers;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading;

    [GeneratedCode("System.Text.RegularExpressions.Generator", "7.0.10.26716")]
    internal sealed class UnionPdfNumberRegex : System.Text.RegularExpressions.Regex
    {
        private UnionPdfNumberRegex()
        {
            pattern = "(?<=Union)\\d*(?=\\.pdf)";
            roptions = System.Text.RegularExpressions.RegexOptions.None;

            Regex.ValidateMatchTimeout(RegexTimeoutSettings.s_defaultTimeout);

            internalMatchTimeout = RegexTimeoutSettings.s_defaultTimeout;
            factory = new RunnerFactory();
            capsize = 1;
        }

        /// <summary>Caches a default instance of the regular expression.</summary>
        internal static readonly UnionPdfNumberRegex Instance = new UnionPdfNumberRegex();

        /// <summary>Provides the runner that contains the custom logic implementing the specified regular expression.</summary>
        private sealed class RunnerFactory : System.Text.RegularExpressions.RegexRunnerFactory
        {
            /// <summary>Creates an instance of a runner based on the previously computed analysis.</summary>
            protected override System.Text.RegularExpressions.RegexRunner CreateInstance() => new Runner();

            /// <summary>Provides a tailored regex runner performing a scan with the supplied input and runtime state.</summary>
            private sealed class Runner : System.Text.RegularExpressions.RegexRunner
            {
                /// <summary>Scan the <paramref name="inputSpan"/> starting from base.runtextstart for the next match.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                protected override void Scan(ReadOnlySpan<char> inputSpan)
                {
                    while (!TryMatchAtCurrentPosition(inputSpan) && runtextpos != inputSpan.Length)
                    {
                        runtextpos++;
                        if (RegexTimeoutSettings.s_hasTimeout)
                        {
                            base.CheckTimeout();
                        }
                    }
                }

                /// <summary>Try to match at the current position of <paramref name="inputSpan"/>.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns>True if the regular expression matched; otherwise, false.</returns>
                private bool TryMatchAtCurrentPosition(ReadOnlySpan<char> inputSpan)
                {
                    int pos = runtextpos;
                    int matchStart = pos;
                    ReadOnlySpan<char> slice = inputSpan.Slice(pos);

                    // Match "Union" in a positive lookbehind
                    {
                        int capturepos = pos;
                        if (RegexTimeoutSettings.s_hasTimeout)
                        {
                            base.CheckTimeout();
                        }

                        if ((uint)(pos - 5) >= (uint)inputSpan.Length)
                        {
                            return false;
                        }

                        for (int iLookBehind = 0; iLookBehind < 5; iLookBehind++)
                        {
                            if (inputSpan[--pos] != "Union"[4 - iLookBehind])
                            {
                                return false;
                            }
                        }

                        pos = capturepos;
                        slice = inputSpan.Slice(pos);
                    }

                    // Match digit*
                    {
                        int iteration = 0;
                        while ((uint)iteration < (uint)slice.Length && char.IsDigit(slice[iteration]))
                        {
                            iteration++;
                        }

                        slice = slice.Slice(iteration);
                        pos += iteration;
                    }
                    slice = inputSpan.Slice(pos);

                    // Match ".pdf" in a positive lookahead
                    {
                        int capturepos = pos;
                        if (RegexTimeoutSettings.s_hasTimeout)
                        {
                            base.CheckTimeout();
                        }

                        if (!slice.StartsWith(".pdf"))
                        {
                            return false;
                        }

                        pos = capturepos;
                        slice = inputSpan.Slice(pos);
                    }

                    // The input matched.
                    runtextpos = pos;
                    Capture(0, matchStart, pos);
                    return true;
                }
            }
        }
    }
}

namespace System.Text.RegularExpressions.Generated
{
    using System;
    using System.Text.RegularExpressions;
    using System.Threading;

    [GeneratedCode("System.Text.RegularExpressions.Generator", "7.0.10.26716")]
    internal static class RegexTimeoutSettings
    {
        /// <summary>Default timeout value set in <see cref="Regex.InternalMatchTimeout"/> when the regex was constructed.</summary>
        internal static readonly TimeSpan s_defaultTimeout = (AppContext.GetData("REGEX_DEFAULT_MATCH_TIMEOUT") is TimeSpan timeout) ? timeout : Regex.InfiniteMatchTimeout;

        /// <summary>Whether <see cref="s_defaultTimeout"/> is non-infinite.</summary>
        internal static readonly bool s_hasTimeout = s_defaultTimeout != Timeout.InfiniteTimeSpan;
    }
}
