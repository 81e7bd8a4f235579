/*
 * Declares the option-less "run" verb, which is registered as the parser's default verb.
 */
namespace Agent.CommandLine {
    using global::CommandLine;
    using Agent.Properties;

    [Verb("run", true, HelpText = nameof(CliResources.RunOptions), ResourceType = typeof(CliResources))]
    public class RunOptions {
    }
}
