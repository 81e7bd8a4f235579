namespace ObsaNex.Helpers.Pipes.Utils;

public static class PipeNameHelper
{
    private const string EchoServerPipeName = "EvvivioWebMessageHostEchoPipe";
    private const string PrefixPipeName = "EvvivioWebMessageHostPipe";

    public static string GetEchoServerPipeName() => EchoServerPipeName;

    public static (string firstPipeName, string secondPipeName) GetPipeNames(string instanceId)
    {
        var firstPipeName = $"{PrefixPipeName}_first_{instanceId}";
        var secondPipeName = $"{PrefixPipeName}_second_{instanceId}";
        return (firstPipeName, secondPipeName);
    }
}
