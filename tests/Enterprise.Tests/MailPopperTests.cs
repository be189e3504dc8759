using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SolriVan.MailPopper.GetMailbox;
using SolriVan.MailPopper.Service;
using EwsStandIn;
using SolriVan.Shared;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 004, the mail popper. The POP3/IMAP tests need the Dovecot that tests/mail-server.sh starts
    /// (POP3 127.0.0.1:11110, IMAP 127.0.0.1:11143, user popper, Maildir under /tmp/popper-mail);
    /// the EWS tests start the stand-in stubs/Ews on a free port.
    /// </summary>
    [Collection("MailPopper")]
    public class MailPopperTests
    {
        /// <summary>
        /// Seeding writes into new. OnServer counts both new and cur, so a message the server has
        /// moved to cur after it was seen still counts as on the server.
        /// </summary>
        const string maildir = "/tmp/popper-mail/popper/Maildir";
        /// <summary>
        /// The folder of the test assembly. The shipped config and the service executable are
        /// expected to sit beside it.
        /// </summary>
        static string BinDir => Path.GetDirectoryName(typeof(MailPopperTests).Assembly.Location);

        /// <summary>
        /// An IDatabase that keeps each stored message text in a list. When fail is set it stores
        /// nothing and reports an internal error instead, which lets a test prove that deletion
        /// waits on a successful store.
        /// </summary>
        class Sink : IDatabase
        {
            public List<string> texts = new List<string>();
            public bool fail;
            /// <summary>
            /// The overload without a mailbox forwards with a null mailbox, so both entry points
            /// share the fail check and the list.
            /// </summary>
            public bool InsertRawMessage(string messageText, IError ierror = null, Context caller = null) => InsertRawMessage(messageText, null, ierror, caller);
            public bool InsertRawMessage(string messageText, Mailbox mailbox, IError ierror = null, Context caller = null)
            {
                // InternalError is called on ierror, so a caller that sets fail must pass an error
                // holder. The value it returns becomes the store result.
                if (fail)
                    return ierror.InternalError(caller, "database down");
                texts.Add(messageText);
                return true;
            }
        }

        /// <summary>
        /// A fresh error holder for each call, so no error state carries from one run or test into
        /// the next.
        /// </summary>
        static UserErrorImpl NewError() => new UserErrorImpl(Report.CreateReport(new Context()));

        /// <summary>
        /// Empties both new and cur first, so OnServer counts only these two messages. It then
        /// writes messages whose subjects are "Test 1" and "Test 2".
        /// </summary>
        static void SeedTwoMessages()
        {
            foreach (string sub in new[] { "new", "cur" })
                foreach (string f in Directory.GetFiles(Path.Combine(maildir, sub)))
                    File.Delete(f);
            for (int n = 1; n <= 2; n++)
            {
                // The tick prefix gives each run fresh file names, and the ".test{n}" suffix keeps
                // the two names apart even if both reads of Ticks return the same value.
                string path = Path.Combine(maildir, "new", $"{DateTime.Now.Ticks}.test{n}");
                File.WriteAllText(path, $"From: sender{n}@example.com\r\nTo: help@example.com\r\nSubject: Test {n}\r\nMessage-ID: <{n}@example.com>\r\n\r\nBody {n}\r\n");
            }
        }

        /// <summary>
        /// Counts the messages the server still holds. After a successful pop 0 means every message
        /// was deleted, and 2 means none was.
        /// </summary>
        static int OnServer() => Directory.GetFiles(Path.Combine(maildir, "new")).Length + Directory.GetFiles(Path.Combine(maildir, "cur")).Length;

        /// <summary>
        /// Logs in as user popper on 127.0.0.1. ForReal.Create must return an object, and Run's
        /// result is returned as the pop result. The using disposes the Popper even when an assert
        /// inside throws.
        /// </summary>
        static bool Pop(string protocol, int port, string password, Sink sink, UserErrorImpl ierror, ref int numRead)
        {
            using (Popper popper = new Popper(protocol, "127.0.0.1", port, false, "popper", password))
            {
                ForReal forReal = ForReal.Create(popper, sink, ierror, new Context());
                Assert.NotNull(forReal);
                return forReal.Run(new Mailbox { mailboxID = "1" }, ref numRead, ierror, new Context());
            }
        }

        // Job: start from the shipped config in console mode and answer the monitor over IPC.
        [Fact]
        public void ConsoleModeStartsFromConfigAndAnswersMonitor()
        {
            // A unique temporary folder holding a copy of the shipped config. It is passed with
            // -dir, so the service reads its config from there.
            string dir = Path.Combine(Path.GetTempPath(), "popper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(BinDir, "iService.MailPopper.config"), Path.Combine(dir, "iService.MailPopper.config"));
            // Standard input is redirected because the finally closes it and then expects exit
            // code 0. Closing input is the stop signal this test relies on.
            ProcessStartInfo start = new ProcessStartInfo("mono", $"\"{Path.Combine(BinDir, "iService.MailPopper.exe")}\" -console -dir \"{dir}\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                try
                {
                    SolriVan.MailPopper.Service.Monitor.Client client = new SolriVan.MailPopper.Service.Monitor.Client();
                    UserErrorImpl ierror = NewError();
                    bool connected = false;
                    // Tries up to 100 times, sleeping 200 ms after each failed try, which is about
                    // 20 seconds. It stops early once connected or when the process has already
                    // exited.
                    for (int i = 0; i < 100 && !connected && !process.HasExited; i++, System.Threading.Thread.Sleep(200))
                        connected = client.OpenClient(ierror, new Context());
                    Assert.True(connected, "monitor did not answer: " + ierror.error.Display());
                    Assert.True(client.IsConnected());
                    // Config read, then the main thread goes to the master databases it names.
                    string status = client.GetMainThreadStatus();
                    // The main thread reaches this status only after reading the config, so the
                    // test polls for up to 50 × 200 ms = 10 seconds.
                    for (int i = 0; i < 50 && status != "Checking for new tenants..."; i++, System.Threading.Thread.Sleep(200))
                        status = client.GetMainThreadStatus();
                    Assert.Equal("Checking for new tenants...", status);
                    // No SQL Server here, so no tenant and no tenant thread.
                    Assert.Equal(0, client.ThreadCount());
                    // With no tenant thread, asking for the status of thread 0 returns false.
                    Assert.False(client.GetThreadStatus(0, out _, out _, out _));
                }
                finally
                {
                    // Closing input asks the service to stop. The test waits 20 seconds and kills
                    // it only if it is still running. The exit code is checked outside the
                    // finally, so only when the try passed.
                    process.StandardInput.Close();
                    if (!process.WaitForExit(20000))
                        process.Kill();
                }
                Assert.Equal(0, process.ExitCode);
            }
        }

        // Job: pop a mailbox of two messages (POP3 and IMAP), store each, delete it on the server.
        [Theory]
        [InlineData("pop", 11110)]
        [InlineData("imap", 11143)]
        public void PopsTwoMessages(string protocol, int port)
        {
            // Seeding resets the Maildir, so the counts below are not affected by earlier tests.
            SeedTwoMessages();
            Sink sink = new Sink();
            UserErrorImpl ierror = NewError();
            int numRead = 0;
            Assert.True(Pop(protocol, port, "popper-secret", sink, ierror, ref numRead), ierror.error.Display());
            Assert.Null(ierror.userErrorMessage);
            Assert.Equal(2, numRead);
            // Takes each stored text's Subject line and trims the '\r' that splitting on '\n'
            // leaves. Sorting makes the check independent of the order the server hands out
            // messages.
            Assert.Equal(new[] { "Subject: Test 1", "Subject: Test 2" }, sink.texts.Select(t => t.Split('\n').First(l => l.StartsWith("Subject:")).TrimEnd('\r')).OrderBy(s => s));
            // 0 left in new and cur means each message was deleted after it was stored.
            Assert.Equal(0, OnServer());
        }

        // Rule: a body in another charset, sent 8bit, keeps its characters through the popper and
        // the parse.
        [Fact]
        public void EightBitLatin1BodyKeepsItsCharacters()
        {
            SeedTwoMessages();
            // Overwrites both seeded files with Latin-1 bytes, where é and è are single bytes
            // above 127. Any step that read the message as ASCII or UTF-8 would lose them.
            foreach (string f in Directory.GetFiles(Path.Combine(maildir, "new")))
                File.WriteAllBytes(f, System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes("From: a@example.com\r\nSubject: Caf\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: 8bit\r\n\r\nCafé crème\r\n"));
            Sink sink = new Sink();
            UserErrorImpl ierror = NewError();
            int numRead = 0;
            Assert.True(Pop("pop", 11110, "popper-secret", sink, ierror, ref numRead), ierror.error.Display());
            SolriVan.Shared.iService.MessageParse.Message mail = null;
            // Only the first stored text is parsed; both files hold the same bytes. The message
            // must come back through ProcessMessage_ with its plain body intact.
            Assert.True(MessageParse.ProcessMessage_(sink.texts[0], new Sample.StringSet(), ref mail, ierror, new Context()), ierror.error.Display());
            Assert.Equal("Café crème", mail.bodiesPlain.Single().TrimEnd());
        }

        // Rule: a message is deleted on the server only after it is stored.
        [Fact]
        public void MessageStaysOnServerWhenStoreFails()
        {
            SeedTwoMessages();
            UserErrorImpl ierror = NewError();
            int numRead = 0;
            // With the store failing, Run returns false, nothing counts as read, and both messages
            // must still be in the Maildir.
            Assert.False(Pop("pop", 11110, "popper-secret", new Sink { fail = true }, ierror, ref numRead));
            Assert.Equal(0, numRead);
            Assert.Equal(2, OnServer());
        }

        // Rule: mailbox problems are user errors (stored against the mailbox), not failures.
        [Theory]
        [InlineData("pop", 11110, "wrong", "Login failed")]
        [InlineData("pop", 1, "popper-secret", "Unable to connect")]
        public void MailboxProblemsAreUserErrors(string protocol, int port, string password, string expected)
        {
            // No seeding is needed, because both cases fail at login or connect before any message
            // is read.
            UserErrorImpl ierror = NewError();
            int numRead = 0;
            // Run still returns true: the problem shows up only in userErrorMessage. In the second
            // case the test expects nothing to be listening on port 1.
            Assert.True(Pop(protocol, port, password, new Sink(), ierror, ref numRead));
            Assert.Contains(expected, ierror.userErrorMessage);
            Assert.Equal(0, numRead);
        }

        static EwsServer StartEws()
        {
            EwsServer server = new EwsServer(0, "popper@example.com", "popper-secret", "app-id", "app-secret", "tenant-id");
            Ews.oAuthServer = server.url;
            return server;
        }

        static bool PopEws(string protocol, string url, string password, string secret, Sink sink, UserErrorImpl ierror, ref int numRead)
        {
            using (Popper popper = protocol == "ews"
                ? new Popper(protocol, url + "/EWS/Exchange.asmx", 0, false, "popper@example.com", password)
                : new Popper(protocol, null, 0, false, "popper@example.com", "app-id", secret, "tenant-id"))
                return ForReal.Create(popper, sink, ierror, new Context()).Run(new Mailbox { mailboxID = "1" }, ref numRead, ierror, new Context());
        }

        // Job: pop two messages over EWS, signed in by password ("ews") or by app token ("ews-oauth"); delete them when done.
        [Theory]
        [InlineData("ews")]
        [InlineData("ews-oauth")]
        public void PopsTwoMessagesOverEws(string protocol)
        {
            using (EwsServer server = StartEws())
            {
                for (int n = 1; n <= 2; n++)
                    server.Deliver($"From: sender{n}@example.com\r\nTo: popper@example.com\r\nSubject: Test {n}\r\n\r\nBody {n}\r\n");
                Sink sink = new Sink();
                UserErrorImpl ierror = NewError();
                int numRead = 0;
                Assert.True(PopEws(protocol, server.url, "popper-secret", "app-secret", sink, ierror, ref numRead), ierror.error.Display());
                Assert.Null(ierror.userErrorMessage);
                Assert.Equal(2, numRead);
                Assert.Equal(new[] { "Subject: Test 1", "Subject: Test 2" }, sink.texts.Select(t => t.Split('\n').First(l => l.StartsWith("Subject:")).TrimEnd('\r')).OrderBy(s => s));
                // An empty inbox shows that both messages were deleted after they were stored.
                Assert.Empty(server.inbox);
            }
        }

        // Rule: a refused password or secret, or an EWS server that does not answer, is a user error.
        [Theory]
        [InlineData("ews", "wrong", "app-secret", true, "Login failed")]
        [InlineData("ews-oauth", "popper-secret", "wrong", true, "Login failed")]
        [InlineData("ews", "popper-secret", "app-secret", false, "Unable to connect")]
        public void EwsProblemsAreUserErrors(string protocol, string password, string secret, bool answering, string expected)
        {
            using (EwsServer server = StartEws())
            {
                // One message is delivered, so Assert.Single at the end proves a failed sign-in
                // deleted nothing.
                server.Deliver("Subject: Test\r\n\r\nBody\r\n");
                if (!answering)
                    server.Dispose();
                UserErrorImpl ierror = NewError();
                int numRead = 0;
                Assert.True(PopEws(protocol, server.url, password, secret, new Sink(), ierror, ref numRead), ierror.error.Display());
                Assert.Contains(expected, ierror.userErrorMessage);
                Assert.Equal(0, numRead);
                Assert.Single(server.inbox);
            }
        }

        // Job: the SMTP job sends a message through an "ews" mailbox; a no-send run hands nothing over.
        [Fact]
        public void SmtpSenderSendsThroughEwsUnlessNoSend()
        {
            using (EwsServer server = StartEws())
            {
                SmtpSender sender = new SmtpSender("ews", server.url + "/EWS/Exchange.asmx", 0, false, "popper@example.com", "popper-secret", null, null, null);
                UserErrorImpl ierror = NewError();
                string errorMessage = null;
                Assert.True(sender.CreateMessage("ref-1", "popper@example.com", "customer@example.com", null, null, "Answer", "Body text", null, out SmtpSender.Message message, ierror, new Context()));
                try
                {
                    // allowSMTPSend is static, so the finally sets it back to true even if an
                    // assert throws. Later sends in this and other tests depend on that.
                    RuntimeOptions.allowSMTPSend = false;
                    Assert.True(message.Send(sender, ref errorMessage, ierror, new Context()));
                    Assert.Empty(server.sent);
                }
                finally
                {
                    RuntimeOptions.allowSMTPSend = true;
                }
                Assert.True(message.Send(sender, ref errorMessage, ierror, new Context()), ierror.error.Display());
                Assert.Null(errorMessage);
                string sent = Assert.Single(server.sent);
                Assert.Contains("Subject: Answer", sent);
                Assert.Contains("To: customer@example.com", sent);
            }
        }

        // Rule: the config lists every <database>; a missing attribute fails the read.
        [Fact]
        public void ConfigReadsEveryDatabaseAndRejectsMissingAttribute()
        {
            string file = Path.GetTempFileName();
            // Two database elements are separated by an unrelated <other/> element. The read must
            // return exactly the two databases in file order and skip the other element.
            File.WriteAllText(file, "<x><databases><database server='127.0.0.1' name='m1' userID='u' password='p'/><other/><database server='h2' name='m2' userID='u2' password='p2'/></databases></x>");
            SolriVan.MailPopper.Service.Config.Service settings = null;
            Assert.True(SolriVan.MailPopper.Service.Config.Config.ReadConfig(file, ref settings, NewError(), new Context()));
            Assert.Equal(new[] { "127.0.0.1/m1/u/p", "h2/m2/u2/p2" }, settings.databases.Select(d => $"{d.serverName}/{d.databaseName}/{d.userName}/{d.password}"));
            // Reading needs no write access: a config another program holds open for reading still reads.
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.True(SolriVan.MailPopper.Service.Config.Config.ReadConfig(file, ref settings, NewError(), new Context()));

            // Same layout but without the password attribute, which must make ReadConfig return
            // false.
            File.WriteAllText(file, "<x><databases><database server='127.0.0.1' name='m1' userID='u'/></databases></x>");
            Assert.False(SolriVan.MailPopper.Service.Config.Config.ReadConfig(file, ref settings, NewError(), new Context()));
        }

        // Rule: thread start offsets are spread: every offset once per cycle, the second far from the first.
        [Fact]
        public void FibonacciSpanHandsOutEveryOffsetOncePerCycle()
        {
            // With a span of 10, ten calls return 0 and then 5, half the span away. The ten values
            // are 0 to 9, each once, and the eleventh call starts the cycle again at 0.
            FibonacciSpan span = new FibonacciSpan(10);
            int[] starts = Enumerable.Range(0, 10).Select(_ => span.NextStart()).ToArray();
            Assert.Equal(new[] { 0, 5 }, starts.Take(2));
            Assert.Equal(Enumerable.Range(0, 10), starts.OrderBy(s => s));
            Assert.Equal(0, span.NextStart());
        }
    }
}
