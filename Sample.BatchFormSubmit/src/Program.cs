/*
 * Submits the records of a CSV input file to a form on a web service, either through a Windows
 * Forms window or headless from the command line. Main parses the arguments into static fields on
 * Program, then either starts Form1 or builds a Worker around NoGUI, whose members print to the
 * console instead of drawing controls. Worker holds the session state, and its methods must run in
 * order: ButtonLogin_Click sets the shared proxy URL, logs in and fills the forms combo box.
 * ButtonStartSubmit_Click then reads the chosen form ID back from that combo box, submits each
 * input line and collects failed lines in errorLines, which the save and resubmit methods reuse.
 * FormsListToString and LineError wrap objects so that list controls show a form name or an error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sample.BatchFormSubmit
{
    /// <summary>
    /// Wraps a FormsList so a combo box shows its name; ButtonLogin_Click adds these to
    /// ComboBoxActionsForms, and GetSelectedFormID casts the selected item back to read form.id.
    /// </summary>
    public class FormsListToString
    {
        public FormsList form;

        public FormsListToString(FormsList form)
        {
            this.form = form;
        }

        public override string ToString()
        {
            return form.name;
        }
    }

    /// <summary>
    /// Wraps a failed input line so the errors list box shows its error text, while the line object
    /// stays reachable through the item.
    /// </summary>
    public class LineError
    {
        public InputFile.Line line;

        public LineError(InputFile.Line line)
        {
            this.line = line;
        }

        public override string ToString()
        {
            return line.error;
        }
    }

    /// <summary>
    /// Holds the command-line settings in static fields that Worker and NoGUI read directly,
    /// including the web service proxy that the whole process shares.
    /// </summary>
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll",
            EntryPoint = "FreeConsole", SetLastError = true)]
        static extern bool FreeConsole();

        /// <summary>
        /// Value given after -formID, or null when it is absent; both ButtonLogin_Click and
        /// FormComboBox.SelectedItem match form IDs against it.
        /// </summary>
        public static string formID = null;
        public static bool useGui = true;
        public static bool renameInput = false;
        public static bool firstRecordOnly = false;
        /// <summary>
        /// The four positional arguments; they are assigned only when exactly four remain after the
        /// flags are removed, and otherwise stay empty.
        /// </summary>
        public static string inputFileName = "";
        public static string serviceURL = "";
        public static string userName = "";
        public static string userPassword = "";
        /// <summary>
        /// Single proxy instance used for every service call; ButtonLogin_Click sets its Url, so
        /// login has to run before loading forms, opening input or submitting.
        /// </summary>
        public static SampleProxy.iService.iService proxy = new SampleProxy.iService.iService();

        [STAThread]
        static void Main(string[] args)
        {
            // GetParameters returns false only when arguments were given but did not leave exactly
            // four positional ones; the usage line is then printed and the process ends.
            if (!GetParameters(args))
            {
                ShowUsage();
                return;
            }

            // Set once, before either mode makes any call through the shared proxy.
            proxy.Timeout = 10000000;

            if (!useGui)
            {
                // Headless mode clears this flag before any work; NoGUI itself writes the status
                // output to the console.
                Sample.Program.logToConsoleAlso = false;
                NoGui();
                return;
            }

            // Detaches the console the process was started from, so the window runs without a
            // console. This is done only after argument errors have been printed there, and only
            // on Windows, where kernel32 exists.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                FreeConsole();
            // Visual styles and text rendering must be set before any control is created; Run
            // blocks until Form1 closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }

        private static void NoGui()
        {
            // Runs the same two steps the window's buttons would, in the order they need: login,
            // which fills the combo box that selects the form by formID, then submit. The submit
            // step runs even after a failed login; with no forms listed, GetSelectedFormID then
            // returns an empty string.
            Worker worker = new Worker(new NoGUI());

            worker.ButtonLogin_Click(serviceURL, userName, userPassword);
            worker.ButtonStartSubmit_Click(inputFileName, firstRecordOnly, renameInput);
        }
        
        private static void ShowUsage()
        {
            Console.WriteLine("Usage: BatchFormSubmit [-nogui] \"input_filename.csv\" \"webservice URL\" \"agent_user_name\" \"password\" -formid ## [-firstrecordonly] [-renameinput]");
        }

        /// <summary>
        /// Flags may appear anywhere and are removed, and what is left must be exactly four values
        /// in order. For example "-nogui in.csv svc user pw -formid 12" leaves four positional
        /// values, sets useGui false and formID "12". Three positional values return false.
        /// </summary>
        private static bool GetParameters(string[] args)
        {
            bool hasAnyArgs = args.Length > 0;
            List<string> newArgsList = new List<string>();
            for (int w = 0, lim = args.Length; w < lim; w++)
            {
                string arg = args[w];
                // The first two flags are matched with String.Compare ignoring case; the other two
                // go through Compare.Comp.
                if (String.Compare(arg, "-firstrecordonly", true) == 0)
                {
                    firstRecordOnly = true;
                }
                else if (String.Compare(arg, "-renameinput", true) == 0)
                {
                    renameInput = true;
                }
                else if (Compare.Comp(arg, "-formID") && w + 1 < lim)
                {
                    formID = args[w + 1];
                    // Skips the value just read so it is not also taken as a positional argument.
                    ++w;
                }
                else if (Compare.Comp(arg, "-nogui"))
                {
                    useGui = false;
                }
                else
                {
                    newArgsList.Add(arg);
                }
            }
            args = newArgsList.ToArray();

            if (args.Length == 4)
            {
                    inputFileName = args[0];
                    serviceURL = args[1];
                    userName = args[2];
                    userPassword = args[3];
                    return true;
            }
            
            // With no arguments at all this returns true, so the window starts with empty
            // settings; any other count of positional values fails.
            return hasAnyArgs ? false : true;
        }
        
        /// <summary>
        /// Console implementation of Worker.UI. Both status labels, the progress bar and the
        /// failure and success labels all return this one object, so status messages print and
        /// label text is dropped; only LabelSubmitCurrent, the errors list and the forms combo box
        /// are separate objects.
        /// </summary>
        public class NoGUI : Worker.UI, Sample.GUI.ILabel, Sample.GUI.IProgressBar, Sample.GUI.IStatusLabel
        {
            public Sample.GUI.IStatusLabel LoginStatus
            {
                get { return this; }
            }
            public Sample.GUI.IStatusLabel SubmitStatus
            {
                get { return this; }
            }
            public Sample.GUI.IComboBox ComboBoxActionsForms
            {
                get { return actionsForms; }
            }
            public Sample.GUI.IProgressBar ProgressBarSubmit
            {
                get { return this; }
            }
            public Sample.GUI.IListBox ListBoxSubmitErrors
            {
                get { return submitErrors; }
            }
            public Sample.GUI.ILabel LabelSubmitCurrent
            {
                get { return labelSubmitCurrent; }
            }
            public Sample.GUI.ILabel LabelSubmitFailure
            {
                get { return this; }
            }
            public Sample.GUI.ILabel LabelSubmitSuccess
            {
                get { return this; }
            }

            // IStatusLabel

            public void Success(string message)
            {
                Console.WriteLine(message);
            }

            public void Failure(string message)
            {
                Console.WriteLine(message);
            }

            /// <summary>
            /// Prints each message on its own line; ButtonLogin_Click passes the server's login
            /// error array here.
            /// </summary>
            public void Failure(string[] errors)
            {
                foreach (var err in errors)
                {
                    Console.WriteLine(err);
                }
            }

            public void Progress(string message)
            {
                Console.WriteLine(message);
            }

            // ILabel

            public string Text
            {
                // Text given to LabelSubmitFailure and LabelSubmitSuccess is discarded, so running
                // counts are not printed; the final result message reports them.
                get
                {
                    return "";
                }
                set
                {
                }
            }

            // IProgressBar

            public int Maximum
            {
                // The progress values are only stored, never printed; storing them lets Worker
                // read Maximum back after a save.
                get
                {
                    return progressMax;
                }
                set
                {
                    progressMax = value;
                }
            }

            public int Minimum
            {
                get
                {
                    return progressMin;
                }
                set
                {
                    progressMin = value;
                }
            }

            public int Value
            {
                get
                {
                    return progressValue;
                }
                set
                {
                    progressValue = value;
                }
            }

            int progressMin = 1;
            int progressMax = 100;
            int progressValue = 1;

            /// <summary>
            /// Prints each added item, a LineError whose ToString gives the line's error; nothing
            /// is stored, so ItemsCount returns 0 and clearing does nothing.
            /// </summary>
            public ErrorsListBox submitErrors = new ErrorsListBox();
            public class ErrorsListBox : Sample.GUI.IListBox
            {
                public void ItemsClear()
                {
                }
                public void ItemsAdd(object item)
                {
                    Console.WriteLine(item.ToString());
                }
                public void ItemsRemove(object item)
                {
                }
                public int ItemsCount()
                {
                    return 0;
                }
                public int ItemHeight
                {
                    get
                    {
                        return 10; // arbitrary size
                    }
                }
                public System.Drawing.Size Size
                {
                    get
                    {
                        return new System.Drawing.Size(10, 10); // arbitrary size
                    }
                }
                public int TopIndex
                {
                    get
                    {
                        return 0;
                    }
                    set
                    {
                    }
                }
                public object SelectedItem
                {
                    get
                    {
                        return null;
                    }
                    set
                    {
                    }
                }
                public int SelectedIndex
                {
                    set
                    {
                    }
                }
                public void Redraw(int index)
                {
                }
                public string Text
                {
                    get
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// Prints every text assigned, so a headless run shows one "Current: n of m" line per
            /// record.
            /// </summary>
            public SubmitCurrentLabel labelSubmitCurrent = new SubmitCurrentLabel();
            public class SubmitCurrentLabel : Sample.GUI.ILabel
            {
                public string Text
                {
                    get
                    {
                        return "";
                    }
                    set
                    {
                        Console.WriteLine(value);
                    }
                }
            }

            /// <summary>
            /// Stores the listed forms but takes its selection from Program.formID rather than from
            /// assignments.
            /// </summary>
            public FormComboBox actionsForms = new FormComboBox();
            public class FormComboBox : Sample.GUI.IComboBox
            {
                public List<FormsListToString> list = new List<FormsListToString>();
                public void ItemsClear()
                {
                    list.Clear();
                }
                public void ItemsAdd(object item)
                {
                    // Items that are not FormsListToString are dropped without notice.
                    FormsListToString fls = item as FormsListToString;
                    if (fls == null)
                    {
                        return;
                    }
                    list.Add(fls);
                }
                /// <summary>
                /// The getter returns the first listed form whose id matches Program.formID, or
                /// null, and the setter ignores what ButtonLogin_Click assigns. In headless mode
                /// the -formid value is therefore the only way to pick a form.
                /// </summary>
                public object SelectedItem
                {
                    get
                    {
                        foreach (FormsListToString fls in list)
                        {
                            if (fls != null && Compare.Comp(fls.form.id, Program.formID))
                                return fls;
                        }
                        return null;
                    }
                    set
                    {
                    }
                }
                public object[] Items
                {
                    get
                    {
                        // Returns the items as a new object array built from the list.
                        return new System.Collections.ArrayList(list).ToArray();
                    }
                }
                public System.Drawing.Color BackColor
                {
                    set
                    {
                    }
                }
                public string Text
                {
                    get
                    {
                        // Text follows the selection: the matched form's name, or an empty string
                        // when no form matches.
                        object value = this.SelectedItem;
                        if (value == null)
                        {
                            return "";
                        }
                        return value.ToString();
                    }
                    set
                    {
                        foreach (var item in this.Items)
                        {
                            if (Compare.Comp(value, item as string))
                            {
                                this.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    public static class Ext
    {
        /// <summary>
        /// Builds a proxy key/value pair from a string key; "api".KV("formall") gives key "api" and
        /// Value "formall".
        /// </summary>
        public static SampleProxy.iService.KeyValueOfString KV(this string key, string value)
        {
            return new SampleProxy.iService.KeyValueOfString() { key = key, Value = value };
        }
    }

    /// <summary>
    /// Carries out the actions behind the window's buttons, and headless mode calls the same
    /// methods directly. Its fields carry state from one call to the next: submittedForm,
    /// inputFilePath and inputHeader are set by a submit run and reused by
    /// ButtonSubmitSaveErrors_Click and ButtonSubmitResubmit_Click, so those need a prior submit.
    /// </summary>
    public class Worker
    {
        public UI ui;
        public bool isLoggedIn;
        public bool isSubmitDone;
        public string inputFilePath;
        public FormSubmitter submittedForm;
        public List<InputFile.Line> errorLines = new List<InputFile.Line>(); // lines which couldn't be submitted
        public InputFile.Line inputHeader;
        /// <summary>
        /// Checked before each record in both submit loops; neither loop clears it.
        /// </summary>
        public bool cancelSubmit = false;

        /// <summary>
        /// The controls Worker writes to; NoGUI implements it for the console.
        /// </summary>
        public interface UI
        {
            Sample.GUI.IStatusLabel LoginStatus
            {
                get;
            }
            Sample.GUI.IStatusLabel SubmitStatus
            {
                get;
            }
            Sample.GUI.IComboBox ComboBoxActionsForms
            {
                get;
            }
            Sample.GUI.IProgressBar ProgressBarSubmit
            {
                get;
            }
            Sample.GUI.IListBox ListBoxSubmitErrors
            {
                get;
            }
            Sample.GUI.ILabel LabelSubmitCurrent
            {
                get;
            }
            Sample.GUI.ILabel LabelSubmitFailure
            {
                get;
            }
            Sample.GUI.ILabel LabelSubmitSuccess
            {
                get;
            }
        }

        public Worker(UI ui)
        {
            this.ui = ui;
        }

        public void ButtonLogin_Click(string loginUrl, string loginName, string loginPassword)
        {
            // Each stage (URL, login, forms list) reports through LoginStatus; the first two
            // return on failure with isLoggedIn left false, and anything else thrown reaches the
            // outer catch.
            try
            {
                isLoggedIn = false;
                ui.LoginStatus.Progress("Logging in...");

                // check if it's possible to log in

                try
                {
                    string url = loginUrl;
                    // Drops one trailing slash so "svc/" and "svc" both become
                    // "svc/iService.asmx".
                    if (url.EndsWith("/"))
                    {
                        url = url.Substring(0, url.Length - 1);
                    }
                    url += "/iService.asmx";
                    // The URL is set on the shared proxy; an exception here, such as from a null
                    // URL, is reported as an invalid URL.
                    Program.proxy.Url = url;
                }
                catch (Exception ex)
                {
                    ui.LoginStatus.Failure(String.Format("Invalid iService URL: {0}", ex.Message));
                    return;
                }

                try
                {
                    SampleProxy.iService.LoginContactResult r = Pointer.KeepNotNull(
                        Program.proxy.LoginContact(loginName, loginPassword));
                    if (r.success)
                    {
                        isLoggedIn = true;
                    }
                    else
                    {
                        // The server's own error strings are passed straight to the status output.
                        ui.LoginStatus.Failure(r.errors);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ui.LoginStatus.Failure(String.Format("Login failure: {0}", ex.Message));
                    return;
                }

                // get list of forms this agent can submit

                ui.LoginStatus.Progress("Retrieving forms list...");

                // After login, asks for all forms through "webapp-api-admin" with api=formall; the
                // response body is JSON parsed into AdminList.
                SampleProxy.iService.FormsDisplayResult r2 = Program.proxy.FormsDisplay("webapp-api-admin", new SampleProxy.iService.KeyValueOfString[] {
                    "api".KV("formall")
                });

                System.Web.Script.Serialization.JavaScriptSerializer jsonParser = new System.Web.Script.Serialization.JavaScriptSerializer();
                AdminList resultObject = jsonParser.Deserialize<AdminList>(r2.body);

                // The combo box is cleared and refilled on every login, and the form matching
                // Program.formID is assigned as selected, so a form chosen on the command line
                // carries into the window.
                ui.ComboBoxActionsForms.ItemsClear();
                foreach (FormsList form in resultObject.forms)
                {
                    FormsListToString fls = new FormsListToString(form);
                    ui.ComboBoxActionsForms.ItemsAdd(fls);

                    if (Compare.Comp(form.id, Program.formID))
                    {
                        ui.ComboBoxActionsForms.SelectedItem = fls;
                    }
                }

                ui.LoginStatus.Success("Successfully logged in.");
            }
            catch (Exception ex)
            {
                ui.LoginStatus.Failure(ex.Message);
            }
        }

        public void ButtonStartSubmit_Click(
            string inputPath,
            bool processFirstOnly,
            bool optionsRenameInput)
        {
            // Resets log state, loads the form definition, opens the input file (which yields the
            // header and record count), submits line by line, optionally renames the file, then
            // logs a summary. Failures before the loop return early; any exception goes to
            // SubmitStatus.Failure and leaves isSubmitDone unchanged.
            try
            {
                Sample.Program.LogStateReset();
                inputFilePath = inputPath;

                string selectedFormID = GetSelectedFormID();
                submittedForm = new FormSubmitter();

                string formErr = "";
                Microsoft.VisualBasic.Devices.Clock stopWatch = new Microsoft.VisualBasic.Devices.Clock();
                // TickCount counts milliseconds; the difference at the end becomes the running
                // time.
                int startTickTime = stopWatch.TickCount;

                ui.SubmitStatus.Progress("Loading form...");
                // A form that fails to load is logged against the input file and shown, before the
                // input file is opened.
                if (!submittedForm.LoadForm(selectedFormID, null, Program.proxy, ref formErr))
                {
                    string errMsg = String.Format("Form Error: {0}", formErr);
                    Sample.Program.LogFileError(inputFilePath, errMsg);
                    ui.SubmitStatus.Failure(errMsg);
                    return;
                }

                // open input file

                InputFile inputFile = null;

                ui.SubmitStatus.Progress("Loading input file...");
                int totalRecords = 0;
                // The third argument is true only when the selected form ID is null.
                if (!InputFile.OpenFile(
                    Program.proxy,
                    inputFilePath,
                    selectedFormID == null,
                    ref inputFile,
                    ref totalRecords,
                    ref formErr))
                {
                    Sample.Program.LogFileError(inputFilePath, formErr);
                    ui.SubmitStatus.Failure(formErr);
                    return;
                }

                // we can submit until we get to end of the list or until we
                // tell agent to stop submitting

                int countSuccess = 0;
                int countErrors = 0;
                int countNewContacts = 0;

                // The bar runs from 0 to the record count, and its value is the 1-based number of
                // the record being sent.
                ui.ProgressBarSubmit.Maximum = totalRecords;
                ui.ProgressBarSubmit.Minimum = 0;
                ui.ProgressBarSubmit.Value = 0;
                ui.ListBoxSubmitErrors.ItemsClear();
                errorLines.Clear();

                // Kept so ButtonSubmitSaveErrors_Click can write the same header above the failed
                // lines.
                inputHeader = inputFile.headerRecord;

                ui.SubmitStatus.Progress("Processing records...");

                InputFile.Line line;
                // NextLine returns null at end of input; the loop also stops on cancelSubmit, or
                // after one record when processFirstOnly is set.
                while ((line = inputFile.NextLine()) != null)
                {
                    if (cancelSubmit)
                    {
                        break;
                    }

                    // 1-based position of the record about to be sent: after 3 successes and 1
                    // failure it shows "Current: 5 of N".
                    int current = countSuccess + countErrors + 1;
                    ui.LabelSubmitCurrent.Text = String.Format("Current: {0} of {1}", current, totalRecords);
                    ui.LabelSubmitFailure.Text = String.Format("Failure: {0}", countErrors);
                    ui.LabelSubmitSuccess.Text = String.Format("Success: {0}", countSuccess);
                    ui.ProgressBarSubmit.Value = current;

                    // SubmitLine updates the counts through ref and catches nothing, so an
                    // exception from the service call ends the whole run in the outer catch.
                    SubmitLine(
                        submittedForm,
                        line, totalRecords,
                        ref countSuccess, ref countErrors);

                    if (processFirstOnly)
                    {
                        break;
                    }
                }

                // Final labels show records processed, not the next one; a run stopped after 4 of
                // 10 shows "Current: 4 of 10".
                ui.LabelSubmitCurrent.Text = String.Format("Current: {0} of {1}", countSuccess + countErrors, totalRecords);
                ui.LabelSubmitFailure.Text = String.Format("Failure: {0}", countErrors);
                ui.LabelSubmitSuccess.Text = String.Format("Success: {0}", countSuccess);

                // The rename happens only after a full run, so a first-record-only run leaves the
                // file in place; a run stopped by cancelSubmit is still renamed.
                if (optionsRenameInput && !processFirstOnly)
                {
                    RenameInputFile(inputFilePath);
                }

                int stopTickTime = stopWatch.TickCount;

                // Argument {4} says Finished or Canceled and {3} is the elapsed time; 5000 ms
                // elapsed gives a TimeSpan that prints as "00:00:05".
                string resultsMessage = String.Format("{4} processing: {0} success, {1} failed{2}.  Total running time: {3}",
                    countSuccess,
                    countErrors,
                    submittedForm == null ? String.Format(", {0} contacts created", countNewContacts) : "",
                    new TimeSpan(0, 0, 0, 0, stopTickTime - startTickTime),
                    cancelSubmit ? "Canceled" : "Finished");
                Sample.Program.ResultFileLog(inputFilePath, resultsMessage);
                ui.SubmitStatus.Success(resultsMessage);
                isSubmitDone = true;
            }
            catch (Exception e)
            {
                ui.SubmitStatus.Failure(e.Message);
            }
        }

        public void SubmitLine(
            FormSubmitter form,
            InputFile.Line line,
            int recordCount,
            ref int countSuccess,
            ref int countErrors)
        {
            // Detected input error?

            if (line.error != null)
            {
                errorLines.Add(line);
                ui.ListBoxSubmitErrors.ItemsAdd(new LineError(line));
                Sample.Program.LogContactError(inputFilePath, line.error);
                ui.SubmitStatus.Progress(line.error);
                ++countErrors;
                return;
            }

            StringTable<string> fields = new StringTable<string>();
            // The line fills the field table with its values, which ToProxy turns into key/value
            // pairs for the request.
            line.GetFormValues(fields);

            // post it to the form

            SampleProxy.iService.FormsSubmitResult r = Pointer.KeepNotNull(
                Program.proxy.FormsSubmit(
                    form.formID,
                    fields.ToProxy(),
                    null));

            // Success is judged only by the absence of errors, so a null or empty error array
            // counts as success.
            if (r.errors != null && r.errors.Length != 0)
            {
                string allErrors = "";
                string sep = "";
                foreach (string x in r.errors)
                {
                    allErrors += sep;
                    allErrors += x;
                    sep = "\r\n";
                }

                string errMsg = String.Format("Line {0}: {1}", line.LineNumber, allErrors);

                line.error = errMsg;
                errorLines.Add(line);
                ui.ListBoxSubmitErrors.ItemsAdd(new LineError(line));
                // Marks the line so ButtonSubmitResubmit_Click clears its error and sends it
                // again.
                line.canRetry = true;
                Sample.Program.LogContactError(inputFilePath, errMsg);
                ui.SubmitStatus.Progress(errMsg);
                ++countErrors;
                return;
            }
            ++countSuccess;
        }

        private string GetSelectedFormID()
        {
            // The cast expects FormsListToString items, which is what ButtonLogin_Click adds; an
            // empty string comes back when nothing is selected.
            FormsListToString selectedNameID = (FormsListToString)ui.ComboBoxActionsForms.SelectedItem;
            if (selectedNameID != null)
                return selectedNameID.form.id;
            return "";
        }

        private static void RenameInputFile(string inputFileName)
        {
            string name = System.IO.Path.GetFileName(inputFileName);
            // The folder part keeps its trailing separator, so the dated name joins it directly.
            string path = inputFileName.Substring(0, inputFileName.Length - name.Length);
            DateTime d = DateTime.Now;
            // Puts a yyyyMMdd prefix before the file name in the same folder, for example
            // "C:\in\data.csv" becomes "C:\in\20240131 data.csv".
            string newName = String.Format("{4}{0}{1}{2} {3}",
                d.Year.ToString("D4"),
                d.Month.ToString("D2"),
                d.Day.ToString("D2"),
                name,
                path);
            try
            {
                // A failed move is only printed; the run's result is still reported as success.
                System.IO.File.Move(inputFileName, newName);
            }
            catch
            {
                Console.WriteLine("Failed to rename input file to {0}", newName);
            }
        }

        public void ButtonSubmitSaveErrors_Click(string failedLinesFileName)
        {
            // Writes the header of the last submitted input and the raw text of each failed line
            // to a new file, so that file can be fixed and used as input again. Needs a prior
            // submit, because inputHeader is set there.
            try
            {
                System.IO.TextWriter textWriter = null;
                try
                {
                    // StreamWriter with only a path overwrites any existing file; an open failure
                    // is reported and nothing is written.
                    textWriter = new System.IO.StreamWriter(failedLinesFileName);
                }
                catch (Exception e)
                {
                    ui.SubmitStatus.Failure(String.Format("Can't open file: {0}: {1}", failedLinesFileName, e.Message));
                    return;
                }

                // The using block disposes the writer even when a write throws, and the outer
                // catch then reports the error.
                using (textWriter)
                {
                    Microsoft.VisualBasic.Devices.Clock stopWatch = new Microsoft.VisualBasic.Devices.Clock();
                    int prevTickTime = stopWatch.TickCount;

                    ui.ProgressBarSubmit.Maximum = errorLines.Count;
                    ui.ProgressBarSubmit.Minimum = 1;
                    ui.ProgressBarSubmit.Value = 1;
                    ui.LabelSubmitFailure.Text = "";
                    ui.LabelSubmitSuccess.Text = "";

                    // keep same header

                    ui.SubmitStatus.Progress("Writing header...");
                    textWriter.WriteLine(inputHeader.text);
                    ui.SubmitStatus.Progress("Writing data...");

                    int writeCount = 0;
                    foreach (InputFile.Line line in errorLines)
                    {
                        textWriter.WriteLine(line.text);
                        ++writeCount;

                        // update progress

                        int nowTickTime = stopWatch.TickCount;
                        // Progress is redrawn at most once per 200 ms, so large error lists are
                        // not slowed by per-line updates; the final state is set after the loop.
                        if (nowTickTime - prevTickTime > 200)
                        {
                            ui.ProgressBarSubmit.Value = writeCount;
                            ui.LabelSubmitCurrent.Text = String.Format("Writing: {0} of {1}", writeCount, errorLines.Count);
                            prevTickTime = nowTickTime;
                        }
                    }
                }
                ui.ProgressBarSubmit.Value = ui.ProgressBarSubmit.Maximum;
                ui.LabelSubmitCurrent.Text = String.Format("Wrote: {0} of {1}", errorLines.Count, errorLines.Count);
                ui.SubmitStatus.Success(String.Format("Successfully saved failed records to file: {0}", failedLinesFileName));
            }
            catch (Exception e)
            {
                ui.SubmitStatus.Failure(String.Format("Error saving: {0}", e.Message));
            }
        }

        public void ButtonSubmitResubmit_Click()
        {
            // Resends the failed lines of the last run using the same loaded form. Unlike the
            // start method, nothing here catches exceptions.
            Sample.Program.LogStateReset();

            // read in all lines from the set that were not sent
            List<InputFile.Line> savedLines = new List<InputFile.Line>(errorLines);

            int recordCount = savedLines.Count;
            int countSuccess = 0;
            int countNewContacts = 0;
            int countErrors = 0;

            ui.ProgressBarSubmit.Maximum = recordCount;
            ui.ProgressBarSubmit.Minimum = 0;
            ui.ProgressBarSubmit.Value = 0;
            ui.ListBoxSubmitErrors.ItemsClear();
            errorLines.Clear();

            Microsoft.VisualBasic.Devices.Clock stopWatch = new Microsoft.VisualBasic.Devices.Clock();
            int startTickTime = stopWatch.TickCount;

            ui.SubmitStatus.Progress("Processing records...");
            foreach (InputFile.Line line in savedLines)
            {
                if (cancelSubmit)
                {
                    break;
                }

                // Only server-rejected lines have their error cleared; lines with input errors
                // keep theirs, so SubmitLine records them as failures again without a request.
                if (line.canRetry)
                {
                    line.error = null;
                }

                // Same 1-based position as in the first run, counted over the resent lines only.
                int current = countSuccess + countErrors + 1;
                ui.LabelSubmitCurrent.Text = String.Format("Current: {0} of {1}", current, recordCount);
                ui.LabelSubmitFailure.Text = String.Format("Failure: {0}", countErrors);
                ui.LabelSubmitSuccess.Text = String.Format("Success: {0}", countSuccess);
                ui.ProgressBarSubmit.Value = current;

                SubmitLine(
                    submittedForm,
                    line, recordCount,
                    ref countSuccess, ref countErrors);
            }
            ui.LabelSubmitCurrent.Text = String.Format("Current: {0} of {1}", countSuccess + countErrors, recordCount);
            ui.LabelSubmitFailure.Text = String.Format("Failure: {0}", countErrors);
            ui.LabelSubmitSuccess.Text = String.Format("Success: {0}", countSuccess);

            int stopTickTime = stopWatch.TickCount;

            string resultsMessage = String.Format("{4} processing: {0} success, {1} failed{2}.  Total running time: {3}",
                countSuccess,
                countErrors,
                submittedForm == null ? String.Format(", {0} contacts created", countNewContacts) : "",
                new TimeSpan(0, 0, 0, 0, stopTickTime - startTickTime),
                cancelSubmit ? "Canceled" : "Finished");
            Sample.Program.ResultFileLog(inputFilePath, resultsMessage);
            ui.SubmitStatus.Success(resultsMessage);
            isSubmitDone = true;
        }
    }
}
