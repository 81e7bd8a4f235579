using System.Text.Json;
using Studio.GPT.JsonProvider;
using Studio.GPT.Serializer;
using Xunit;

namespace ChatGPT.Tests;

public class StudioGptTests
{
    private sealed record Examples(List<string>? Positive, List<string>? Negative);

    // The assistant asks for a JSON answer; models wrap it in words and code fences.
    [Fact]
    public void AnswerJsonIsReadThroughFencesAndWords()
    {
        var answer = "Here they are:\n```json\n{\"positive\": [\"a1\", \"b2\"], \"negative\": [\"11\"]}\n```";

        var examples = new GptJsonProvider().FromAnswer<Examples>(answer);

        Assert.Equal(new[] { "a1", "b2" }, examples!.Positive);
        Assert.Equal(new[] { "11" }, examples.Negative);
        Assert.Null(new GptJsonProvider().FromAnswer<Examples>("I cannot help with that."));
    }

    [Fact]
    public void SessionIsWrittenUnderItsGuid()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        var serializer = new GptSerializer { Folder = folder };
        Assert.Throws<InvalidOperationException>(() => serializer.Serialize(1));

        var session = Guid.NewGuid();
        serializer.SetPathEnd(session);
        serializer.Serialize(new[] { new { Query = "q", Answer = "a" } });

        var json = File.ReadAllText(Path.Combine(folder, session + ".json"));
        Assert.Equal("a", JsonDocument.Parse(json).RootElement[0].GetProperty("Answer").GetString());
        Directory.Delete(folder, true);
    }
}
