// Tests of 009, the SOAP web service, run without a database: every web-method group through its
// own service class as far as it goes (the request pipeline of Helper.cs up to the master
// connection), the checks a work method makes before the database, the session rule, the result
// cleaning, the enum names on the wire against the proxy's (010), and the raw-mail parser that
// the MailProcessor group hands mail to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Sample;
using SolriVan.iService.WebService;
using SolriVan.iService.WebService.Services;
using SolriVan.Shared;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;
using Xunit;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using Message = SolriVan.Shared.iService.MessageParse.Message;
using Session = SolriVan.iService.WebService.Session;
using Skills = SolriVan.iService.WebService.Services.Skills.Skills;
using MessageQueue = SolriVan.iService.WebService.Services.MessageQueue.MessageQueue;
using Topics = SolriVan.iService.WebService.Services.Topics.Topics;
using Filters = SolriVan.iService.WebService.Services.Filters.Filters;
using Action = SolriVan.Shared.iService.Objects.Action;
using Answer = SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswer;
using AnswerAction = SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswerAction;

namespace Enterprise.Tests
{
    public class WebServiceTests : IDisposable
    {
        readonly Report report = Report.CreateReport(new Context());
        readonly UserErrorImpl ierror;
        readonly string logDir = Path.Combine(Path.GetTempPath(), "ws-tests-" + Guid.NewGuid().ToString("N"));

        public WebServiceTests()
        {
            ierror = new UserErrorImpl(report);
            Directory.CreateDirectory(logDir);
        }

        public void Dispose()
        {
            MasterData.testMaster = null;
            HelperOptions.useTransactions = true;
            Directory.Delete(logDir, true);
        }

        // The asmx hands itself to each service as the owner of the SessionID SOAP header.
        class Owner : ISessionOwner
        {
            public SessionID Session { get; set; }
        }

        // A master as the web service builds it from Web.config, pointed at a port where no
        // SQL Server listens.
        static Master UnreachableMaster()
        {
            Master master = new Master("127.0.0.1,1", "iService", "sa", "secret");
            master.connectString = "server=127.0.0.1,1;database=iService;user id=sa;password=secret;Connect Timeout=3";
            return master;
        }

        // ---- jobs ----

        // The 33 groups of web methods, one service interface each (the asmx forwards to them).
        public static IEnumerable<object[]> Groups()
        {
            return typeof(ISkills).Assembly.GetExportedTypes()
                .Where(t => t.IsInterface && t.Namespace == "SolriVan.iService.WebService.Services")
                .OrderBy(t => t.Name).Select(t => new object[] { t.Name });
        }

        [Fact]
        public void EveryGroupOfTheAsmxHasItsInterface()
        {
            Assert.Equal(33, Groups().Count());
        }

        // Job: each web method of a group runs the request pipeline (a fresh report, the master
        // under MasterData.MasterLock, its connection). With the master's SQL Server unreachable
        // the call does not throw: the client gets "Internal error. Check server logs." and the
        // report in its errors list (or false, or an empty result), and the report goes to the
        // method's log file beside the asmx.
        [Theory]
        [MemberData(nameof(Groups))]
        public void WebMethodGroupReportsAnUnreachableMaster(string group)
        {
            Type contract = typeof(ISkills).Assembly.GetType("SolriVan.iService.WebService.Services." + group);
            Type service = typeof(ISkills).Assembly.GetExportedTypes().Single(t => t.IsClass && contract.IsAssignableFrom(t));
            ConstructorInfo create = service.GetConstructor(new[] { typeof(string), typeof(ISessionOwner), typeof(string), typeof(string) });
            Assert.NotNull(create);
            MasterData.testMaster = UnreachableMaster();
            HelperOptions.useTransactions = false;

            foreach (MethodInfo method in contract.GetMethods())
            {
                string log = Path.Combine(logDir, "iService.asmx." + method.Name + ".log");
                Owner owner = new Owner { Session = new SessionID { sessionGuid = Guid.NewGuid().ToString() } };
                object serviceObject = create.Invoke(new object[] { "localhost", owner, "127.0.0.1", log });
                object result = method.Invoke(serviceObject, method.GetParameters().Select(p => Dummy(p.ParameterType)).ToArray());

                string where = group + "." + method.Name;
                if (result is bool)
                    Assert.False((bool)result, where);
                FieldInfo errorsField = result == null ? null : result.GetType().GetField("errors");
                if (errorsField != null && errorsField.FieldType == typeof(List<string>))
                {
                    List<string> errors = (List<string>)errorsField.GetValue(result);
                    Assert.Contains("Internal error. Check server logs.", errors);
                    Assert.Contains(errors, e => e.StartsWith("At: ") && e.Contains("GetConnection"));
                }
                Assert.True(File.Exists(log), where);
                Assert.Contains("GetConnection", File.ReadAllText(log));
            }
        }

        static object Dummy(Type type)
        {
            if (type == typeof(string)) return "1";
            if (type.IsArray) return System.Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType) return Activator.CreateInstance(type);
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        // Job: before reading the database a work method checks the caller's rights; a caller
        // without them gets "Access denied" as a user error, and the call still succeeds.
        [Fact]
        public void WorkMethodRefusesACallerWithoutTheRight()
        {
            Skills.SkillsGetAllResult work = new Skills.SkillsGetAllResult();
            work.tenant = new Tenant(null, "acme", "localhost", "main", "sa", "pw");
            work.accessRights = new AccessRights.Right.List();

            Assert.True(work.SkillsGetAllWork(null, ierror, new Context()));
            Assert.Equal("Access denied (Tab.Top.AdminTools)", ierror.userErrorMessage);
            Assert.Empty(work.result.skills);
        }

        // Job: each answer the queue page sends for Save & Resolve, Reject and the preview reaches
        // its 006 step (the preview saves the draft first); without a database the step stops at
        // its first database read, not at "Invalid action specified".
        [Theory]
        [InlineData(AnswerAction.NOSEND_SAVE_RESOLVE, "MessageQueueSaveResolve.Execute")]
        [InlineData(AnswerAction.QA_REJECT, "MessageQueueQAReject.Execute")]
        [InlineData(AnswerAction.CHECK_FINALIZED_HTML, "MessageQueueSaveDraft.Execute")]
        [InlineData(AnswerAction.CHECK_FINALIZED_TEXT, "MessageQueueSaveDraft.Execute")]
        public void QueueAnswerReachesItsStep(AnswerAction action, string step)
        {
            MessageQueue.MessageQueueAnswerResult work = new MessageQueue.MessageQueueAnswerResult();
            work.tenant = new Tenant(null, "acme", "localhost", "main", "sa", "pw");
            work.callingAgent = new Contact(work.tenant.contacts);
            // Cached data loads at most once; this marks the bare agent (no segments) as loaded.
            work.callingAgent.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            work.accessRights = new AccessRights.Right.List();
            work.accessRights.Add(work.tenant.accessRights.rightTabTopMessageQueue.right = new AccessRights.Right { rightID = "1" });

            Context context = NoServer(work.tenant);

            Assert.False(work.MessageQueueAnswerWork(new[] { "7" }, new Answer { action = action }, null, ierror, context));
            Assert.DoesNotContain("Invalid action", report.Display());
            Assert.Contains(step, report.Display());
            Assert.Contains("Connection.Invoke", report.Display());
        }

        // A connection to no server: its first query fails.
        static Context NoServer(Tenant tenant)
        {
            return new Context { tenant = tenant, connection = (SolriVan.Shared.Database.Connection)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SolriVan.Shared.Database.Connection)) };
        }

        // Job: like the other topic calls, the list of a topic's property definitions needs, beyond
        // the tab rights, the right to administer the topic's segment.
        [Fact]
        public void TopicPropertyDefinitionsNeedTheTopicsSegment()
        {
            Topics.TopicsGetPropertyDefinitionListResult work = new Topics.TopicsGetPropertyDefinitionListResult();
            work.tenant = new Tenant(null, "acme", "localhost", "main", "sa", "pw");
            work.callingAgent = new Contact(work.tenant.contacts);
            work.callingAgent.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            work.accessRights = new AccessRights.Right.List();
            work.accessRights.Add(work.tenant.accessRights.rightTabTopAdminTools.right = new AccessRights.Right { rightID = "1" });
            work.accessRights.Add(work.tenant.accessRights.rightTabAdminSegments.right = new AccessRights.Right { rightID = "2" });
            work.accessRights.Add(work.tenant.accessRights.rightTabSegmentsTopics.right = new AccessRights.Right { rightID = "3" });
            work.tenant.topics._topicIDs = new StringSet("7");
            work.tenant.topics._topics.Add(new Topic { topicID = "7", segmentID = "4" });

            Assert.True(work.TopicsGetPropertyDefinitionListWork("7", null, ierror, NoServer(work.tenant)), report.Display());
            Assert.Equal("Access denied to segment.", ierror.userErrorMessage);
            Assert.Empty(work.result.properties);
        }

        // Job: deleting a filter shows, and then detaches, the other filters and the alerts whose
        // actions run it; these come from the actions, before the procedure that finds the
        // topics, mailboxes and groups (where the run stops without a database).
        [Fact]
        public void FilterDeleteEffectsListTheActionsThatRunIt()
        {
            Tenant tenant = new Tenant(null, "acme", "localhost", "main", "sa", "pw");
            tenant.filters._filterIDs = new StringSet("5", "6", "8");
            foreach (string id in tenant.filters._filterIDs.Values)
            {
                tenant.filters._filterNameForID[id] = "Filter " + id;
                tenant.filters._filterSegmentIDForID[id] = "1";
            }
            tenant.filters._filters.Add(new Filter { filterID = "5" });
            tenant.filters._filters.Add(new Filter { filterID = "6", actionID = "60" });
            tenant.filters._filters.Add(new Filter { filterID = "8", actionID = "80" });
            tenant.actions.actionIDs = new StringSet("60", "80", "90");
            tenant.actions.actions.Add(new Action { actionID = "60", steps = { new SolriVan.Shared.iService.Objects.ActionSteps.Filter { filterID = "5" } } });
            tenant.actions.actions.Add(new Action { actionID = "80", steps = { new SolriVan.Shared.iService.Objects.ActionSteps.Filter { filterID = "6" } } });
            tenant.actions.actions.Add(new Action { actionID = "90", steps = { new SolriVan.Shared.iService.Objects.ActionSteps.Filter { filterID = "5" } } });
            Alert alert = new Alert(tenant.alerts) { alertID = "3", name = "Late", actionID = "90" };
            // Cached data loads at most once; this marks the alert list and the alert as loaded.
            tenant.alerts.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            alert.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            tenant.alerts.alertsByID.Add(alert);

            SolriVan.iService.WebService.Services.Filters.FiltersDeleteEffectResult effects = new SolriVan.iService.WebService.Services.Filters.FiltersDeleteEffectResult();
            Assert.False(Filters.FiltersDeleteEffectResult.GetEffects(null, "5", ref effects, ierror, NoServer(tenant)));
            Assert.Equal(new[] { "6" }, effects.filters.Select(f => f.filterID));
            Assert.Equal(new[] { "Filter 6" }, effects.filters.Select(f => f.name));
            Assert.Equal(new[] { "3" }, effects.alerts.Select(a => a.alertID));
            Assert.Contains("Parameter 0: @filterID", report.Display());
        }

        // ---- rules ----

        // A session counts only from the IP address it was created from; anything else, or no
        // session, makes the call anonymous. A request without a session id needs no database.
        [Fact]
        public void SessionHoldsOnlyFromItsOwnAddress()
        {
            Session session = new Session { ipAddress = "10.0.0.5", sessionGuid = Guid.NewGuid().ToString() };
            Assert.True(SessionManager.VerifySession(session, "10.0.0.5", ierror));
            Assert.False(SessionManager.VerifySession(session, "10.0.0.6", ierror));
            Assert.False(SessionManager.VerifySession(session, "10.0.0.50", ierror));
            Assert.False(SessionManager.VerifySession(null, "10.0.0.5", ierror));
            session.sessionGuid = null;
            Assert.False(SessionManager.VerifySession(session, "10.0.0.5", ierror));

            Session found = new Session();
            Assert.True(SessionManager.GetSession(null, ref found, ierror, new Context()));
            Assert.Null(found);
            Assert.False(report.HasError(), report.Display());
        }

        // Results go out as XML 1.0: characters it can not carry are removed from the strings
        // marked [CleanThisString] in classes marked [CleanThisClass], through [CleanThisList]
        // lists; other strings stay. A result re-initialised after an error keeps its errors.
        [Fact]
        public void ResultCleaningAndErrorsFollowTheMarks()
        {
            ServiceResultImpl<MessageSearch.MessageSearchResult> search = new ServiceResultImpl<MessageSearch.MessageSearchResult>();
            MessageSearch.MessageSearchResultList row = new MessageSearch.MessageSearchResultList();
            row.subject = "Re:\u0001 bill\uFFFE";
            row.interactionID = "7\u0001";
            search.result.interactions.Add(row);
            search.Clean();
            Assert.Equal("Re: bill", search.result.interactions[0].subject);
            Assert.Equal("7\u0001", search.result.interactions[0].interactionID);

            ServiceResultImpl<MyQueue.MessageQueueGetDetailsResult> details = new ServiceResultImpl<MyQueue.MessageQueueGetDetailsResult>();
            details.result.reCC = "a@b.example\u000B";
            details.result.status = "\u000B";
            details.Clean();
            Assert.Equal("a@b.example", details.result.reCC);
            Assert.Equal("\u000B", details.result.status);

            search.AddResultError(new Context(), "Topic {0} is gone.", 12);
            search.result.resultCount = 3;
            search.Initialize(false, ierror, new Context());
            Assert.Equal(0, search.result.resultCount);
            Assert.Equal(new[] { "Topic 12 is gone." }, search.result.errors);
            search.ClearResultErrors();
            Assert.Empty(search.result.errors);
        }

        // Enums cross the wire by member name: every enum the service's methods take or return
        // (also inside their result classes) has a proxy enum of the same name with the same
        // members, or the client gets SOAP faults or silent default values.
        [Fact]
        public void WireEnumsMatchTheProxy()
        {
            Dictionary<string, Type> server = new Dictionary<string, Type>();
            HashSet<Type> seen = new HashSet<Type>();
            foreach (object[] group in Groups())
                foreach (MethodInfo method in typeof(ISkills).Assembly.GetType("SolriVan.iService.WebService.Services." + group[0]).GetMethods())
                {
                    CollectEnums(method.ReturnType, seen, server);
                    foreach (ParameterInfo parameter in method.GetParameters())
                        CollectEnums(parameter.ParameterType, seen, server);
                }
            Dictionary<string, Type> proxy = typeof(SampleProxy.iService.ThreadSortColumn).Assembly.GetTypes().Where(t => t.IsEnum && t.Namespace == "SampleProxy.iService")
                .ToDictionary(t => t.Name);

            Assert.Contains("ThreadSortColumn", server.Keys);
            Assert.Contains("AgentEmailAction", server.Keys);
            foreach (KeyValuePair<string, Type> wire in server)
            {
                Assert.True(proxy.ContainsKey(wire.Key), "proxy lacks enum " + wire.Key);
                Assert.Equal(WireNames(wire.Value), WireNames(proxy[wire.Key]));
            }
        }

        static void CollectEnums(Type type, HashSet<Type> seen, Dictionary<string, Type> enums)
        {
            if (type.IsByRef || type.IsArray)
                type = type.GetElementType();
            if (!seen.Add(type) || type.Assembly == typeof(object).Assembly && !type.IsGenericType)
                return;
            if (type.IsEnum)
            {
                XmlTypeAttribute xmlType = type.GetCustomAttribute<XmlTypeAttribute>();
                enums[xmlType != null && !string.IsNullOrEmpty(xmlType.TypeName) ? xmlType.TypeName : type.Name] = type;
                return;
            }
            foreach (Type argument in type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes)
                CollectEnums(argument, seen, enums);
            if (type.Assembly == typeof(object).Assembly)
                return;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (field.GetCustomAttribute<XmlIgnoreAttribute>() == null)
                    CollectEnums(field.FieldType, seen, enums);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanRead && property.CanWrite && property.GetCustomAttribute<XmlIgnoreAttribute>() == null)
                    CollectEnums(property.PropertyType, seen, enums);
        }

        static string[] WireNames(Type enumType)
        {
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetCustomAttribute<XmlEnumAttribute>() != null ? f.GetCustomAttribute<XmlEnumAttribute>().Name : f.Name)
                .OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        // ---- mail parsing (MailProcessorProcessRawMail) ----

        static string Mail(params string[] lines) { return string.Join("\r\n", lines) + "\r\n"; }

        // Job: a raw mail becomes the message the MailProcessor files: the sender (RFC 2047 name),
        // the subject, the other To/Cc recipients without our own addresses and the sender (for
        // the reply's CC), the text and html bodies, and the attachment as a fragment of the raw
        // mail. A delivery report then marks the mail as a bounce of our message.
        [Fact]
        public void RawMailBecomesTheMessageToFile()
        {
            string raw = Mail(
                "Return-Path: <jm@example.com>",
                "From: =?utf-8?Q?J=C3=BCrgen_M=C3=BCller?= <jm@example.com>",
                "To: Help Desk <help@acme.example>, ann@example.com",
                "Cc: \"Lee, Bo\" <bo@example.com>, jm@example.com, HELP@acme.example",
                "Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Rückfrage [ref#: 12-34]")) + "?=",
                "MIME-Version: 1.0",
                "Content-Type: multipart/mixed; boundary=\"outer\"",
                "",
                "--outer",
                "Content-Type: multipart/alternative; boundary=\"inner\"",
                "",
                "--inner",
                "Content-Type: text/plain; charset=utf-8",
                "Content-Transfer-Encoding: quoted-printable",
                "",
                "Gr=C3=BC=C3=9Fe",
                "--inner",
                "Content-Type: text/html; charset=utf-8",
                "Content-Transfer-Encoding: 8bit",
                "",
                "<p>Grüße</p>",
                "--inner--",
                "--outer",
                "Content-Type: application/pdf; name=\"bill.pdf\"",
                "Content-Disposition: attachment; filename=\"bill.pdf\"",
                "Content-Transfer-Encoding: base64",
                "",
                Convert.ToBase64String(new byte[] { 37, 80, 68, 70 }),
                "--outer--");
            UserErrorTrap trap = new UserErrorTrap(ierror);
            Message message = null;

            Assert.True(MessageParse.ProcessMessage_(raw, new StringSet("help@acme.example"), ref message, trap, new Context()), report.Display());
            Assert.Null(trap.userErrorMessage);
            Assert.Equal("jm@example.com", message.from.Email);
            Assert.Equal("Jürgen Müller", message.from.DisplayName);
            Assert.Equal("Rückfrage [ref#: 12-34]", message.subject);
            Assert.Equal(new[] { "ann@example.com", "bo@example.com" }, message.reCC.Cast<System.Net.Mail.MailAddress>().Select(a => a.Address));
            Assert.Equal("Grüße\r\n", message.bodiesPlain.Single());
            Assert.Equal("<p>Grüße</p>\r\n", message.bodiesHtml.Single());
            SolriVan.Shared.iService.MessageParse.Attachment pdf = message.attachments.Single();
            Assert.Equal(new[] { "bill.pdf", "bill.pdf", "application/pdf" }, new[] { pdf.name, pdf.fileName, pdf.mimeType });
            byte[] data = null;
            Assert.True(pdf.fragment.GetBinaryData(raw, ref data, trap, new Context()));
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, data);

            // Not a delivery report: no bounce.
            Assert.True(MessageParse.CheckBounceMessage(raw, message, new StringSet("help@acme.example"), ierror, new Context()));
            Assert.False(message.bounce.isBounce);
            Assert.False(report.HasError(), report.Display());
        }

        // A delivery status report (RFC 3464) about a mail we sent: the failed recipient is the
        // bounced address, and the returned headers give the subject and our X-iService-Ref, which
        // lead back to the interaction. Delayed recipients and reports about our own addresses are
        // no bounce.
        [Fact]
        public void DeliveryReportMarksTheBounce()
        {
            Func<string, string, string> dsn = (action, recipient) => Mail(
                "From: Mail Delivery System <MAILER-DAEMON@mx.example.net>",
                "To: help@acme.example",
                "Subject: Undelivered Mail Returned to Sender",
                "Content-Type: multipart/report; report-type=delivery-status; boundary=\"b1\"",
                "",
                "--b1",
                "Content-Type: text/plain",
                "",
                "This is the mail system. Your message could not be delivered.",
                "--b1",
                "Content-Type: message/delivery-status",
                "",
                "Reporting-MTA: dns; mx.example.net",
                "",
                "Final-Recipient: rfc822; " + recipient,
                "Action: " + action,
                "Status: 5.1.1",
                "",
                "--b1",
                "Content-Type: text/rfc822-headers",
                "",
                "From: help@acme.example",
                "To: " + recipient,
                "Subject: Re: [ref#: 12-34] Your bill",
                "X-iService-Ref: 34-12",
                "",
                "--b1--");
            StringSet ours = new StringSet("help@acme.example");

            string raw = dsn("failed", "gone@example.com");
            UserErrorTrap trap = new UserErrorTrap(ierror);
            Message message = null;
            Assert.True(MessageParse.ProcessMessage_(raw, ours, ref message, trap, new Context()), report.Display());
            Assert.Null(trap.userErrorMessage);
            Assert.Equal("This is the mail system. Your message could not be delivered.\r\n", message.bodiesPlain.Single());
            Assert.True(MessageParse.CheckBounceMessage(raw, message, ours, ierror, new Context()));
            Assert.True(message.bounce.isBounce);
            Assert.Equal("gone@example.com", message.bounce.bouncedAddress);
            Assert.Equal("Re: [ref#: 12-34] Your bill", message.bounce.subject);
            Assert.Equal("34-12", message.bounce.bouncedRefString);

            foreach (string[] notBounce in new[] { new[] { "delayed", "slow@example.com" }, new[] { "failed", "Help@Acme.example" } })
            {
                raw = dsn(notBounce[0], notBounce[1]);
                Assert.True(MessageParse.ProcessMessage_(raw, ours, ref message, trap, new Context()));
                Assert.True(MessageParse.CheckBounceMessage(raw, message, ours, ierror, new Context()));
                Assert.False(message.bounce.isBounce, notBounce[0] + " " + notBounce[1]);
            }
            Assert.Null(ierror.userErrorMessage);
            Assert.False(report.HasError(), report.Display());
        }

        // Mail that can not be parsed is the sender's fault: a user error for the trap (the
        // MailProcessor then files a placeholder), never an internal error. No From is no error
        // here; the MailProcessor reports it.
        [Fact]
        public void UnparseableMailIsAUserError()
        {
            Message message = null;
            foreach (string raw in new[] { Mail("From: jm@example.com", "no colon in this header", "", "body"), Mail("From: <<jm>>", "", "body") })
            {
                UserErrorTrap trap = new UserErrorTrap(ierror);
                Assert.True(MessageParse.ProcessMessage_(raw, new StringSet(), ref message, trap, new Context()));
                Assert.NotNull(trap.userErrorMessage);
            }
            UserErrorTrap noFrom = new UserErrorTrap(ierror);
            Assert.True(MessageParse.ProcessMessage_(Mail("Subject: hi", "", "body"), new StringSet(), ref message, noFrom, new Context()));
            Assert.Null(noFrom.userErrorMessage);
            Assert.Null(message.from);
            Assert.Equal("body\r\n", message.bodiesPlain.Single());
            Assert.Null(ierror.userErrorMessage);
            Assert.False(report.HasError(), report.Display());
        }
    }
}
