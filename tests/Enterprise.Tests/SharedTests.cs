// Tests of 006, the shared server library, run without a database: the FormMaker template engine,
// the action-step encoding that stores form actions, MIME mail parsing, the text of the database
// build, and the base rules these jobs rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Sample;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using Xunit;
using Action = SolriVan.Shared.iService.Objects.Action;
using Attachment = SolriVan.Shared.iService.MessageParse.Attachment;
using Block = SolriVan.Shared.iService.Objects.FormMaker.Block;
using Build = SolriVan.Shared.Database.Build;
using Db = SolriVan.Shared.iService.Database;
using Message = SolriVan.Shared.iService.MessageParse.Message;
using Reflection = SolriVan.Shared.Reflection;

namespace Enterprise.Tests
{
    public class SharedTests
    {
        readonly Report report = Report.CreateReport(new Context());
        readonly UserErrorImpl ierror;

        public SharedTests() { ierror = new UserErrorImpl(report); }

        // A tenant as the web service holds it, with no database behind it: objects it already
        // loaded sit in its caches.
        static Tenant NewTenant() { return new Tenant(null, "acme", "localhost", "main", "sa", "pw"); }

        void AssertNoErrors()
        {
            Assert.Null(ierror.userErrorMessage);
            Assert.False(report.HasError(), report.Display());
        }

        // ---- jobs ----

        // Job: FormMaker renders a form template: $repeat$ over the posted inputs with $if -more$,
        // $if$/$else$ on a field regex, $include$ of a form the tenant has loaded (nested
        // statements and the indent), $input$ fields filled from the post, and $form$ values.
        [Fact]
        public void FormMakerRendersRepeatIfIncludeAndInputs()
        {
            Tenant tenant = NewTenant();
            Form included = new Form(false);
            included.formID = "7";
            included.body = "<b>$if -fieldregex 'color' = '^BL'$$form -id 'size' -Phtml$$endif$</b>\r\nsecond";
            tenant.forms._forms.Add(included);
            Block scope = new Block(null);
            StringTable<string> inputs = new StringTable<string>();
            inputs["color"] = "blue";
            inputs["size"] = "L<XL";
            inputs["email"] = "ann@example.com";
            scope.SetLocal("inputs", inputs);
            string body =
                "<ul>$repeat -diag(inputs)$<li>$value -diaginput(name)$=$value -diaginput(value)$$if -more$;$endif$</li>$endrepeat$</ul>\r\n" +
                "$if -fieldregex 'size' = '^X'$big$else$small$endif$\r\n" +
                "  $include -formID '7' -indent '  '$\r\n" +
                "$input -id 'Name' -required$|$input -email -id 'email'$|$input -password -id 'pw'$|$form -id 'color' -Pjs$";
            string html = null;
            List<Forms.FormsHeader> headers = new List<Forms.FormsHeader>();

            Assert.True(FormMaker.Evaluate(body, true, ref html, headers, scope, ierror, new Context { tenant = tenant }), report.Display());

            AssertNoErrors();
            Assert.Equal(
                "<ul><li>color=blue;</li><li>size=L&lt;XL;</li><li>email=ann@example.com</li></ul>\r\n" +
                "small\r\n" +
                "  <b>L&lt;XL</b>\r\n  second\r\n" +
                "<input id=\"name\" name=\"name\" type=\"text\" value=\"\" class=\"text\" />|" +
                "<input id=\"email\" name=\"email\" type=\"text\" value=\"ann@example.com\" class=\"text\" />|" +
                "<input id=\"pw\" name=\"pw\" type=\"password\" value=\"\" class=\"text\" />|blue", html);
            // Framing is denied unless the form allows it.
            Assert.Equal("DENY", headers.Single(h => string.Equals(h.name, "X-Frame-Options", StringComparison.OrdinalIgnoreCase)).value);
        }

        // Job: FormMaker renders admin values. A -Pid the caller may not use (here: no agent) is
        // not kept for a later value in the same block that has no -Pid.
        [Fact]
        public void FormMakerKeepsAPidTheCallerMayNotUseFromLaterValues()
        {
            Tenant tenant = NewTenant();
            tenant.autoResponses._autoResponseIDs = new StringSet();
            tenant.autoResponses._autoResponseIDs.Add("5");
            tenant.autoResponses._autoResponses.Add(new AutoResponse { responseID = "5", name = "Refund notice" });
            string html = null;

            Assert.True(FormMaker.Evaluate("[$value -autoresponse(name) -Pid '5'$|$value -autoresponse(name)$]", true, ref html, new List<Forms.FormsHeader>(), new Block(null), ierror, new Context { tenant = tenant }), report.Display());

            AssertNoErrors();
            Assert.Equal("[|]", html);
        }

        // Job: the external forward form shows the calling agent's e-mail login, encoded like
        // every other value.
        [Fact]
        public void ForwardExternalEncodesTheAgentsEmail()
        {
            var agent = new SolriVan.Shared.iService.Objects.Contact(null);
            agent.logins["ann"] = new SolriVan.Shared.iService.Objects.Contact.Login("ann<b>@acme.example", "Email");
            Block scope = new Block(null);
            scope.SetLocal("callingAgent", agent);
            string html = null;

            Assert.True(FormMaker.Evaluate("$value -forwardexternal(agentemail)$", true, ref html, new List<Forms.FormsHeader>(), scope, ierror, new Context { tenant = NewTenant() }), report.Display());

            AssertNoErrors();
            Assert.Equal("ann&lt;b&gt;@acme.example", html);
        }

        // Job: a reply template, as an answer is finalized with its "question" and "answer"
        // locals, reads -answer from the answer and -question from the question ($value$, $if$
        // and $repeat$ over the attachments).
        [Fact]
        public void FormMakerAnswerSelectorReadsTheAnswer()
        {
            Tenant tenant = NewTenant();
            Context context = new Context { tenant = tenant, connection = (Connection)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Connection)) };
            Block scope = new Block(null);
            scope.SetLocal("tenant", tenant);
            scope.SetLocal("connection", context.connection);
            foreach (string[] local in new[] { new[] { "question", "20" }, new[] { "answer", "21" } })
            {
                var interaction = new SolriVan.Shared.iService.Objects.Interaction(false) { interactionID = local[1], Customer = new SolriVan.Shared.iService.Objects.Contact(null) };
                // Cached data loads at most once; this marks it as loaded.
                interaction.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
                tenant.cache.interactionsByID.Add(interaction);
                scope.SetLocal(local[0], interaction);
            }
            InteractionAttachment attachment = new InteractionAttachment(scope.GetLocal<SolriVan.Shared.iService.Objects.Interaction>("answer")) { attachmentID = "5", name = "quote.pdf" };
            attachment.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            attachment.interaction.attachmentsByID.Add(attachment);
            string html = null;

            Assert.True(FormMaker.Evaluate("$value -answer(id)$|$value -question(id)$|$if -answer(attachments)$has$else$none$endif$|$repeat -answer(attachments)$$value -attachment(name)$$endrepeat$", true, ref html, new List<Forms.FormsHeader>(), scope, ierror, context), report.Display());

            AssertNoErrors();
            Assert.Equal("21|20|has|quote.pdf", html);
        }

        // Job: 001 BatchFormSubmit lists the tenant's forms through the built-in form
        // "webapp-api-admin" with api=formall; its embedded template answers JSON that 001 parses
        // into AdminList (names JSON-escaped, sorted by name, no comma after the last form). The
        // list was empty while FormsIDSorted took the IDs from KeysOfItem(null).
        [Fact]
        public void AdminFormListsTheTenantsFormsForBatchFormSubmit()
        {
            Tenant tenant = NewTenant();
            tenant.forms._formIDs = new StringSet();
            tenant.forms._formIDs.Add("3");
            tenant.forms._formNameForID["3"] = "Quote \"B\" \\ $1";
            tenant.forms._formIDs.Add("12");
            tenant.forms._formNameForID["12"] = "Alpha <x> & 'y'";
            Context context = new Context { tenant = tenant };
            Form form = null;
            Assert.True(Forms.ValidateFormID("webapp-api-admin", false, true, ref form, ierror, context), report.Display());
            Block scope = new Block(null);
            StringTable<string> inputs = new StringTable<string>();
            inputs["api"] = "formall";
            scope.SetLocal("inputs", inputs);
            string body = null;
            List<Forms.FormsHeader> headers = new List<Forms.FormsHeader>();

            Assert.True(FormMaker.Evaluate(form.body, true, ref body, headers, scope, ierror, context), report.Display());

            AssertNoErrors();
            Sample.BatchFormSubmit.AdminList list = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Sample.BatchFormSubmit.AdminList>(body);
            Assert.Equal(new[] { "12=Alpha <x> & 'y'", "3=Quote \"B\" \\ $1" }, list.forms.Select(f => f.id + "=" + f.name));
            Assert.Equal("application/json", headers.Single(h => string.Equals(h.name, "Content-Type", StringComparison.OrdinalIgnoreCase)).value);
        }

        // Job: the Agent Email form's admin Save (its script's steps, done here in C#) puts the new
        // config before the admin-mode marker and keeps the body from the marker on: Save after
        // Save, the body is the built-in one with one config line after the first.
        [Fact]
        public void AgentEmailFormSaveKeepsTheBodyAfterTheConfig()
        {
            string builtIn = Forms.builtInForms["webapp-agentemail"].body;
            string header = "$if -fieldregex'form'='^js$'$$header -filetype(js)$\r\n";
            string config = "var config = {\"segmentID\":\"3\"};\r\n";
            string body = builtIn;
            for (int save = 0; save < 2; save++)
                body = header + config + body.Substring(Math.Max(0, body.IndexOf("/*--- above is generated by admin mode --- */")));

            Assert.Equal(header + config + builtIn.Substring(header.Length), body);
        }

        // Job: every registered action step is written by Encode and read back by the parser that
        // loads stored actions (Actions.LookForAction), in order and with every field intact. The
        // first field of each step was lost under Mono before Base.Decode trimmed the name.
        [Fact]
        public void EveryActionStepEncodesAndDecodes()
        {
            Assert.Equal(80, Action.actionInfo.Length);
            Assert.Equal(80, Action.actionInfo.Select(i => i.stepParam.ToLowerInvariant()).Distinct().Count());
            StringBuilder encoded = new StringBuilder();
            List<Action.IActionStep> steps = new List<Action.IActionStep>();
            Context context = new Context();
            foreach (Action.ActionInfo info in Action.actionInfo)
            {
                Assert.True(info.wrapperMember != null && info.wrapFunc != null && info.validateFunc != null, info.stepParam);
                Action.IActionStep step = (Action.IActionStep)Activator.CreateInstance(info.actionType);
                foreach (FieldInfo field in StepFields(step))
                    if (field.FieldType == typeof(string))
                        field.SetValue(step, info.stepParam + "." + field.Name + " a\\b&amp;c\r\n$x");
                    else if (field.FieldType == typeof(bool))
                        field.SetValue(step, true);
                    else if (field.FieldType == typeof(List<string>))
                        field.SetValue(step, new List<string> { "3", "14" });
                Assert.True(step.Encode(encoded, ierror, context), info.stepParam);
                steps.Add(step);
            }

            ActionParse parse = new ActionParse();
            Assert.True(parse.Evaluate(encoded.ToString(), ierror, context), report.Display());

            AssertNoErrors();
            List<Action.IActionStep> decoded = parse.actions.Single().steps;
            Assert.Equal(steps.Select(s => s.GetType()), decoded.Select(s => s.GetType()));
            for (int i = 0; i < steps.Count; i++)
                foreach (FieldInfo field in StepFields(steps[i]))
                    Assert.True(Same(field.GetValue(steps[i]), field.GetValue(decoded[i])),
                        steps[i].GetType().Name + "." + field.Name + " came back as " + field.GetValue(decoded[i]));

            // Top-level steps may be followed by a top-level $action$ block, which is an action of
            // its own.
            parse = new ActionParse();
            Assert.True(parse.Evaluate(encoded + "$action$\r\n" + encoded + "$endaction$\r\n", ierror, context), report.Display());
            AssertNoErrors();
            Assert.Equal(new[] { 80, 80 }, parse.actions.Select(a => a.steps.Count));

            // A value that ends with a line break keeps it, and the field after it is not lost.
            var trailing = new SolriVan.Shared.iService.Objects.ActionSteps.AdminAutoresponses { mode = "new\r\n", notificationIDField = "7" };
            encoded.Clear();
            Assert.True(trailing.Encode(encoded, ierror, context));
            parse = new ActionParse();
            Assert.True(parse.Evaluate(encoded.ToString(), ierror, context), report.Display());
            var back = (SolriVan.Shared.iService.Objects.ActionSteps.AdminAutoresponses)parse.actions.Single().steps.Single();
            Assert.Equal(new[] { "new\r\n", "7" }, new[] { back.mode, back.notificationIDField });
        }

        static IEnumerable<FieldInfo> StepFields(object step)
        {
            return step.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.Name != "stepIndex");
        }

        static bool Same(object left, object right)
        {
            if (left is List<string>)
                return ((List<string>)left).SequenceEqual((List<string>)right);
            return Equals(left, right);
        }

        // Job: the action editor opens a stored action (Action.Wrap), binds each input of a step's
        // template (ng-model "step.<field>") to a field of the step's wrapper, and saves the step
        // back through the wrapper's Validate. Configuration Save lost its application on the
        // way; My Account Subscriptions and Processes bound their input to no field.
        [Fact]
        public void ActionEditorKeepsEveryStepField()
        {
            foreach (Action.ActionInfo info in Action.actionInfo)
                foreach (System.Text.RegularExpressions.Match model in System.Text.RegularExpressions.Regex.Matches((string)info.actionType.GetField("ngActionStepPartial").GetValue(null), "ng-model=\"step\\.(\\w+)\""))
                    Assert.True(info.wrapperType.GetField(model.Groups[1].Value) != null, info.stepParam + " binds step." + model.Groups[1].Value);

            Action action = new Action();
            action.steps.Add(new SolriVan.Shared.iService.Objects.ActionSteps.ConfigurationSave { itemsField = "$form -id 'items'$", applicationField = "$form -id 'application'$" });
            Action.ActionsAction edited = null;
            Assert.True(action.Wrap(ref edited, ierror, new Context()), report.Display());
            Action.IActionStep saved = null;
            Assert.True(edited.steps.Single().configurationSave.Validate(null, ref saved, ierror, new Context()), report.Display());

            AssertNoErrors();
            Assert.Equal("$form -id 'application'$", ((SolriVan.Shared.iService.Objects.ActionSteps.ConfigurationSave)saved).applicationField);
        }

        // Job: the Mass Mailing Send step with a mailing ID the tenant does not have (or none)
        // answers the user with the ID, not with an internal error.
        [Fact]
        public void MailingSendNamesAnUnknownMailing()
        {
            Tenant tenant = NewTenant();
            // Cached data loads at most once; this marks the tenant's (empty) mailings as loaded.
            tenant.massMailing.CheckRefresh(null, false, new UserErrorImpl(Report.CreateReport(new Context())), new Context());
            AccessRights.Right.List rights = new AccessRights.Right.List();
            rights.Add(tenant.accessRights.rightTabMailingsMailingsSend.right = new AccessRights.Right { rightID = "1" });
            StringTable<string> inputs = new StringTable<string>();
            inputs["details"] = "{\"mailingID\":\"99\"}";
            Block scope = new Block(null);
            scope.SetLocal("inputs", inputs);
            scope.SetLocal("accessRights", rights);
            SolriVan.Shared.iService.Objects.ActionSteps.Mailingsend step = new SolriVan.Shared.iService.Objects.ActionSteps.Mailingsend { mode = "check", detailsField = "$form -id 'details'$" };
            // A connection to no server; nothing here may query it.
            Context context = new Context { tenant = tenant, connection = (SolriVan.Shared.Database.Connection)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SolriVan.Shared.Database.Connection)) };

            Assert.True(step.Execute(scope, null, ierror, context), report.Display());
            Assert.Equal("Invalid mass mailing mailing ID specified: 99", ierror.userErrorMessage);
            Assert.False(report.HasError(), report.Display());
        }

        // Job: the mass mailing list, criteria and campaign admin steps in mode new refuse an empty
        // or unknown segment list before they create anything, as modify refuses it.
        [Fact]
        public void MassMailingAdminNewRefusesBadSegmentsBeforeCreating()
        {
            foreach (string segments in new[] { "[]", "[\"9\"]" })
                foreach (Action.IActionStep step in new Action.IActionStep[] {
                    new SolriVan.Shared.iService.Objects.ActionSteps.AdminMassLists { mode = "new", detailsField = "$form -id 'details'$" },
                    new SolriVan.Shared.iService.Objects.ActionSteps.AdminMassCriterias { mode = "new", detailsField = "$form -id 'details'$" },
                    new SolriVan.Shared.iService.Objects.ActionSteps.AdminMassCampaigns { mode = "new", detailsField = "$form -id 'details'$" } })
                {
                    Tenant tenant = NewTenant();
                    // The tenant's segments are loaded and there are none.
                    tenant.segments._segmentIDs = new StringSet();
                    AccessRights.Right.List rights = new AccessRights.Right.List();
                    rights.Add(tenant.accessRights.rightTabAdminMailings.right = new AccessRights.Right { rightID = "1" });
                    StringTable<string> inputs = new StringTable<string>();
                    inputs["details"] = "{\"name\":\"Spring\",\"segmentIDs\":" + segments + "}";
                    Block scope = new Block(null);
                    scope.SetLocal("inputs", inputs);
                    scope.SetLocal("accessRights", rights);
                    scope.SetLocal("callingAgent", new SolriVan.Shared.iService.Objects.Contact(null) { agentInfo = new SolriVan.Shared.iService.Objects.Contact.AgentInfo() });
                    UserErrorImpl errors = new UserErrorImpl(Report.CreateReport(new Context()));
                    // A connection to no server; nothing here may query it.
                    Context context = new Context { tenant = tenant, connection = (SolriVan.Shared.Database.Connection)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SolriVan.Shared.Database.Connection)) };

                    Assert.True(step.Execute(scope, null, errors, context), step.GetType().Name + " " + segments + ": " + errors.error.Display());
                    Assert.Equal(segments == "[]" ? "Must include at least one segment." : "Invalid segment ID specified: 9", errors.userErrorMessage);
                }
        }

        // Job: a raw multipart mail (alternative text + html in quoted-printable, a base64
        // attachment, RFC 2047 encoded subject and sender) is split into headers, body parts and
        // fragments; the sender's address list and name parts, and the subject's reference, are
        // read the way mail processing reads them.
        [Fact]
        public void MessageParseSplitsMultipartMail()
        {
            string raw = string.Join("\r\n", new[] {
                "From: =?utf-8?Q?J=C3=BCrgen_M=C3=BCller?= <jm@example.com>",
                "To: help@example.com, \"Sales, EU\" <sales@example.com>, Ann Beth Lee <ann@example.com>",
                "Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Grüße [Ref #:12-34]")) + "?=",
                "Content-Type: multipart/mixed; boundary=\"outer\"",
                "",
                "preamble",
                "--outer",
                "Content-Type: multipart/alternative; boundary=\"inner\"",
                "",
                "--inner",
                "Content-Type: text/plain; charset=utf-8",
                "Content-Transfer-Encoding: quoted-printable",
                "",
                "Caf=C3=A9 au lait, soft=",
                " broken.",
                "--inner",
                "Content-Type: text/html; charset=utf-8",
                "Content-Transfer-Encoding: quoted-printable",
                "",
                "<p>Caf=C3=A9=C2=A0</p>",
                "--inner--",
                "--outer",
                "Content-Type: application/octet-stream; name=\"r.bin\"",
                "Content-Disposition: attachment; filename=\"r.bin\"",
                "Content-Transfer-Encoding: base64",
                "",
                Convert.ToBase64String(new byte[] { 1, 2, 3, 250 }),
                "--outer--",
                "" });
            Context context = new Context();
            BodyPart top = new BodyPart(0, raw.Length);
            Assert.True(top.Parse_(raw, ierror, context), report.Display());
            Message message = new Message();
            message.rawMessage = raw;
            // Body is internal; mail processing reaches it through the part tree parsed above.
            MethodInfo parseBody = typeof(BodyPart).Assembly.GetType("SolriVan.Shared.iService.MessageParse.Body").GetMethod("Parse_");
            Assert.True((bool)parseBody.Invoke(null, new object[] { message, top, raw, ierror, context }), report.Display());

            AssertNoErrors();
            Assert.Equal("multipart/mixed", top.mimeType);
            Assert.Equal(2, top.childParts.Count);
            Assert.Equal(2, ((BodyPart)top.childParts[0]).childParts.Count);
            string subject = top.headers.FindWholeKeyValue("Subject").Trim();
            Assert.Equal("Grüße [Ref #:12-34]", subject);
            bool removed = false;
            Assert.True(Subject.RemoveReference(ref subject, ref removed, ierror, context));
            Assert.True(removed);
            Assert.Equal("Grüße", subject.Trim());
            Assert.Equal("Café au lait, soft broken.\r\n", message.bodiesPlain.Single());
            Assert.Equal("<p>Café&nbsp;</p>\r\n", message.bodiesHtml.Single());
            Attachment attachment = message.attachments.Single();
            Assert.Equal(new[] { "r.bin", "r.bin", "application/octet-stream" }, new[] { attachment.name, attachment.fileName, attachment.mimeType });
            Assert.True(attachment.fragment.isAttachment);
            byte[] data = null;
            Assert.True(attachment.fragment.GetBinaryData(raw, ref data, ierror, context));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, data);

            Assert.Equal("Jürgen Müller <jm@example.com>", top.headers.FindWholeKeyValue("From").Trim());
            List<EmailAddress> to = new List<EmailAddress>();
            Assert.True(EmailAddresses.ParseAddresses(top.headers.FindWholeKeyValue("To"), to, ierror, context));
            AssertNoErrors();
            Assert.Equal(new[] { "help@example.com", "sales@example.com", "ann@example.com" }, to.Select(a => a.address));
            string first = null, last = null, middle = null;
            Text.ParseNames(to[2].name, ref first, ref last, ref middle);
            Assert.Equal(new[] { "Ann", "Lee", "Beth" }, new[] { first, last, middle });
            // A malformed list is the user's error, not the program's.
            Assert.True(EmailAddresses.ParseAddresses("ann@@example.com", new List<EmailAddress>(), ierror, context));
            Assert.NotNull(ierror.userErrorMessage);
            Assert.False(report.HasError());
            ierror.ClearUserError();

            // Encoded words may spell their marker in lower case, and an 8bit attachment keeps
            // the bytes beyond ASCII.
            string raw8 = string.Join("\r\n", new[] {
                "From: =?utf-8?q?Z=C3=B6e_Ng?= <zoe@example.com>",
                "Subject: =?utf-8?b?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Grüße")) + "?=",
                "Content-Type: multipart/mixed; boundary=\"b\"",
                "",
                "--b",
                "Content-Type: text/plain; charset=utf-8",
                "",
                "hi",
                "--b",
                "Content-Type: text/plain; charset=utf-8; name=\"n.txt\"",
                "Content-Disposition: attachment; filename=\"n.txt\"",
                "Content-Transfer-Encoding: 8bit",
                "",
                "Straße €",
                "--b--",
                "" });
            Message mail = null;
            Assert.True(MessageParse.ProcessMessage_(raw8, new StringSet(), ref mail, ierror, context), report.Display());
            AssertNoErrors();
            Assert.Equal("Zöe Ng", mail.from.DisplayName);
            Assert.Equal("Grüße", mail.subject);
            data = null;
            Assert.True(mail.attachments.Single().fragment.GetBinaryData(raw8, ref data, ierror, context));
            Assert.Equal(Encoding.UTF8.GetBytes("Straße €\r\n"), data);
        }

        // Job: the database build holds the CREATE text of every master and tenant procedure,
        // function and view (MakeCreateCommandText, as Build.Procedure/Function/Views send it), and
        // every table definition that Build.Tables.CreateDatabaseTables creates before adding the
        // foreign keys, which must name defined tables and columns.
        [Fact]
        public void DatabaseBuildDefinesEverySchemaObject()
        {
            Assert.Equal(101, TableDefinitions(typeof(Db.Tables)));
            Assert.Equal(3, TableDefinitions(typeof(Db.Master.Tables)));

            Assert.Equal(425, CreateTexts(typeof(Db.Procedures), "PROCEDURE"));
            Assert.Equal(33, CreateTexts(typeof(Db.Master.Procedures), "PROCEDURE"));
            Assert.Equal(27, CreateTexts(typeof(Db.Functions), "FUNCTION"));
            List<Build.Views.View> views = Reflection.GetStaticObjects<Build.Views.View>(typeof(Db.Views));
            Assert.Equal(6, views.Count);
            foreach (Build.Views.View view in views)
                Assert.StartsWith("CREATE VIEW " + view.name + " AS\r\n", view.MakeCreateCommandText());
            Assert.Equal("CREATE PROCEDURE iServiceActionsGet\r\n    @ID int\r\nAS\r\nSELECT steps FROM Actions WHERE ID = @ID",
                Db.Procedures.iServiceActionsGet.MakeCreateCommandText());
        }

        static int TableDefinitions(Type container)
        {
            List<Build.Tables.Table> tables = Reflection.GetStaticObjects<Build.Tables.Table>(container);
            Func<Build.Tables.Table, string, bool> hasColumn = (table, column) => table.fields.Any(f => f.StartsWith("[" + column + "]", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(tables.Count, tables.Select(t => t.name.ToLowerInvariant()).Distinct().Count());
            foreach (Build.Tables.Table table in tables)
            {
                Assert.True(table.fields.Length > 0, table.name);
                foreach (Build.Tables.Table.ForeignKeyConstraint key in table.foreignKeyConstraints ?? new Build.Tables.Table.ForeignKeyConstraint[0])
                {
                    Build.Tables.Table target = tables.SingleOrDefault(t => string.Equals(t.name, key.foreignTable, StringComparison.OrdinalIgnoreCase));
                    Assert.True(target != null && hasColumn(target, key.foreignColumn) && hasColumn(table, key.columnName), table.name + " " + key.name);
                }
            }
            return tables.Count;
        }

        static int CreateTexts(Type container, string kind)
        {
            List<ProcedureBase> procedures = Reflection.GetStaticObjects<ProcedureBase>(container);
            Assert.Equal(procedures.Count, procedures.Select(p => p.name.ToLowerInvariant()).Distinct().Count());
            foreach (ProcedureBase procedure in procedures)
                Assert.Matches("^CREATE " + kind + " " + procedure.name + "\r\n    [^\r\n]*\r\n(RETURNS [^\r\n]+\r\n)?AS\r\n", procedure.MakeCreateCommandText());
            return procedures.Count;
        }

        // ---- the rules the jobs rest on ----

        // Typed procedure calls send an ID string as an int, no ID as NULL (DBNull), a domain
        // object as its ID, and report a malformed ID as the user's error. The procedure's own
        // before-invoke hook shows the values that would go to SQL Server.
        [Fact]
        public void ProcedureCallsConvertIDs()
        {
            List<object> sent = new List<object>();
            Db.Procedures.iServiceActionsGet.beforeInvokeHook = (connection, result, parameters, e, c) => { sent.Add(parameters[0]); return false; };
            try
            {
                Form form = new Form(false);
                form.formID = "0042";
                foreach (IntStringID id in new IntStringID[] { "12", "", null, CompareID.StringID(form) })
                    Assert.Null(Db.Procedures.iServiceActionsGet.Invoke(null, id, ierror, new Context()));
                Assert.Equal(new object[] { 12, null, null, 42 }, sent);
                Assert.Null(ierror.userErrorMessage);

                Db.Procedures.iServiceActionsGet.Invoke(null, "12; DROP TABLE Actions", ierror, new Context());
                Assert.Equal("Invalid ID specified: 12; DROP TABLE Actions", ierror.userErrorMessage);
                Assert.DoesNotContain("12; DROP TABLE Actions", sent);
            }
            finally
            {
                Db.Procedures.iServiceActionsGet.beforeInvokeHook = null;
            }
        }

        static string nameOuter;
        static string nameInner = "Shared.Inner";

        // Every call names itself in its Context (from the calling method when the name field is
        // still null, then kept); tenant and connection pass down the chain. A user error is
        // recorded and lets the caller go on; an internal error returns false and lands in the
        // report tree under the contexts that led to it, with the SubContext description.
        [Fact]
        public void ErrorsAreReportedUnderTheCallingContexts()
        {
            Tenant tenant = NewTenant();
            Context root = new Context { tenant = tenant };
            Context outer = new Context(root, ref nameOuter);
            Assert.Equal("Enterprise.Tests.SharedTests.ErrorsAreReportedUnderTheCallingContexts", nameOuter);
            Context inner = new Context(outer, ref nameInner, "Contact 12");
            Assert.Same(tenant, inner.tenant);
            Assert.Same(root, inner.GetRoot());

            Assert.True(ierror.UserError(inner, "Required field missing: {0}", "name"));
            Assert.True(ierror.HaveUserError());
            Assert.False(report.HasError());
            ierror.ClearUserError();

            using (new SubContext(inner, "Send"))
                Assert.False(ierror.InternalError(inner, "No details returned from database."));
            Assert.Equal("Contact 12", inner.UserDescription());
            Assert.False(ierror.HaveUserError());
            Assert.True(report.HasError());
            string display = report.Display();
            Assert.Contains("In: " + nameOuter, display);
            Assert.Contains("+-In: Shared.Inner", display);
            Assert.Contains("Trace: Contact 12: Send", display);
            Assert.Contains("Error: No details returned from database.", display);
            Assert.True(display.IndexOf(nameOuter) < display.IndexOf("Shared.Inner"));
        }

        // Job: an agent answers by replying to a notification. The notification (html, sent with
        // its plain text, or plain) carries the answer markers with one GUID; the text of the
        // reply mail between them is what Interactions.ReceivedReplyToNotification sends on.
        [Fact]
        public void ReplyToNotificationYieldsTheAnswerBetweenTheMarkers()
        {
            foreach (bool isHtml in new[] { true, false })
            {
                Block scope = new Block(null);
                scope.SetLocal("notifyID", "57");
                string notice = null;
                Assert.True(FormMaker.Evaluate("$value -notifyresponse(id)$\r\n$value -notifyresponse(body)$", isHtml, ref notice, new List<Forms.FormsHeader>(), scope, ierror, new Context()), report.Display());
                string text = System.Text.RegularExpressions.Regex.Replace(isHtml ? Message.CreatePlainBody(notice) : notice, "Begin Answer ==== \\S+\r\n", "$0Your refund is on its way.\r\n");
                Message reply = null;
                Assert.True(MessageParse.ProcessMessage_("From: agent@acme.example\r\nSubject: Re: notice\r\n\r\n" + text + "\r\n", new StringSet(), ref reply, ierror, new Context()));
                string body = reply.bodiesPlain.Single();
                Assert.Equal("57", NotifyAnswer.notifyIDRegex.Match(body).Groups[1].Value);
                System.Text.RegularExpressions.Match start = NotifyAnswer.notifyBodyStart.Match(body);
                System.Text.RegularExpressions.Match end = NotifyAnswer.notifyBodyEnd.Match(body, start.Index + start.Length);
                Assert.True(start.Success && end.Success, body);
                Assert.Equal(start.Groups["guid"].Value, end.Groups["guid"].Value);
                Assert.Equal("Your refund is on its way.", body.Substring(start.Index + start.Length, end.Index - start.Index - start.Length).Trim());
            }
            AssertNoErrors();
        }

        // A bad integer in a step's JSON details is the user's error, as the framework's
        // deserializer reports it; a good one is read; details that are no JSON at all fail.
        [Fact]
        public void BadIntegerInJsonDetailsIsAUserError()
        {
            StringTable<string> inputs = new StringTable<string>();
            inputs["details"] = "{\"inServer\":\"pop.example\",\"inPort\":\"abc\"}";
            Mailboxes.MailboxesGetByIDResult details = null;
            Assert.True(Forms.FormInputFinalizeObj("$form -id 'details'$", inputs, null, ref details, ierror, new Context()));
            Assert.Equal("Invalid integer value: 'abc'", ierror.userErrorMessage);
            ierror.ClearUserError();
            inputs["details"] = "{\"inServer\":\"pop.example\",\"inPort\":995}";
            Assert.True(Forms.FormInputFinalizeObj("$form -id 'details'$", inputs, null, ref details, ierror, new Context()));
            Assert.Equal(995, details.inPort);
            AssertNoErrors();
            inputs["details"] = "{\"inServer\":\"pop.example\",";
            Assert.False(Forms.FormInputFinalizeObj("$form -id 'details'$", inputs, null, ref details, ierror, new Context()));
            Assert.True(report.HasError());
        }

        // IDs and type words compare as Compare.Comp does, ignoring case: the best address of a
        // contact is its "Email" login, then a "Bounced" one.
        [Fact]
        public void BestEmailRanksLoginTypesIgnoringCase()
        {
            var logins = new StringTable<SolriVan.Shared.iService.Objects.Contact.Login>();
            foreach (string[] login in new[] { new[] { "@ann", "Twitter" }, new[] { "old@example.com", "Bounced" }, new[] { "ann@example.com", "Email" } })
                logins[login[0]] = new SolriVan.Shared.iService.Objects.Contact.Login(login[0], login[1]);
            Assert.Equal("ann@example.com", logins.BestEmail());
            logins.Remove("ann@example.com");
            Assert.Equal("old@example.com", logins.BestEmail());
        }

        // A tenant cache whose first load fails (the procedure gives no result) is loaded again on
        // the next call, not kept as loaded and empty, which would turn every valid ID away until
        // the tenant is rebuilt.
        [Fact]
        public void TenantCachesLoadAgainAfterAFailedFirstLoad()
        {
            Tenant tenant = NewTenant();
            Context context = new Context { tenant = tenant };
            SolriVan.Shared.iService.Objects.Contact agent = new SolriVan.Shared.iService.Objects.Contact(tenant.contacts);
            agent.contactID = "5";
            agent.agentInfo = new SolriVan.Shared.iService.Objects.Contact.AgentInfo();
            int count = 0;
            var caches = new Tuple<ProcedureBase, Func<bool>>[]
            {
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceDepartmentsGetAll, () => tenant.departments.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceContactTypesList, () => ContactTypes.ValidateContactTypeID("5", false, ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceContactTypesMemberCount, () => tenant.contactTypes.TypeCount("5", ref count, ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceFiltersList, () => tenant.filters.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceAdditionalDetailsList, () => tenant.lists.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceMailboxesList, () => tenant.mailboxes.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceAutoResponsesList, () => tenant.autoResponses.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceContactsSegmentsGet, () => agent.LoadMembership(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceContactsSessionsIsActive, () => agent.LoadSessionInfo(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceSegmentsList, () => tenant.segments.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceFormsList, () => tenant.forms.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceTopicsList, () => tenant.topics.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceStockResponsesList, () => tenant.stockResponses.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceWebsitesGetAll, () => tenant.websites.Refresh(ierror, context)),
                Tuple.Create<ProcedureBase, Func<bool>>(Db.Procedures.iServiceActionsGetAll, () => tenant.actions.Refresh(ierror, context)),
            };
            foreach (var cache in caches)
            {
                int calls = 0;
                cache.Item1.beforeInvokeHook = (connection, result, parameters, e, c) => { calls++; return false; };
                try
                {
                    Assert.False(cache.Item2(), cache.Item1.name);
                    Assert.False(cache.Item2(), cache.Item1.name);
                    Assert.Equal(2, calls);
                }
                finally
                {
                    cache.Item1.beforeInvokeHook = null;
                }
            }

            // A stored action whose steps cannot be read is not cached as a valid action.
            Db.Procedures.iServiceActionsGet.beforeInvokeHook = (connection, result, parameters, e, c) => false;
            try
            {
                tenant.actions.actionIDs = new StringSet();
                tenant.actions.actionIDs.Add("5");
                Action action = null;
                Assert.False(tenant.actions.LookForAction("5", ref action, ierror, context));
                Assert.Null(tenant.actions.actions.Get("5"));
            }
            finally
            {
                Db.Procedures.iServiceActionsGet.beforeInvokeHook = null;
            }
        }

        // Job: before a filter joins a group, the group's tree is searched for it
        // (Filter.Contains). Two groups that hold each other end the search instead of recursing
        // until the process dies, and a filter deeper in such a tree is still found.
        [Fact]
        public void FilterGroupSearchEndsOnGroupsThatHoldEachOther()
        {
            Tenant tenant = NewTenant();
            Filter first = new Filter { filterID = "1", isGroup = true };
            Filter second = new Filter { filterID = "2", isGroup = true };
            Filter leaf = new Filter { filterID = "3" };
            first.childIDs.Add("2");
            second.childIDs.Add("1");
            tenant.filters._filters.Add(first);
            tenant.filters._filters.Add(second);
            tenant.filters._filters.Add(leaf);
            Context context = new Context { tenant = tenant };

            bool hasChild = false;
            Assert.True(first.Contains(leaf, ref hasChild, ierror, context), report.Display());
            Assert.False(hasChild);

            second.childIDs.Add("3");
            Assert.True(first.Contains(leaf, ref hasChild, ierror, context), report.Display());
            Assert.True(hasChild);
            AssertNoErrors();
        }
    }
}
