/*
 * Creates, alters, inspects and drops SQL Server views through the connection carried by a
 * Context. Each method wraps its caller's Context in a new one named by a static string, returns
 * early when a step reports failure, and hands any exception to IError.ExceptionError, returning
 * its result. The nested View class turns its name and body into CREATE or ALTER text.
 * CreateOrAlter queries sys.views first and then runs one of the two. The CreateViews overloads
 * and CreateDatabaseViews apply that to many views in order, stopping at the first failure.
 */
using System;
using System.Data.SqlClient;

namespace SolriVan.Shared.Database.Build
    {
    public class Views
        {
        /// <summary>
        /// A view definition as a name plus the SELECT body that follows AS; the inherited name and
        /// body fields feed both command builders.
        /// </summary>
        public class View : SolriVan.Shared.Database.View
            {
            /// <summary>
            /// Context names are static fields, one per method, handed to the Context constructor
            /// by ref.
            /// </summary>
            private static string nameExists = "IService:Database:Build:Views:View:Exists";
            private static string nameCreateView = "IService:Database:Build:Views:View:CreateView";

            public View(string name, string body)
                : base(name, body)
                {}

            /// <summary>
            /// Delegates to the static Views.Exists for this view's name; exists stays false when
            /// the check fails or throws.
            /// </summary>
            public bool Exists(out bool exists, IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameExists);
                exists = false;
                try
                    {
                    return Views.Exists(this.name, out exists, ierror, context);
                    }
                catch (Exception e)
                    {
                    return ierror.ExceptionError(context, e);
                    }
                }

            /// <summary>
            /// Alters the view when it is already present and creates it otherwise, so running this
            /// against a database that already has the view replaces its body instead of failing.
            /// </summary>
            public bool CreateView(IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameCreateView);
                if (!Views.CreateOrAlter(this, ierror, context))
                    return false;
                return true;
                }

            public string MakeCreateCommandText()
                {
                // Example: name V1 and body SELECT 1 give CREATE VIEW V1 AS, a CRLF, then SELECT
                // 1. SQL Server requires CREATE VIEW to start its batch, so this text is sent as a
                // command of its own.
                return string.Format
                    (
                    "CREATE VIEW {0} AS\r\n" +
                    "{1}",
                    this.name,
                    this.body
                    );
                }

            public string MakeAlterCommandText()
                {
                // Same layout as the CREATE text; ALTER VIEW keeps the existing view object while
                // replacing its definition.
                return string.Format
                    (
                    "ALTER VIEW {0} AS\r\n" +
                    "{1}",
                    this.name,
                    this.body
                    );
                }
            }

        private static string nameCreate = "IService:Database:Build:Views:Create";
        public static bool Create(View view, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameCreate);
            try
                {
                string commandText = view.MakeCreateCommandText();

                // A false result means the connection already reported the failure through ierror,
                // so it is passed straight up.
                if (!context.connection.NonQueryCommand(commandText, true, ierror, context))
                    return false;

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameAlter = "IService:Database:Build:Views:Alter";
        public static bool Alter(View view, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAlter);
            try
                {
                string commandText = view.MakeAlterCommandText();

                if (!context.connection.NonQueryCommand(commandText, true, ierror, context))
                    return false;

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameCreateOrAlter = "IService:Database:Build:Views:CreateOrAlter";
        /// <summary>
        /// Two separate commands: a count from sys.views, then ALTER or CREATE. No try block is
        /// needed because Exists, Alter and Create each catch their own exceptions.
        /// </summary>
        public static bool CreateOrAlter(View view, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameCreateOrAlter);

            bool exists;
            // When the existence check fails, neither ALTER nor CREATE runs.
            if (!Views.Exists(view.name, out exists, ierror, context))
                return false;

            if (exists)
                {
                if (!Views.Alter(view, ierror, context))
                    return false;
                }
            else
                {
                if (!Views.Create(view, ierror, context))
                    return false;
                }

            return true;
            }

        private static string nameExists = "IService:Database:Build:Views:Exists";
        /// <summary>
        /// Counts rows in sys.views whose name matches; exists is true for any count above zero.
        /// </summary>
        public static bool Exists(string viewName, out bool exists, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameExists);
            exists = false;
            try
                {
                string commandText = string.Format
                    (
                    "SELECT COUNT(1) FROM sys.views WHERE name = '{0}'",
                    (viewName ?? "").Replace("'", "''")
                    );

                object value = null;
                if (!context.connection.ScalarCommand(commandText, false, ref value, ierror, context))
                    return false;

                // COUNT returns int in SQL Server, so a missing value or any other type is
                // reported as an internal error instead of being cast.
                if (value == null || (!(value is int)))
                    return ierror.InternalError(context, "Unexpected result when testing if view exists.");

                int count = (int)value;
                exists = (count > 0);

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameGetText = "IService:Database:Build:Views:GetText";
        /// <summary>
        /// Reads a view's stored definition by joining sys.sql_modules to sys.views on object_ID.
        /// The returned text is the full module text as stored, including its CREATE VIEW header,
        /// not just the body.
        /// </summary>
        public static bool GetText(string viewName, out string text, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetText);
            text = null;
            try
                {
                string commandText = string.Format
                    (
                    "SELECT m.[definition] " +
                    "FROM sys.sql_modules m, sys.views v " +
                    "WHERE m.object_ID = v.object_ID AND v.name = '{0}'",
                    (viewName ?? "").Replace("'", "''")
                    );

                object value = null;
                if (!context.connection.ScalarCommand(commandText, false, ref value, ierror, context))
                    return false;

                // A missing or non-string value, which includes a name with no matching view,
                // becomes an internal error and leaves text null.
                if (value == null || (!(value is string)))
                    return ierror.InternalError(context, "Unexpected result when getting view text.");

                text = (string)value;
                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameDrop = "IService:Database:Build:Views:Drop";
        /// <summary>
        /// Issues DROP VIEW without checking existence first, so a missing view makes the command
        /// fail; DropIfExists does that check.
        /// </summary>
        public static bool Drop(string viewName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameDrop);
            try
                {
                string commandText = string.Format
                    (
                    "DROP VIEW {0}",
                    viewName
                    );

                if (!context.connection.NonQueryCommand(commandText, true, ierror, context))
                    return false;

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameDropIfExists = "IService:Database:Build:Views:DropIfExists";
        /// <summary>
        /// For each name it checks existence and then drops, stopping at the first failure. Views
        /// dropped before that point stay dropped.
        /// </summary>
        public static bool DropIfExists(string[] names, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameDropIfExists);
            try
                {
                foreach (string viewName in Sample.Pointer.KeepNotNull(names))
                    {
                    bool exists = false;
                    if (!Exists(viewName, out exists, ierror, context))
                        return false;
                    if (exists)
                        {
                        if (!Drop(viewName, ierror, context))
                            return false;
                        }
                    }

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameCreateViews = "IService:Database:Build:Views:CreateViews";
        /// <summary>
        /// Creates or alters each View that Reflection.GetStaticObjects yields for containerType.
        /// It stops at the first that fails, and views already handled stay in place.
        /// </summary>
        public static bool CreateViews(Type containerType, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameCreateViews);
            try
                {
                foreach (Views.View view in Reflection.GetStaticObjects<Views.View>(containerType))
                    {
                    if (!view.CreateView(ierror, context))
                        return false;
                    }

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameCreateViewsList = "IService:Database:Build:Views:CreateViews(2)";
        /// <summary>
        /// Same loop as the Type overload, taking its views from an explicit array instead of
        /// through reflection.
        /// </summary>
        public static bool CreateViews(View[] views, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameCreateViewsList);
            try
                {
                foreach (Views.View view in Sample.Pointer.KeepNotNull(views))
                    {
                    if (!view.CreateView(ierror, context))
                        return false;
                    }

                return true;
                }
            catch (Exception e)
                {
                return ierror.ExceptionError(context, e);
                }
            }

        private static string nameCreateDatabaseViews = "IService:Database:Build:Views:CreateDatabaseViews";
        /// <summary>
        /// No try block: each CreateViews call catches its own exceptions. An empty containerTypes
        /// list returns true without touching the database.
        /// </summary>
        public static bool CreateDatabaseViews(IError ierror, Context caller, params Type[] containerTypes)
            {
            Context context = new Context(caller, ref nameCreateDatabaseViews);
            foreach(Type type in containerTypes)
                {
                if (!CreateViews(type, ierror, context))
                    return false;
                }

            return true;
            }
        }
    }
