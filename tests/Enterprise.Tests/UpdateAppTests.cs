using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using SolriVan.Shared;
using SolriVan.iService.UpdateApp;
using Xunit;
using UpdateAction = SolriVan.iService.UpdateApp.Form1.UpdateAction;
using UpdateItem = SolriVan.iService.UpdateApp.Form1.UpdateItem;

namespace Enterprise.Tests
{
    /// <summary>
    /// 005, the update tool: its jobs run through its own code as far as they go without SQL
    /// Server (the detect pass of a database below the version, the update list, the -nogui
    /// entry point against a server that is not there), then the rules they rest on.
    /// </summary>
    [Collection("UpdateApp")] // Form1 keeps the update list in static fields
    public class UpdateAppTests
    {
        /// <summary>The update list as the console mode and the window's list box see it.</summary>
        class RecordingListBox : Sample.GUI.IListBox
        {
            public readonly List<object> items = new List<object>();
            public readonly List<object> selections = new List<object>();
            public void ItemsClear() { items.Clear(); }
            public int ItemsCount() { return items.Count; }
            public void ItemsAdd(object item) { items.Add(item); }
            public void ItemsRemove(object item) { items.Remove(item); }
            public int ItemHeight { get { return 13; } }
            public Size Size { get { return new Size(400, 13 * 40); } }
            public int TopIndex { get; set; }
            public object SelectedItem { get { return selections.LastOrDefault(); } set { selections.Add(value); } }
            public int SelectedIndex { set { } }
            public void Redraw(int index) { }
            public string Text { get { return ""; } }
            public List<string> Rows { get { return items.Select(i => i.ToString().Trim()).ToList(); } }
        }

        static readonly Assembly updateApp = typeof(Form1).Assembly;

        /// <summary>What DoUpdates does at the start of a detect pass: a new, empty update table.</summary>
        static void NewUpdateTable()
        {
            typeof(Form1).GetField("updateActions", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Sample.Hashtable<int, UpdateItem>());
        }

        static Context TenantContext(out IError ierror, out Report report)
        {
            string name = "UpdateAppTests";
            Context context = new Context(null, ref name);
            report = Report.CreateReport(context);
            ierror = new UserErrorImpl(report);
            // A tenant object holds only names until a connection is asked for.
            context.tenant = new SolriVan.Shared.iService.Objects.Tenant(null, "Acme", "127.0.0.1", "test40", "sa", "password");
            return context;
        }

        delegate bool DoUpdatesFunc(ref int version, UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, IError ierror, Context caller);

        static readonly DoUpdatesFunc[] tenantVersions =
        {
            SolriVan.iService.UpdateApp.Tenant.Version25.DoUpdates,
            SolriVan.iService.UpdateApp.Tenant.Version26.DoUpdates,
            SolriVan.iService.UpdateApp.Tenant.Version27.DoUpdates,
            SolriVan.iService.UpdateApp.Tenant.Version28.DoUpdates,
            SolriVan.iService.UpdateApp.Tenant.Version29.DoUpdates,
            SolriVan.iService.UpdateApp.Tenant.Version30.DoUpdates,
        };

        // Job: detect the schema updates of a tenant. A database below a version needs all of its
        // steps, so the detect pass lists them without asking the database (NoDetect); versions
        // come in order, each but the last ending with its "Set version number" step.
        [Fact]
        public void DetectPassOfAnOldTenantListsEveryVersionInOrder()
        {
            IError ierror; Report report;
            Context context = TenantContext(out ierror, out report);
            NewUpdateTable();
            var list = new RecordingListBox();
            int version = 24, index = 0;
            bool haveUpdates = false;

            foreach (DoUpdatesFunc doUpdates in tenantVersions)
                Assert.True(doUpdates(ref version, UpdateAction.Detect, ref index, ref haveUpdates, list, ierror, context), report.Display());

            Assert.False(report.HasError(), report.Display());
            Assert.True(haveUpdates);
            Assert.Equal(24, version); // only the apply pass writes the version
            Assert.Equal(index, list.items.Count); // one sequence number per row
            Assert.Equal(Enumerable.Range(0, index), list.items.Cast<UpdateItem>().Select(i => i.updateIndex));
            List<string> rows = list.Rows;
            Assert.Equal(
                new[] { "Set version number: 26", "Set version number: 27", "Set version number: 28", "Set version number: 29", "Set version number: 30" },
                rows.Where(r => r.StartsWith("Set version number")));
            // Each version starts with its first feature right after the previous version's
            // number; version 30 keeps its number and ends with its last feature.
            Func<string, string> firstAfter = marker => rows[rows.IndexOf(marker) + 1];
            Assert.StartsWith("Reports:", rows.First());
            Assert.StartsWith("Rich Text Editor:", firstAfter("Set version number: 26"));
            Assert.StartsWith("Chat:", firstAfter("Set version number: 27"));
            Assert.StartsWith("Smtp Optimize:", firstAfter("Set version number: 28"));
            Assert.StartsWith("Reports:", firstAfter("Set version number: 29"));
            Assert.StartsWith("EWS Mailboxes:", firstAfter("Set version number: 30"));
            Assert.Equal("API Forms: update procedures", rows.Last());
        }

        // Job: a database past the last version has nothing to do, whatever the pass.
        [Fact]
        public void TenantPastTheLastVersionIsSkipped()
        {
            IError ierror; Report report;
            Context context = TenantContext(out ierror, out report);
            NewUpdateTable();
            var list = new RecordingListBox();
            int version = 31, index = 0;
            bool haveUpdates = false;

            foreach (DoUpdatesFunc doUpdates in tenantVersions)
                Assert.True(doUpdates(ref version, UpdateAction.Detect, ref index, ref haveUpdates, list, ierror, context));

            Assert.Empty(list.items);
            Assert.Equal(0, index);
            Assert.False(haveUpdates);
        }

        // Job: the apply pass finds the rows of the detect pass by sequence number. A step that
        // detection found done keeps its number but has no row, so the apply pass skips it.
        [Fact]
        public void ApplyPassMatchesDetectPassBySequenceNumber()
        {
            NewUpdateTable();
            var list = new RecordingListBox();
            int index = 0;
            UpdateItem a = Form1.AddUpdateItem(1, "step a", Color.Red, UpdateAction.Detect, ref index, list);
            UpdateItem b = Form1.AddUpdateItem(1, "step b", Color.Red, UpdateAction.Detect, ref index, list);
            UpdateItem c = Form1.AddUpdateItem(1, "step c", Color.Red, UpdateAction.NoDetect, ref index, list);
            Form1.RemoveUpdateItem(b, list); // detected as done
            Assert.Equal(3, index);
            Assert.Equal(new[] { "step a", "step c" }, list.Rows);

            index = 0;
            Assert.Same(a, Form1.AddUpdateItem(1, "step a", Color.Red, UpdateAction.Do, ref index, list));
            Assert.True(a.isExecuting);
            Assert.Null(Form1.AddUpdateItem(1, "step b", Color.Red, UpdateAction.Do, ref index, list));
            Assert.Same(c, Form1.AddUpdateItem(1, "step c", Color.Red, UpdateAction.Do, ref index, list));
            Assert.False(a.isExecuting);
            Assert.True(c.isExecuting);
            Assert.Equal(3, index);
            Assert.Equal(2, list.items.Count); // the apply pass adds no rows
            Assert.Same(c, Form1.FindUpdateItem(2));
        }

        // Job: the version step. Detection lists it only while the stored version is lower.
        [Fact]
        public void VersionStepIsListedOnlyBelowTheNewVersion()
        {
            IError ierror; Report report;
            Context context = TenantContext(out ierror, out report);
            NewUpdateTable();
            var list = new RecordingListBox();
            int index = 0;
            bool haveUpdates = false;

            int current = 26;
            Assert.True(SolriVan.iService.UpdateApp.Actions.Version.DoUpdateVersion(ref current, 26, UpdateAction.Detect, ref index, ref haveUpdates, list, ierror, context));
            Assert.Empty(list.items);
            Assert.Null(Form1.FindUpdateItem(0));
            Assert.False(haveUpdates);

            current = 25;
            Assert.True(SolriVan.iService.UpdateApp.Actions.Version.DoUpdateVersion(ref current, 26, UpdateAction.Detect, ref index, ref haveUpdates, list, ierror, context));
            Assert.Equal(new[] { "Set version number: 26" }, list.Rows);
            Assert.True(haveUpdates);
            Assert.Equal(25, current);
            Assert.Equal(2, index);
        }

        static string Escape(string className, string method, string value)
        {
            Type type = updateApp.GetType("SolriVan.iService.UpdateApp.Actions." + className, true);
            return (string)type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { value });
        }

        // Rule under the SQL text of the unique-constraint and XML steps: names go into [..] with
        // ] doubled, values into '..' with ' doubled; OBJECT_ID('dbo.[..]') needs both.
        [Fact]
        public void SqlTextEscapesNamesAndValues()
        {
            Assert.Equal("U_a]]b", Escape("UniqueAdd", "SqlName", "U_a]b"));
            Assert.Equal("it''s", Escape("UniqueAdd", "SqlText", "it's"));
            Assert.Equal("a]]b''c", Escape("UniqueRemove", "SqlObjectName", "a]b'c"));
            Assert.Equal("a]]b'c", Escape("XMLData", "SqlName", "a]b'c"));
            Assert.Equal("<x a=''1''/>", Escape("XMLData", "SqlText", "<x a='1'/>"));
            Assert.Null(Escape("UniqueRemove", "SqlObjectName", null));
        }

        // Job: import a tenant. Its database is found as "<master>.<tenant>", the same rule the
        // tenant object uses to connect.
        [Fact]
        public void ImportedTenantDatabaseIsNamedAfterMasterAndTenant()
        {
            var tenant = new SolriVan.Shared.iService.Objects.Tenant(null, "Acme", "db.example", "test40", "sa", "password");
            Assert.Equal("test40.Acme", tenant.databaseName);
        }

        static int RunProgram(out string output, params string[] args)
        {
            Type program = updateApp.GetType("SolriVan.iService.UpdateApp.Program", true);
            FieldInfo useGui = program.GetField("useGui", BindingFlags.Public | BindingFlags.Static);
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try { return (int)updateApp.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(console); useGui.SetValue(null, true); output = captured.ToString(); }
        }

        // Job: -nogui with the wrong number of values prints the usage and fails.
        [Fact]
        public void NoGuiWithMissingValuesPrintsUsage()
        {
            string output;
            Assert.Equal(1, RunProgram(out output, "-nogui", "127.0.0.1", "test40"));
            Assert.Contains("Usage: iServiceManagementConsole [-nogui", output);
        }

        // Job: -nogui against a server that is not there reports the failed connection through
        // the error report and exits with 1.
        [Fact]
        public void NoGuiWithoutServerReportsTheConnectionFailure()
        {
            string output;
            Assert.Equal(1, RunProgram(out output, "-nogui", "127.0.0.1", "test40", "sa", "password"));
            Assert.Contains("No master database found.", output);
            Assert.Contains("Database update failed.", output);
        }
    }
}
