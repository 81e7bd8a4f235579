using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.History.Files;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Models.Messages.MessagesManagement;
using Xunit;

namespace Runner.Tests;

/// <summary>
/// Chat history in day files, as the Runner uses it: messages are written as they come, and the
/// chat loads the history back in portions, newest first.
/// </summary>
public sealed class HistoryTests
{
    private static RunnerContact NewContact() =>
        new() { Paths = { HistoryFolder = Directory.CreateTempSubdirectory("runner-history").FullName } };

    private static IMessage Text(string text, int minute) =>
        new SimpleMessage(MessageSenderType.Robot, text, DateTime.Today.AddMinutes(minute), Guid.NewGuid());

    /// <summary>
    /// Loads portions until one comes back empty; the portions are put together oldest first.
    /// </summary>
    private static async Task<List<IMessage>> LoadAllPortions(HistoryInFiles history, RunnerContact contact)
    {
        var portions = new List<List<IMessage>>();
        for (var i = 0; i < 20; i++)
        {
            var portion = await history.LoadMessageHistoryAsync(contact);
            if (portion.Count == 0)
                break;
            portions.Insert(0, portion);
        }
        return portions.SelectMany(p => p).ToList();
    }

    /// <summary>
    /// Each message spans several lines of the file, so the line count read back for a portion of
    /// two messages is larger than two records.
    /// </summary>
    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    public async Task MultiLineMessagesComeBackWholeOnceAndInOrderAcrossPortions(int linesPerMessage)
    {
        var history = new HistoryInFiles { MessagesPortion = 2 };
        var writer = NewContact();
        var written = Enumerable.Range(1, 5)
            .Select(i => Text(string.Join("\n", Enumerable.Range(1, linesPerMessage).Select(l => $"line {l} of message {i}")), i))
            .ToList();
        foreach (var message in written)
            await history.WriteMessage(writer, message);

        var reader = NewContact();
        reader.Paths.HistoryFolder = writer.Paths.HistoryFolder;
        var loaded = await LoadAllPortions(history, reader);

        Assert.Equal(written.Select(m => m.Id), loaded.Select(m => m.Id));
        for (var i = 0; i < loaded.Count; i++)
        {
            var text = Assert.Single(loaded[i].AllContent).Data;
            Assert.All(Enumerable.Range(1, linesPerMessage), l => Assert.Contains($"line {l} of message {i + 1}", text));
            Assert.DoesNotContain($"of message {i}", text.Replace($"of message {i + 1}", ""));
        }
    }

    /// <summary>
    /// The chat shows the two newest of four messages; a new message then comes while the paging
    /// position is in an older day's file, and the next portion holds the two older messages.
    /// </summary>
    [Fact]
    public async Task MessageWrittenWhilePagingInAnOlderDayKeepsTheNextPortion()
    {
        var history = new HistoryInFiles { MessagesPortion = 2 };
        var contact = NewContact();
        var older = Enumerable.Range(1, 4).Select(i => Text($"message {i}", i - 1440)).ToList();
        foreach (var message in older)
            await history.WriteMessage(contact, message);
        var folder = contact.Paths.HistoryFolder;
        File.Move(Path.Combine(folder, $"ChatHistory_{DateTime.Today:dd.MM.yyyy}.txt"),
            Path.Combine(folder, $"ChatHistory_{DateTime.Today.AddDays(-1):dd.MM.yyyy}.txt"));
        contact = NewContact();
        contact.Paths.HistoryFolder = folder;

        Assert.Equal(older.Skip(2).Select(m => m.Id), (await history.LoadMessageHistoryAsync(contact)).Select(m => m.Id));
        await history.WriteMessage(contact, Text("message 5", 1));

        Assert.Equal(older.Take(2).Select(m => m.Id), (await history.LoadMessageHistoryAsync(contact)).Select(m => m.Id));
    }

    /// <summary>
    /// As above in the same day's file, with a new message of three lines.
    /// </summary>
    [Fact]
    public async Task MultiLineMessageWrittenWhilePagingKeepsTheNextPortion()
    {
        var history = new HistoryInFiles { MessagesPortion = 2 };
        var contact = NewContact();
        var older = Enumerable.Range(1, 4).Select(i => Text($"message {i}", i)).ToList();
        foreach (var message in older)
            await history.WriteMessage(contact, message);
        var reader = NewContact();
        reader.Paths.HistoryFolder = contact.Paths.HistoryFolder;

        Assert.Equal(older.Skip(2).Select(m => m.Id), (await history.LoadMessageHistoryAsync(reader)).Select(m => m.Id));
        await history.WriteMessage(reader, Text("message 5\nsecond line\nthird line", 10));

        Assert.Equal(older.Take(2).Select(m => m.Id), (await history.LoadMessageHistoryAsync(reader)).Select(m => m.Id));
    }

    [Fact]
    public async Task MultiLineMessageKeepsItsLineBreaksWhenLoaded()
    {
        var history = new HistoryInFiles { MessagesPortion = 1 };
        var contact = NewContact();
        await history.WriteMessage(contact, Text("first line\nsecond line", 1));
        var reader = NewContact();
        reader.Paths.HistoryFolder = contact.Paths.HistoryFolder;

        var loaded = Assert.Single(await history.LoadMessageHistoryAsync(reader));

        Assert.Equal(new[] { "first line", "second line" }, Assert.Single(loaded.AllContent).Data.Split(Environment.NewLine));
    }

    [Fact]
    public async Task LastMessageDateIsFoundWhenTheLastMessageSpansSeveralLines()
    {
        var history = new HistoryInFiles();
        var contact = NewContact();
        await history.WriteMessage(contact, Text("one line", 1));
        await history.WriteMessage(contact, Text("first line\nsecond line", 2));

        Assert.Equal(DateTime.Today.AddMinutes(2), history.GetLastMessageDate(contact));
    }

    [Fact]
    public async Task MultiLineRobotLogKeepsItsLineBreaksWhenLoaded()
    {
        var history = new HistoryInFiles();
        var task = new LocalTaskContact { Paths = { HistoryFolder = Directory.CreateTempSubdirectory("runner-history").FullName } };
        var logs = new RobotLogsMessage("Run", "Expand", "Collapse", DateTime.Now, Guid.NewGuid(), Guid.NewGuid());
        await history.WriteMessage(task, logs);
        await history.WriteRobotLogContent(task, new TextContent("first line\nsecond line"));

        var loaded = Assert.Single(await history.LoadRobotLaunchLogsAsync(logs.LaunchId, logs.DateTime, task));

        Assert.Equal(new[] { "first line", "second line" }, loaded.Data.Trim().Split(Environment.NewLine));
    }

    /// <summary>
    /// A robot failure is written as several items of one message; here its exception text spans
    /// two lines, and the message is the one a portion of one ends at.
    /// </summary>
    [Fact]
    public async Task MessageOfSeveralItemsWithAMultiLineItemIsLoadedInOnePortion()
    {
        var history = new HistoryInFiles { MessagesPortion = 1 };
        var contact = NewContact();
        var first = Text("before the failure", 1);
        var failure = new RobotExceptionMessage("The robot failed", "Error:\nfile not found", "at Main()", DateTime.Today.AddMinutes(2), Guid.NewGuid());
        await history.WriteMessage(contact, first);
        await history.WriteMessage(contact, failure);
        var reader = NewContact();
        reader.Paths.HistoryFolder = contact.Paths.HistoryFolder;

        var loaded = Assert.Single(await history.LoadMessageHistoryAsync(reader));
        Assert.Equal(failure.Id, loaded.Id);
        Assert.Contains(loaded.AllContent, c => c.Data == "The robot failed");
        Assert.Equal(first.Id, Assert.Single(await history.LoadMessageHistoryAsync(reader)).Id);
    }
}
