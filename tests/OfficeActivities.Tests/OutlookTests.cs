using Activities.Office.Outlook;
using Activities.Office.Outlook.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using VALVINOR;

namespace OfficeActivities.Tests;

/// <summary>
/// Outlook is a host program; these run against its stand-in (stubs/NetOffice.OutlookApi), whose
/// Drafts folder the test reads back.
/// </summary>
public class OutlookTests
{
    private const string LastDraft = "(NetOffice.OutlookApi.MailItem)System.Linq.Enumerable.Last(new NetOffice.OutlookApi.Application().Session" +
        ".GetDefaultFolder(NetOffice.OutlookApi.Enums.OlDefaultFolders.olFolderDrafts).Items)";

    [Fact]
    public async Task SavesADraftWithAnAttachmentAndSetsANewCategory()
    {
        var attachment = Path.Combine(Directory.CreateTempSubdirectory("outlook").FullName, "report.txt");
        File.WriteAllText(attachment, "numbers");
        var script = new ScriptBuilder()
            .WithStep<SendMailMessage>()
                .WithPropertyValue(nameof(SendMailMessage.CreateDraft), true)
                .WithPropertyValue(nameof(SendMailMessage.To), "ann@example.com")
                .WithPropertyValue(nameof(SendMailMessage.Subject), "Quarterly report")
                .WithPropertyValue(nameof(SendMailMessage.Body), "See the attachment.")
                .WithPropertyValue(nameof(SendMailMessage.Attachment), attachment)
            .WithStep<SetCategoryOnMailMessage>().WithOption(0)
                .WithPropertyExpression(nameof(SetCategoryOnMailMessage.MailMessage), LastDraft)
                .WithPropertyValue(nameof(SetCategoryOnMailMessage.Category), " Reports ")
                .WithPropertyValue(nameof(SetCategoryOnMailMessage.AddCategoryIfNotExist), true)
                .WithPropertyValue(nameof(SetCategoryOnMailMessage.AddCategoryColor), CategoryColorEnum.CategoryColorTeal)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        var drafts = new Application().Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
        var draft = (MailItem)drafts.Items.Last();
        Assert.Equal(("ann@example.com", "Quarterly report", "See the attachment.", "Reports"), (draft.To, draft.Subject, draft.Body, draft.Categories));
        Assert.Equal("report.txt", Assert.Single(draft.Attachments).FileName);
        Assert.Equal(OlCategoryColor.olCategoryColorTeal, drafts.Store.Categories.Single(c => c.Name == "Reports").Color);
    }

    [Fact]
    public async Task ForwardingWithoutOldAttachmentsDropsEveryOne()
    {
        var folder = Directory.CreateTempSubdirectory("outlook").FullName;
        File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
        File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
        File.WriteAllText(Path.Combine(folder, "c.txt"), "c");
        var script = new ScriptBuilder()
            .WithStep<SendMailMessage>()
                .WithPropertyValue(nameof(SendMailMessage.CreateDraft), true)
                .WithPropertyValue(nameof(SendMailMessage.Subject), "Three files")
                .WithPropertyValue(nameof(SendMailMessage.Attachment), folder)
            .WithStep<SendMailMessage>()
                .WithPropertyValue(nameof(SendMailMessage.CreateDraft), true)
                .WithPropertyExpression(nameof(SendMailMessage.ForwardMessage), LastDraft)
                .WithPropertyValue(nameof(SendMailMessage.SaveAttachmentsOldMessage), false)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        var draft = (MailItem)new Application().Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Last();
        Assert.Equal("FW: Three files", draft.Subject);
        Assert.Empty(draft.Attachments);
    }

    [Fact]
    public async Task AnUnknownCategoryIsRefusedWhenNotToBeAdded()
    {
        var script = new ScriptBuilder()
            .WithStep<SendMailMessage>()
                .WithPropertyValue(nameof(SendMailMessage.CreateDraft), true)
                .WithPropertyValue(nameof(SendMailMessage.Subject), "Draft")
            .WithStep<SetCategoryOnMailMessage>().WithOption(0)
                .WithPropertyExpression(nameof(SetCategoryOnMailMessage.MailMessage), LastDraft)
                .WithPropertyValue(nameof(SetCategoryOnMailMessage.Category), "No such category")
            .Build();

        var run = await RobotRun.RunAsync(script);

        // Resources.SetCategoryOnMailMessage_CategoryNotExistsError.
        Assert.StartsWith("CategoryNotExists Error", Assert.Single(run.Errors));
    }
}
