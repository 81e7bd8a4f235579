using System.Net.Mail;
using Activities.Email;
using MimeKit;
using VALVINOR;
using VALVINOR.Core.Base;

namespace NetworkActivities.Tests;

/// <summary>
/// Debian's aiosmtpd (SMTP with STARTTLS on a self-signed certificate) delivering into a Maildir
/// that Debian's dovecot serves by IMAP and POP3 to one password user, all on free loopback ports.
/// </summary>
public sealed class MailTests : IDisposable
{
    private const string Address = "robot@example.test";
    private readonly int _smtp = Server.FreePort(), _imap = Server.FreePort(), _pop3 = Server.FreePort();
    private readonly Server _dovecot, _aiosmtpd;

    public MailTests()
    {
        var dir = Server.NewDir("mail");
        foreach (var folder in new[] { "Maildir", "Maildir/.Archive" })
        {
            foreach (var sub in new[] { "cur", "new", "tmp" })
            {
                Directory.CreateDirectory($"{dir}/{folder}/{sub}");
            }
        }

        // Mail is read as nobody when dovecot runs as root, else as the current user.
        var root = Environment.UserName == "root";
        foreach (var path in Directory.GetFileSystemEntries($"{dir}/Maildir", "*", SearchOption.AllDirectories).Append($"{dir}/Maildir"))
        {
            File.SetUnixFileMode(path, (UnixFileMode)0b111_111_111);
        }

        File.WriteAllText($"{dir}/passwd", $"{Address}:{{PLAIN}}secret::::::\n");
        File.WriteAllText($"{dir}/dovecot.conf", $$"""
            base_dir = {{dir}}/run
            state_dir = {{dir}}/state
            log_path = {{dir}}/dovecot.log
            protocols = imap pop3
            listen = 127.0.0.1
            ssl = no
            disable_plaintext_auth = no
            default_internal_user = {{(root ? "dovecot" : Environment.UserName)}}
            default_login_user = {{(root ? "dovenull" : Environment.UserName)}}
            mail_location = maildir:{{dir}}/Maildir
            passdb {
              driver = passwd-file
              args = {{dir}}/passwd
            }
            userdb {
              driver = static
              args = uid={{(root ? "nobody" : Environment.UserName)}} gid={{(root ? "nogroup" : Environment.UserName)}} home={{dir}}/Maildir
            }
            service imap-login {
              chroot =
              inet_listener imap {
                port = {{_imap}}
              }
              inet_listener imaps {
                port = 0
              }
            }
            service pop3-login {
              chroot =
              inet_listener pop3 {
                port = {{_pop3}}
              }
              inet_listener pop3s {
                port = 0
              }
            }
            """);
        Server.Run("openssl", $"req -x509 -newkey ec -pkeyopt ec_paramgen_curve:prime256v1 -nodes -days 1 -subj /CN=mail.test -keyout {dir}/key.pem -out {dir}/cert.pem");
        _dovecot = Server.Start(dir, "/usr/sbin/dovecot", $"-F -c {dir}/dovecot.conf", "127.0.0.1", _imap, _pop3);
        // System.Net.Mail writes no Message-ID; the mail server adds one, as an MTA does.
        var smtpDir = Server.NewDir("smtp");
        File.WriteAllText($"{smtpDir}/mta.py", """
            import email.utils
            from aiosmtpd.handlers import Mailbox
            from aiosmtpd.main import main

            class Mta(Mailbox):
                def handle_message(self, message):
                    if 'Message-ID' not in message:
                        message['Message-ID'] = email.utils.make_msgid()
                    super().handle_message(message)

            if __name__ == '__main__':
                main()
            """);
        _aiosmtpd = Server.Start(smtpDir, "/usr/bin/python3",
            $"{smtpDir}/mta.py -n -l 127.0.0.1:{_smtp} --tlscert {dir}/cert.pem --tlskey {dir}/key.pem -c mta.Mta {dir}/Maildir", "127.0.0.1", _smtp);
    }

    public void Dispose()
    {
        _aiosmtpd.Dispose();
        _dovecot.Dispose();
    }

    private ScriptBuilder Send(ScriptBuilder builder, string attachment) => builder
        .WithStep<SendSMTPMailMessage>()
            .WithPropertyValue(nameof(SendSMTPMailMessage.Server), "127.0.0.1")
            .WithPropertyValue(nameof(SendSMTPMailMessage.Port), _smtp)
            .WithPropertyValue(nameof(SendSMTPMailMessage.IgnoreCertCheck), true)
            .WithPropertyValue(nameof(SendSMTPMailMessage.Email), Address)
            .WithPropertyValue(nameof(SendSMTPMailMessage.Password), "secret")
            .WithPropertyValue(nameof(SendSMTPMailMessage.To), Address)
            .WithPropertyValue(nameof(SendSMTPMailMessage.Subject), "Report")
            .WithPropertyValue(nameof(SendSMTPMailMessage.Body), "See the numbers.")
            .WithPropertyExpression(nameof(SendSMTPMailMessage.Attachments), $"new List<string> {{ @\"{attachment}\" }}");

    private ScriptBuilder ReadImap(ScriptBuilder builder, string folder, string result) => builder
        .WithStep<GetIMapMailMessages>().WithOption(0)
            .WithPropertyValue(nameof(GetIMapMailMessages.Server), "127.0.0.1")
            .WithPropertyValue(nameof(GetIMapMailMessages.Port), _imap)
            .WithPropertyValue(nameof(GetIMapMailMessages.Ssl), false)
            .WithPropertyValue(nameof(GetIMapMailMessages.Email), Address)
            .WithPropertyValue(nameof(GetIMapMailMessages.Password), "secret")
            .WithPropertyValue(nameof(GetIMapMailMessages.FolderName), folder)
            .WithPropertyValue(nameof(GetIMapMailMessages.TimeOut), 10)
            .WithPropertyExpression(nameof(GetIMapMailMessages.Messages), result);

    [Fact]
    public async Task SentMailIsReadByImapAndPop3ThenMovedAndItsAttachmentSaved()
    {
        var attachment = Path.Combine(_dovecot.Dir, "numbers.csv");
        File.WriteAllText(attachment, "a;b\n1;2");
        var builder = Send(new ScriptBuilder()
            .WithScriptVariables("imap", typeof(List<MimeMessage>))
            .WithScriptVariables("archived", typeof(List<MimeMessage>))
            .WithScriptVariables("pop", typeof(List<MailMessage>))
            .WithScriptVariables("paths", typeof(List<string>)), attachment);
        builder = ReadImap(builder, "INBOX", "imap")
            .WithStep<GetPOP3MailMessages>()
                .WithPropertyValue(nameof(GetPOP3MailMessages.Server), "127.0.0.1")
                .WithPropertyValue(nameof(GetPOP3MailMessages.Port), _pop3)
                .WithPropertyValue(nameof(GetPOP3MailMessages.Ssl), false)
                .WithPropertyValue(nameof(GetPOP3MailMessages.Email), Address)
                .WithPropertyValue(nameof(GetPOP3MailMessages.Password), "secret")
                .WithPropertyExpression(nameof(GetPOP3MailMessages.Result), "pop")
            .WithStep<GetAttachments>().WithOption(1)
                .WithPropertyExpression(nameof(GetAttachments.MailMessage), "pop[0]")
                .WithPropertyValue(nameof(GetAttachments.Folder), $"{_dovecot.Dir}/saved")
                .WithPropertyExpression(nameof(GetAttachments.Paths), "paths")
            .WithStep<MoveIMapMailMessages>().WithOption(0)
                .WithPropertyValue(nameof(MoveIMapMailMessages.Server), "127.0.0.1")
                .WithPropertyValue(nameof(MoveIMapMailMessages.Port), _imap)
                .WithPropertyValue(nameof(MoveIMapMailMessages.Ssl), false)
                .WithPropertyValue(nameof(MoveIMapMailMessages.Email), Address)
                .WithPropertyValue(nameof(MoveIMapMailMessages.Password), "secret")
                .WithPropertyValue(nameof(MoveIMapMailMessages.FromFolderName), "INBOX")
                .WithPropertyValue(nameof(MoveIMapMailMessages.ToFolderName), "Archive")
                .WithPropertyExpression(nameof(MoveIMapMailMessages.MessagesSummary), "imap[0]");
        var script = ReadImap(builder, "Archive", "archived")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "imap.Count + \" \" + imap[0].Subject + \" \" + imap[0].TextBody.Trim() + \" \" + imap[0].Attachments.Count()")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "pop.Count + \" \" + pop[0].Subject + \" \" + pop[0].From.Address")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "Path.GetFileName(paths[0]) + \" \" + File.ReadAllText(paths[0])")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "archived.Count + \" \" + archived[0].Subject")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "1 Report See the numbers. 1", "1 Report " + Address, "numbers.csv a;b\n1;2", "1 Report" }, run.Log);
    }

    [Fact]
    public async Task MissingAttachmentStopsTheSending()
    {
        var run = await RobotRun.RunAsync(Send(new ScriptBuilder(), "/nothing/here.csv").Build());

        Assert.StartsWith("Paths or Files names are invalid (Parameter 'Files to sending'): ", Assert.Single(run.Errors));
    }
}
