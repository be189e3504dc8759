using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using Sample.GUI;

namespace SolriVan.iService.UpdateApp
{
    internal static class Program
    {
        // Define variables for the console interface
        public static string     serverName;
        public static string     masterDBName;
        public static string     userName     = "";
        public static string     userPassword = "";
        public static bool       useGui       = true;
        private static string    nameMain;
        private static string    nameDoDatabaseUpdate;

        // Function to hide the consoles window 
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();

        /// <summary>
        ///   The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Check if the app was started with parameters or not
            if (!GetParameters(args))
            {
                ShowUsage();
                return 1;
            }

            // Check if the app should have a GUI or not
            if (useGui)
                {
                // Detaches from the console so a GUI launch leaves no console window behind;
                // console output is not expected after this point. kernel32 exists only on Windows.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    FreeConsole();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
                return 0;
                }

            // Check for a update to the database
            var context  = new Context(null, ref nameMain);
            var errorMsg = Shared.Report.CreateReport(context);
            // Both the return value and the report are checked, because an update step may log an
            // error into the report and still return true.
            if (!DoDatabaseUpdate(new UserErrorImpl(errorMsg), context) || errorMsg.HasError())
            {
                Console.WriteLine("Database update failed.");
                Console.WriteLine(errorMsg.Display());
                return 1;
            }
            return 0;
            }

        // Show correct usage of the app
        static void ShowUsage()
                {
            Console.WriteLine("Usage: iServiceManagementConsole [-nogui \"server_name\" \"master_db_name\" \"sql_user_name\" \"sql_password\"]");
                }

        // Function that reviews the parameters given
        static bool GetParameters(string[] args)
                {
            // Check if the app was started with parameters 
            if (args.Length == 0)
                return true;

            // Review all parameters
            var pending = new List<string>();
            for (var i = 0; i < args.Length; ++i)
            {
                // Check for the -nogui input
                if (Compare.Comp(args[i], "-nogui") && (i + 4) < args.Length)
                {
                    // Remove the GUI flag
                    useGui = false;

                    // Save the parameters
                    serverName     = args[i + 1];
                    masterDBName   = args[i + 2];
                    userName       = args[i + 3];
                    userPassword   = args[i + 4];
                    // Skips the four values just consumed, so a password that happens to read
                    // "-nogui" is never taken for a flag.
                    i             += 4;
                }
                else 
                {
                    // Add parameter to the list
                    pending.Add(args[i]);
                }
            }

            // Check if we need more parameters
            if (pending.Count > 0)
                return false;

            return true;
        }

        // Function to check for database updates
        public static bool DoDatabaseUpdate(
            IError  ierror,
            Context caller)
                {
            var context = new Context(caller, ref nameDoDatabaseUpdate);
            try
            {
                var master = Form1.GetMasterDatabase(serverName, masterDBName, userName, userPassword, ierror, context);
                if (master == null)
                    {
                    Console.WriteLine("No master database found.");
                    return false;
                    }
                var list = new ListBox();
                Console.WriteLine("Checking for updates:");
                bool needsUpdate = false;
                // The first pass only tests for pending updates and sets needsUpdate; the second
                // pass applies them only when the test found work and itself succeeded.
                if (!Form1.DoUpdates(list, master, Form1.UpdateAction.Detect, ref needsUpdate, ierror, context))
                    return false;
                if (needsUpdate)
                    if (!Form1.DoUpdates(list, master, Form1.UpdateAction.Do, ref needsUpdate, ierror, context))
                        return false;
                return true;
            }
            catch (Exception ex)
                    {
                // Any exception is routed through the error interface, whose result becomes the
                // method's return value.
                return ierror.ExceptionError(context, ex);
                    }
                }

        public class ListBox: IListBox
        {
            public int    ItemHeight    => 10;
            /// <summary>
            /// Selection index and scroll position have no meaning on the console, so writes are
            /// ignored.
            /// </summary>
            public int    SelectedIndex { set {} }
            public object SelectedItem
                {
                get { return null; }
                // Setting the selection to an update entry prints it as the step now running; a
                // null selection prints nothing.
                set { if (value != null)
                          Console.WriteLine("Updating: " + value.ToString()); }
                }
            public Size   Size          => size;
            public string Text          { get { return string.Empty; } }
            public int    TopIndex      { get { return 0; } set {} }

            public void ItemsAdd(object item)
            {
                items.Add(item);
                Console.WriteLine(item.ToString());
            }
            public void ItemsClear()
            {
                items.Clear();
            }

            public int ItemsCount()
            {
                return items.Count;
            }
            public void ItemsRemove(object item)
            {
                items.Remove(item);
            }
            public void Redraw(int index) {}

            private List<object> items = new List<object>();
            private Size size = new Size(1000, 1000);
        }
    }
}
