// Tests of the sample clients 001 (BatchFormSubmit), 002 (AgentEmailBatch) and their library 003,
// run against a small in-process stand-in for the web service that answers SOAP calls with canned
// results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Sample;
using SolriVan;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test. The constructor and Dispose therefore give every
    /// test its own temporary folder for input CSVs and the logs the samples write beside them,
    /// then delete it recursively.
    /// </summary>
    public class SamplesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "samples-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The BatchFormSubmit assembly is reached through a referenced type. AgentEmailBatch is
        /// loaded by name when the class initialises, so it must be loadable by that name from the
        /// test folder.
        /// </summary>
        static readonly Assembly batchFormSubmit = typeof(Sample.BatchFormSubmit.Worker).Assembly;
        static readonly Assembly agentEmailBatch = Assembly.Load("AgentEmailBatch");

        public SamplesTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        // ---- the stand-in web service ----

        sealed class FakeService : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Takes the action name and the request body and returns the raw XML to place inside
            /// the Result element.
            /// </summary>
            readonly Func<string, string, string> answer;
            public readonly List<KeyValuePair<string, string>> calls = new List<KeyValuePair<string, string>>();
            public readonly string url;

            public FakeService(Func<string, string, string> answer)
            {
                this.answer = answer;
                url = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(url);
                listener.Start();
                // A background thread, so a listener left open cannot keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                while (listener.IsListening) {
                    HttpListenerContext c;
                    // After Dispose closes the listener, GetContext throws, and the catch ends the
                    // loop and the thread.
                    try { c = listener.GetContext(); } catch { return; }
                    // The SOAPAction header arrives quoted and prefixed with the service
                    // namespace. Trimming the quotes and removing the prefix leaves the bare
                    // operation name, such as "LoginContact".
                    string action = c.Request.Headers["SOAPAction"].Trim('"').Replace("http://zendatra.com/iService/", "");
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    // Locked because tests read calls from their own thread through Calls while
                    // this thread adds to it.
                    lock (calls) calls.Add(new KeyValuePair<string, string>(action, body));
                    // The answer is inserted unescaped. For LoginContact the reply body is
                    // <LoginContactResponse><LoginContactResult><success>true</success></LoginContactResult></LoginContactResponse>,
                    // so answers are written as XML fragments.
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + "<" + action + "Response xmlns=\"http://zendatra.com/iService\"><" + action + "Result>" + answer(action, body)
                        + "</" + action + "Result></" + action + "Response></soap:Body></soap:Envelope>");
                    c.Response.ContentType = "text/xml; charset=utf-8";
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    c.Response.Close();
                }
            }

            /// <summary>
            /// Returns, in arrival order, the bodies of all recorded calls to one action, copied
            /// into an array under the lock.
            /// </summary>
            public string[] Calls(string action)
            {
                lock (calls) return calls.Where(k => k.Key == action).Select(k => k.Value).ToArray();
            }

            public void Dispose() { listener.Close(); }
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released. It is
        /// used both for FakeService and for a URL where nothing is listening.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Login works, form 7 has a body, and any submitted line holding a field "bad" is rejected
        // while rejectBad is set.
        bool rejectBad = true;
        /// <summary>
        /// FormsDisplay returns a JSON form list when the body mentions webapp-api-admin, and
        /// otherwise an escaped HTML form with one input named name. FormsSubmit rejects a body
        /// containing "&gt;bad&lt;", an element whose whole text is bad, only while rejectBad is
        /// set. Unknown actions get an empty result.
        /// </summary>
        string FormsAnswer(string action, string body)
        {
            switch (action) {
                case "LoginContact": return "<success>true</success>";
                case "FormsDisplay": return body.Contains("webapp-api-admin")
                    ? "<body>{\"forms\":[{\"id\":\"7\",\"name\":\"Feedback\"}]}</body>" : "<body>&lt;form&gt;$input -id'name'$&lt;/form&gt;</body>";
                case "FormsSubmit": return rejectBad && body.Contains(">bad<") ? "<errors><string>Rejected</string></errors>" : "<success>true</success>";
            }
            return "";
        }

        string Csv(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            // Lines are joined with CRLF and a final CRLF is added, so Csv("a.csv", "h", "")
            // writes "h\r\n\r\n", ending in a blank line.
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }

        /// <summary>
        /// Reads "&lt;prefix&gt;&lt;input name&gt;.log" from the test folder, for example
        /// Results.in.csv.log. The tests therefore require each log to be written beside its input
        /// file.
        /// </summary>
        string Log(string prefix, string name) { return File.ReadAllText(Path.Combine(dir, prefix + name + ".log")); }

        /// <summary>
        /// Each sample's Main parses its arguments into static fields of Program, so values left by
        /// an earlier run would carry over. Every static bool is set false and every static string
        /// null; fields of other types are left alone.
        /// </summary>
        static void ResetStatics(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (f.FieldType == typeof(bool)) f.SetValue(null, false);
                else if (f.FieldType == typeof(string)) f.SetValue(null, null);
            }
        }

        static void RunMain(Assembly exe, params string[] args)
        {
            ResetStatics(exe.GetType(exe == batchFormSubmit ? "Sample.BatchFormSubmit.Program" : "Sample.AgentEmailBatch.Program"));
            // Main takes a string[], so the args array is wrapped as the single element of the
            // invoke arguments.
            exe.EntryPoint.Invoke(null, new object[] { args });
        }

        // ---- jobs ----

        [Fact]
        public void InputFile_reads_quoted_multiline_and_blank_lines_once_and_flags_short_lines()
        {
            // Covers a quoted field with doubled quotes and a comma, a blank line, a quoted field
            // spanning two physical lines, and a short last line. Three records result: alice, bob
            // and solo.
            string path = Csv("in.csv", "form-Name,form-Comment", "alice,\"said \"\"hi\"\", twice\"", "", "bob,\"two", "lines\"", "solo");
            InputFile input = null; int count = 0; string error = null;
            Assert.True(InputFile.OpenFile(null, path, false, ref input, ref count, ref error), error);
            Assert.Equal(3, count);
            // Doubled quotes become one quote, and the comma inside the quotes stays in the field.
            Assert.Equal("said \"hi\", twice", input.NextLine().fields[1]);
            InputFile.Line bob = input.NextLine();
            // The line break inside the quoted field is kept as CRLF.
            Assert.Equal("two\r\nlines", bob.fields[1]);
            var values = new StringTable<string>();
            // Fills the table from the current line, bob's. The header column "form-Name" becomes
            // the key "name".
            input.GetFormValues(values);
            Assert.Equal("bob", values["name"]);
            // Records are numbered counting the header and the blank line, but bob's two physical
            // lines count once: header 1, alice 2, blank 3, bob 4, solo 5. The next test's
            // numbering agrees.
            Assert.Equal("Line 5: Expected 2 fields, found 1.", input.NextLine().error);
            // null marks the end of the records.
            Assert.Null(input.NextLine());
        }

        [Fact]
        public void BatchFormSubmit_nogui_submits_each_line_logs_beside_input_and_renames_it()
        {
            using (var service = new FakeService(FormsAnswer)) {
                // Rows: alice is accepted, the blank line is skipped, "bad" is rejected by the
                // service, and "x" fails the field count before any call is made.
                string path = Csv("in.csv", "form-name,form-comment", "alice,hi", "", "bad,no", "x");
                RunMain(batchFormSubmit, "-nogui", path, service.url, "agent", "pw", "-formid", "7", "-renameinput");

                string[] submits = service.Calls("FormsSubmit");
                // Two FormsSubmit calls, alice's and bad's. The short line never reaches the
                // service.
                Assert.Equal(2, submits.Length);
                Assert.Contains("<formID>7</formID>", submits[0]);
                Assert.Contains("key=\"name\">alice<", submits[0]);
                Assert.Contains("1 success, 2 failed", Log("Results.", "in.csv"));
                string errors = Log("ContactImportErrors.", "in.csv");
                Assert.Contains("Line 4: Rejected", errors);
                Assert.Contains("Line 5: Expected 2 fields, found 1.", errors);
                Assert.False(File.Exists(path));
                // With -renameinput the input is moved to its name prefixed by today's date in
                // yyyyMMdd form.
                Assert.True(File.Exists(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + " in.csv")));
            }
        }

        [Fact]
        public void BatchFormSubmit_resubmits_rejected_lines_and_saves_the_rest_with_the_header()
        {
            using (var service = new FakeService(FormsAnswer)) {
                // The nested Program+NoGUI type is found by name and created by reflection. The
                // Worker is then driven directly, as the buttons would drive it.
                var ui = (Sample.BatchFormSubmit.Worker.UI)Activator.CreateInstance(batchFormSubmit.GetType("Sample.BatchFormSubmit.Program+NoGUI"));
                var worker = new Sample.BatchFormSubmit.Worker(ui);
                ResetStatics(batchFormSubmit.GetType("Sample.BatchFormSubmit.Program"));
                // Statics are reset first, then formID is set to "7", as the -formid argument
                // would set it.
                batchFormSubmit.GetType("Sample.BatchFormSubmit.Program").GetField("formID").SetValue(null, "7");
                worker.ButtonLogin_Click(service.url, "agent", "pw");
                Assert.True(worker.isLoggedIn);
                worker.ButtonStartSubmit_Click(Csv("in.csv", "form-name,form-comment", "bad,no", "x"), false, false);
                // Both lines fail: "bad" is rejected by the service and "x" is short.
                Assert.Equal(2, worker.errorLines.Count);

                rejectBad = false;
                // Only the rejected line is sent again. The first pass made one submit and the
                // resubmit one more, giving 2 in total. "x" still fails locally and stays as the
                // only error line.
                worker.ButtonSubmitResubmit_Click();
                Assert.Equal(2, service.Calls("FormsSubmit").Length);
                Assert.Equal("x", worker.errorLines.Single().text);

                string failed = Path.Combine(dir, "failed.csv");
                worker.ButtonSubmitSaveErrors_Click(failed);
                // The saved file starts with the original header, followed by the lines still in
                // error.
                Assert.Equal(new[] { "form-name,form-comment", "x" }, File.ReadAllLines(failed));
            }
        }

        [Fact]
        public void AgentEmailBatch_formid_logs_each_lines_own_error()
        {
            using (var service = new FakeService(FormsAnswer)) {
                string path = Csv("forms.csv", "form-name,form-comment", "bad,no", "x");
                RunMain(agentEmailBatch, path, service.url + "iService.asmx", "agent", "pw", "-formid", "7");
                string errors = Log("ContactImportErrors.", "forms.csv");
                Assert.Contains("Rejected", errors);
                Assert.Contains("Line 3: Expected 2 fields, found 1.", errors);
                Assert.Contains("0 success, 2 failed", Log("Results.", "forms.csv"));
            }
        }

        [Fact]
        public void AgentEmailBatch_finds_or_creates_each_contact_updates_it_and_opens_a_ticket()
        {
            // CustomerInfoSearchLogin returns contact c5 only for known@, so the other row must be
            // created. ContactsAdd returns c9 only when the body carries type t1, which comes from
            // ContactTypesGetAll.
            Func<string, string, string> answer = (action, body) => {
                switch (action) {
                    case "LoginContact": return "<success>true</success>";
                    case "CustomerInfoSearchAdvanced": return "<result><contactID>c1</contactID></result>";
                    case "CustomerInfoGetDetails": return "<group><property><propertyID>p1</propertyID><name>Name</name></property></group>";
                    case "CustomerInfoSearchLogin": return body.Contains("known@") ? "<success>true</success><result>c5</result>" : "<success>true</success>";
                    case "ContactTypesGetAll": return "<contactType><typeID>t1</typeID><name>Customer</name></contactType>";
                    case "ContactsAdd": return body.Contains(">t1<") ? "<success>true</success><result>c9</result>" : "";
                    case "AgentEmailCreate": return "<success>true</success>";
                }
                return "";
            };
            using (var service = new FakeService(answer)) {
                string path = Csv("contacts.csv", "contact-login,contact-Name,emailaddress,emailsubject,emailbody,emailsegmentID,emailtopicID",
                    "known@x.com,Kay,known@x.com,Hello,Body,1,2", "new@x.com,Nia,new@x.com,Hello,Body,1,2");
                RunMain(agentEmailBatch, path, service.url + "iService.asmx", "agent", "pw", "-ticket");

                // Both rows succeed, and only new@ needed creating, which is why ContactsAdd is
                // called exactly once.
                Assert.Contains("2 success, 0 failed, 1 contacts created", Log("Results.", "contacts.csv"));
                Assert.Single(service.Calls("ContactsAdd"));
                string[] updates = service.Calls("CustomerInfoSetDetails");
                // Updates come in row order: the found contact c5 first, then the created contact
                // c9. The p1 check on the second update needs the Name property id that
                // CustomerInfoGetDetails returns.
                Assert.Contains("<contactID>c5</contactID>", updates[0]);
                Assert.Contains("<contactID>c9</contactID>", updates[1]);
                Assert.Contains("<propertyID>p1</propertyID>", updates[1]);
                // With -ticket, every AgentEmailCreate call carries the TICKET action.
                Assert.All(service.Calls("AgentEmailCreate"), b => Assert.Contains("<action>TICKET</action>", b));
            }
        }

        [Fact]
        public void AgentEmailBatch_reports_a_connection_failure_in_the_file_log()
        {
            // A header-only file and a URL on a free port where nothing listens. The login fails,
            // and the failure must appear in the FileProcessing log.
            string path = Csv("down.csv", "form-name");
            RunMain(agentEmailBatch, path, "http://127.0.0.1:" + FreePort() + "/iService.asmx", "agent", "pw");
            Assert.Contains("Login failure:", Log("FileProcessing.", "down.csv"));
        }

        [Fact]
        public void AgentEmailBatch_reports_an_empty_input_file_in_the_file_log()
        {
            using (var service = new FakeService(FormsAnswer)) {
                string path = Path.Combine(dir, "empty.csv");
                // An empty file has no header row, which must be reported in the FileProcessing
                // log.
                File.WriteAllText(path, "");
                RunMain(agentEmailBatch, path, service.url + "iService.asmx", "agent", "pw");
                Assert.Contains("Invalid column headers: No fields defined.", Log("FileProcessing.", "empty.csv"));
            }
        }

        // ---- rules ----

        [Fact]
        public void BatchFormSubmit_arguments_take_flags_anywhere_and_need_four_positionals()
        {
            Type program = batchFormSubmit.GetType("Sample.BatchFormSubmit.Program");
            MethodInfo get = program.GetMethod("GetParameters", BindingFlags.Static | BindingFlags.NonPublic);
            ResetStatics(program);
            // Flags appear between positionals, and a flag name and its value are matched
            // regardless of case. The positionals, in order, are the input file, the URL, the user
            // and the password.
            Assert.True((bool)get.Invoke(null, new object[] { new[] { "in.csv", "-FormID", "12", "http://h/", "-FirstRecordOnly", "a", "p" } }));
            Assert.Equal("12", program.GetField("formID").GetValue(null));
            Assert.Equal("http://h/", program.GetField("serviceURL").GetValue(null));
            Assert.True((bool)program.GetField("firstRecordOnly").GetValue(null));
            // -nogui alone, without the four positionals, is refused. An empty argument array is
            // accepted.
            Assert.False((bool)get.Invoke(null, new object[] { new[] { "-nogui" } }));
            Assert.True((bool)get.Invoke(null, new object[] { new string[0] }));
        }

        [Fact]
        public void AgentEmailBatch_options_allow_only_one_interaction_kind()
        {
            Type program = agentEmailBatch.GetType("Sample.AgentEmailBatch.Program");
            ResetStatics(program);
            // GetOptionalParameters changes the array's length, from 5 to 3, and the test reads
            // args[0] after Invoke. So the parameter must be passed by reference, with Invoke
            // writing the new array back. -ticket and -RenameInput are consumed, while -notepublic
            // is left in place.
            var args = new object[] { new[] { "a", "-ticket", "b", "-notepublic", "-RenameInput" } };
            program.GetMethod("GetOptionalParameters", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            Assert.Equal(new[] { "a", "b", "-notepublic" }, (string[])args[0]);
            Assert.True((bool)program.GetField("doTicket", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
            Assert.True((bool)program.GetField("renameInput", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }

        [Fact]
        public void InputFields_header_grammar_types_each_column_and_rejects_unknown_names()
        {
            var fields = new InputFields();
            string error = null;
            // "form-Topic " is trimmed and lower-cased to "topic" at column 0.
            // "interaction-(Priority)12" gives property id 12 with description Priority, and
            // InteractionProperty(0) reads it even though it sits in column 1. An empty header
            // name makes an ImportEmpty column.
            Assert.True(fields.ReadHeader(null, new[] { "form-Topic ", "interaction-(Priority)12", "EmailSubject", "" }, false, ref error), error);
            Assert.Equal(InputFields.ColumnType.FormField, fields.Type(0));
            Assert.Equal(0, fields.formFieldLocation["topic"]);
            Assert.Equal("12", fields.InteractionProperty(0).propertyID);
            Assert.Equal("Priority", fields.InteractionProperty(0).description);
            Assert.Equal(InputFields.ColumnType.AgentEmailSubject, fields.Type(2));
            Assert.Equal(InputFields.ColumnType.ImportEmpty, fields.Type(3));
            // A name no rule recognises makes ReadHeader return false and sets the error text.
            Assert.False(new InputFields().ReadHeader(null, new[] { "shoe size" }, false, ref error));
            Assert.Equal("unknown field specified: shoe size", error);
        }

        [Fact]
        public void ActionRegex_reads_action_and_step_markers_for_every_known_step_name()
        {
            string text = "$action -if'topic'='^Sales$'$$step(AdminAgents)$\r\n name:x\r\n$endstep$$step(findanswerrate)$$endstep$"
                + "$step(customerstatusset)$$endstep$$step(AdminSmtpOut)$$endstep$$step(nosuchstep)$$endstep$$endaction$";
            // actionRegex is a plain Regex, whereas blockRegex and inputRegex are used through
            // their regex member.
            var matches = Sample.Regex.actionRegex.Matches(text).Cast<System.Text.RegularExpressions.Match>().ToArray();
            Assert.Equal("topic", matches[0].Groups["ifregexid"].Value);
            Assert.Equal("^Sales$", matches[0].Groups["ifregex"].Value);
            string[] steps = matches.Where(m => m.Groups["step"].Success).Select(m => m.Groups["stepparam"].Value).ToArray();
            // The step marker with an unknown name yields no step match, but its $endstep$ still
            // matches, giving 5 end markers against 4 named steps.
            Assert.Equal(new[] { "AdminAgents", "findanswerrate", "customerstatusset", "AdminSmtpOut" }, steps);
            Assert.Equal(5, matches.Count(m => m.Groups["endstep"].Success));
            Assert.True(matches.Last().Groups["endaction"].Success);
        }

        [Fact]
        public void Portal_macro_grammars_read_blocks_and_input_options()
        {
            // Three matches in order: the if marker with its loggedin option, else, and endif. The
            // text between the markers is not matched.
            var blocks = Sample.Regex.blockRegex.regex.Matches("$if -loggedin$Hi$else$Log in$endif$").Cast<System.Text.RegularExpressions.Match>().ToArray();
            Assert.True(blocks[0].Groups["if"].Success && blocks[0].Groups["loggedin"].Success);
            Assert.True(blocks[1].Groups["else"].Success);
            Assert.True(blocks[2].Groups["endif"].Success);
            // The id, the -email and -required flags, and the contactProperty number and name are
            // each read into their own group.
            var input = Sample.Regex.inputRegex.regex.Match("<p>$input -id'mail' -email -required -contactProperty 5 'Phone'$</p>");
            Assert.Equal("mail", input.Groups["id"].Value);
            Assert.True(input.Groups["email"].Success && input.Groups["required"].Success);
            Assert.Equal("5", input.Groups["cpid"].Value);
            Assert.Equal("Phone", input.Groups["cpname"].Value);
            // The wrapper also keeps an HTML pattern for each variable. Only its opening is pinned
            // here.
            Assert.StartsWith("[$]input( +(<br />", Sample.Regex.inputRegex.variables[0].patternHtml);
        }

        [Fact]
        public void StringTable_Set_and_Hashtable_ignore_case_and_drop_nulls()
        {
            // The constructor takes alternating keys and values. Lookups ignore case, assigning
            // null removes an entry, and ToProxy gives keys in lower case.
            var table = new StringTable<string>("Login", "a@b.c", "Name", "Ann");
            Assert.Equal("a@b.c", table["LOGIN"]);
            table["name"] = null;
            Assert.Equal(1, table.Count);
            Assert.Equal("login", table.ToProxy().Single().key);
            Assert.Equal("a@b.c", table.ToProxy().Single().Value);

            // "A" and "a" are the same item, so the set holds two items. They are joined sorted
            // and in lower case.
            var set = new StringSet("b", "A");
            set.Add("a");
            Assert.True(set.Has("B"));
            Assert.Equal("a, b", set.ItemsSortedJoined(", "));
            Assert.True(set.HasIntersection(new StringSet("x", "b")));
            // RemoveAny takes the item out even when it has capitals, so drain loops end.
            var drain = new StringSet("Ab");
            // RemoveAny returns the item as it was given ("Ab") and still removes it, leaving the
            // set empty.
            Assert.Equal("Ab", drain.RemoveAny());
            Assert.Equal(0, drain.Count);

            var hash = new Hashtable<string, string>("k", "v");
            // Add on an existing key replaces the value instead of throwing, and assigning null to
            // a missing key adds nothing, leaving one entry.
            hash.Add("k", "w");
            hash["gone"] = null;
            Assert.Equal("w", hash["k"]);
            Assert.Equal(1, hash.Count);
        }
    }
}
