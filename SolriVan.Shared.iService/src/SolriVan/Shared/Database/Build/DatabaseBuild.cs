/*
 * Runs schema-building statements against SQL Server through three static classes: one for whole
 * databases, one for user-defined functions and one for stored procedures. The database operations
 * open their own short-lived Connection from a server name, user and password. The function and
 * procedure operations run on the connection carried by the caller's Context, so they can share
 * its delayed transaction. Each method returns a bool, hands every caught exception to IError, and
 * wraps the caller's Context in a new one labelled with its own name. The "if exists" and "or
 * alter" helpers look the object up in the system catalog first, then branch.
 */
namespace SolriVan.Shared.Database.Build
{
    using System;

    /// <summary>
    /// Server-level operations. Each method builds a connection string with no database part, so
    /// SqlClient connects to the login's default database. The Connection is disposed when its
    /// using block ends, including on early returns.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// These labels are static fields rather than constants because the Context constructor
        /// takes them by ref, and C# only allows variables to be passed by ref.
        /// </summary>
        private static string nameCreate = "Create";
        private static string nameCreateIfNotExist = "CreateIfNotExist";
        private static string nameExists = "Exists";
        private static string nameDrop = "Drop";

        public static bool Create(string serverName, string databaseName, string userName, string password,
            IError ierror, Context caller)
        {
            // Every nested call gets this context, not the caller's, so a reported error carries
            // the "Create" label under the caller's chain.
            Context context = new Context(caller, ref nameCreate);

            try
            {
                using (Connection connection =
                    new Connection("server=" + serverName + ";user id=" + userName + ";password=" + password))
                {
                    if (connection == null)
                        return false;

                    // Doubling ']' keeps the name inside the bracketed identifier: a database
                    // called a]b becomes [a]]b], and a null name becomes [].
                    string command = string.Format("CREATE DATABASE [{0}]", (databaseName ?? "").Replace("]", "]]"));

                    // The true flag only starts a transaction if WantTransaction was called on
                    // this connection first. This fresh connection never had that call, so the
                    // statement runs without one.
                    if (!connection.NonQueryCommand(command, true, ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                // This also catches a failure to open the server connection, because the
                // Connection constructor opens it and has no handler of its own. ExceptionError's
                // return value becomes this method's result.
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Returns true without touching the server's databases when the lookup finds the name. A
        /// failed lookup returns false before Create is attempted. The lookup and the create each
        /// open their own connection.
        /// </summary>
        public static bool CreateIfNotExist(string serverName, string databaseName, string userName, string password,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateIfNotExist);

            bool exists;

            // Passing the new context means Exists and Create report under the "CreateIfNotExist"
            // label.
            if (!Exists(serverName, databaseName, userName, password, out exists, ierror, context))
                return false;

            if (exists)
                return true;

            if (!Create(serverName, databaseName, userName, password, ierror, context))
                return false;

            return true;
        }

        /// <summary>
        /// Sets exists only after the count query returns an int. Because exists is set to false
        /// first, it is defined on every return path, including the failures.
        /// </summary>
        public static bool Exists(string serverName, string databaseName, string userName, string password, out bool exists, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExists);

            exists = false;

            try
            {
                using (Connection connection =
                    new Connection("server=" + serverName + ";user id=" + userName + ";password=" + password))
                {
                    if (connection == null)
                        return ierror.InternalError(context, "Failed to connect to database server: {0}", serverName);

                    // Single quotes are doubled so the name stays one string literal: O'Brien is
                    // sent as 'O''Brien'.
                    string commandText = string.Format("SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE name = '{0}'", (databaseName ?? "").Replace("'", "''"));

                    object result = null;

                    // False here asks for no transaction, since the query only reads the catalog.
                    if (!connection.ScalarCommand(commandText, false, ref result, ierror, context))
                        return false;

                    // SQL Server returns COUNT(*) as an int, so it arrives boxed as int. A null or
                    // any other type is reported as an internal error, and exists stays false.
                    if (result == null || !(result is int))
                        return ierror.InternalError(context, "Unexpected result when testing if database object exists.");

                    int existsCount = (int) result;
                    exists = existsCount > 0;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Issues two statements in order on one connection. If the first one fails, the second is
        /// never sent.
        /// </summary>
        public static bool Drop(string serverName, string databaseName, string userName, string password,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDrop);

            try
            {
                using (Connection connection =
                    new Connection("server=" + serverName + ";user id=" + userName + ";password=" + password))
                {
                    if (connection == null)
                        return ierror.InternalError(context, "Failed to connect to database server: {0}", serverName);

                    string escapedName = (databaseName ?? "").Replace("]", "]]");

                    // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back other sessions' open work and
                    // disconnects them. Without it, DROP DATABASE fails while any other connection
                    // is still using the database.
                    string command1 = string.Format("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE",
                        escapedName);

                    if (!connection.NonQueryCommand(command1, true, ierror, context))
                        return false;

                    // Reuses the bracket-escaped name from the ALTER step, so both statements
                    // target the same identifier.
                    string command2 = string.Format("DROP DATABASE [{0}]", escapedName);

                    if (!connection.NonQueryCommand(command2, true, ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }
    }

    /// <summary>
    /// Operations on user-defined functions. Unlike Database, these open no connection: they use
    /// context.connection, so the caller's Context must carry an open Connection. Any transaction
    /// that connection has requested or begun covers these statements too.
    /// </summary>
    public class Function
    {
        private static string nameCreate = "Create";
        private static string nameAlter = "Alter";
        private static string nameCreateOrAlter = "CreateOrAlter";
        private static string nameExists = "Exists";
        private static string nameGetText = "GetText";
        private static string nameDrop = "Drop";
        private static string nameDropIfExists = "DropIfExists";
        private static string nameCreateFunctions = "CreateFunctions";
        private static string nameCreateFunctionsList = "CreateFunctionsList";
        private static string nameCreateDatabaseFunctions = "CreateDatabaseFunctions";

        /// <summary>
        /// The statement text comes entirely from function.MakeCreateCommandText. The true flag
        /// lets this statement start the connection's pending transaction, if one was requested.
        /// </summary>
        public static bool Create(FunctionBase function, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreate);

            try
            {
                string command = function.MakeCreateCommandText();

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Same flow as Create, but with the text from MakeAlterCommandText. This fails on the
        /// server if the function does not exist yet.
        /// </summary>
        public static bool Alter(FunctionBase function, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAlter);

            try
            {
                string command = function.MakeAlterCommandText();

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Decides between ALTER and CREATE by looking up function.name in the catalog. For
        /// example, a name with a count of 1 is altered, and a name with a count of 0 is created. A
        /// failed lookup stops before either one runs.
        /// </summary>
        public static bool CreateOrAlter(FunctionBase function, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateOrAlter);

            bool exists;

            if (!Exists(function.name, out exists, ierror, context))
                return false;

            if (exists)
            {
                if (!Alter(function, ierror, context))
                    return false;
            }
            else
            {
                if (!Create(function, ierror, context))
                    return false;
            }

            return true;
        }

        public static bool Exists(string functionName, out bool exists, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExists);

            exists = false;

            try
            {
                // Joins sql_modules to objects and keeps only the type codes FN, IF and TF
                // (scalar, inline table-valued and multi-statement table-valued functions). The
                // name is not qualified by schema, so a match in any schema counts.
                string commandText = string.Format(
                    "SELECT COUNT(1) FROM sys.sql_modules m, sys.objects o WHERE m.object_id = o.object_id AND (o.type = 'FN' OR o.type = 'IF' OR o.type = 'TF') AND name = '{0}'",
                    (functionName ?? "").Replace("'", "''"));

                object result = null;

                if (!context.connection.ScalarCommand(commandText, false, ref result, ierror, context))
                    return false;

                // COUNT(1) also comes back as a boxed int. Any other result leaves exists false
                // and is reported.
                if (result == null || !(result is int))
                    return ierror.InternalError(context, "Unexpected result when testing if stored function exists.");

                int existsCount = (int) result;
                exists = existsCount > 0;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Reads the stored definition from sys.sql_modules. When no function matches,
        /// ExecuteScalar yields null, which is reported as an internal error, and text stays null.
        /// </summary>
        public static bool GetText(string functionName, out string text, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetText);

            text = null;

            try
            {
                string commandText = string.Format(
                    "SELECT m.[definition] FROM sys.sql_modules m, sys.objects o WHERE m.object_id = o.object_id AND (o.type = 'FN' OR o.type = 'IF' OR o.type = 'TF') AND name = '{0}'",
                    (functionName ?? "").Replace("'", "''"));

                object result = null;

                if (!context.connection.ScalarCommand(commandText, false, ref result, ierror, context))
                    return false;

                if (result == null || !(result is string))
                    return ierror.InternalError(context, "Unexpected result when getting stored function text.");

                text = (string) result;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// The name goes into the statement as given, without brackets, so it may be a
        /// schema-qualified name such as dbo.fn.
        /// </summary>
        public static bool Drop(string functionName, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDrop);

            try
            {
                string command = string.Format("DROP FUNCTION {0}", functionName);

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// For each name passed through Sample.Pointer.KeepNotNull, this looks the name up and
        /// drops it only when found. The first failure returns at once, and any drops already done
        /// stay in place unless the connection's transaction is rolled back.
        /// </summary>
        public static bool DropIfExists(string[] names, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDropIfExists);

            try
            {
                foreach (string name in Sample.Pointer.KeepNotNull(names))
                {
                    bool exists = false;

                    if (!Exists(name, out exists, ierror, context))
                        return false;

                    if (exists && !Drop(name, ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Takes every FunctionBase object that Reflection.GetStaticObjects finds on containerType
        /// and calls CreateSqlModule on each in turn. It stops at the first one that returns false.
        /// </summary>
        public static bool CreateFunctions(Type containerType, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateFunctions);

            try
            {
                foreach (FunctionBase function in Reflection.GetStaticObjects<FunctionBase>(containerType))
                {
                    if (!function.CreateSqlModule(ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Array overload with its own label, so the two overloads can be told apart in error
        /// contexts. The array goes through Sample.Pointer.KeepNotNull before it is enumerated.
        /// </summary>
        public static bool CreateFunctions(FunctionBase[] functions, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateFunctionsList);

            try
            {
                foreach (FunctionBase function in Sample.Pointer.KeepNotNull(functions))
                {
                    if (!function.CreateSqlModule(ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Processes the container types in the order given and stops at the first failure. This
        /// method has no try block of its own; each CreateFunctions call catches and reports its
        /// own exceptions.
        /// </summary>
        public static bool CreateDatabaseFunctions(IError ierror, Context caller, params Type[] containerTypes)
        {
            Context context = new Context(caller, ref nameCreateDatabaseFunctions);

            foreach (Type type in containerTypes)
            {
                if (!CreateFunctions(type, ierror, context))
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Operations on stored procedures that mirror Function, except that existence is checked
    /// against sys.procedures. CreateOrAlter also asks the procedure object itself whether it
    /// exists.
    /// </summary>
    public class Procedure
    {
        private static string nameCreate = "Create";
        private static string nameAlter = "Alter";
        private static string nameCreateOrAlter = "CreateOrAlter";
        private static string nameExists = "Exists";
        private static string nameGetText = "GetText";
        private static string nameDrop = "Drop";
        private static string nameDropIfExists = "DropIfExists";
        private static string nameCreateProcedures = "CreateProcedures";
        private static string nameCreateProceduresList = "CreateProceduresList";
        private static string nameCreateDatabaseProcedures = "CreateDatabaseProcedures";

        public static bool Create(ProcedureBase procedure, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreate);

            try
            {
                string command = procedure.MakeCreateCommandText();

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public static bool Alter(ProcedureBase procedure, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAlter);

            try
            {
                string command = procedure.MakeAlterCommandText();

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public static bool CreateOrAlter(ProcedureBase procedure, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateOrAlter);

            bool exists;

            // Uses the instance method procedure.Exists rather than the static Exists below, so
            // the lookup is whatever ProcedureBase defines.
            if (!procedure.Exists(out exists, ierror, context))
                return false;

            if (exists)
            {
                if (!Alter(procedure, ierror, context))
                    return false;
            }
            else
            {
                if (!Create(procedure, ierror, context))
                    return false;
            }

            return true;
        }

        public static bool Exists(string procedureName, out bool exists, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExists);

            exists = false;

            try
            {
                // sys.procedures lists only stored procedures, so functions or other objects with
                // the same name are not counted. The name is matched in every schema.
                string commandText = string.Format("SELECT COUNT(*) FROM sys.procedures WHERE name = '{0}'",
                    (procedureName ?? "").Replace("'", "''"));

                object result = null;

                if (!context.connection.ScalarCommand(commandText, false, ref result, ierror, context))
                    return false;

                if (result == null || !(result is int))
                    return ierror.InternalError(context, "Unexpected result when testing if stored procedure exists.");

                int existsCount = (int) result;
                exists = existsCount > 0;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public static bool GetText(string procedureName, out string text, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetText);

            text = null;

            try
            {
                // Looks up the definition by joining sql_modules to procedures on object_ID. No
                // match gives a null result, which is reported as an internal error.
                string commandText = string.Format("SELECT m.[definition] FROM sys.sql_modules m, sys.procedures p WHERE m.object_ID = p.object_ID AND p.name = '{0}'", (procedureName ?? "").Replace("'", "''"));

                object result = null;

                if (!context.connection.ScalarCommand(commandText, false, ref result, ierror, context))
                    return false;

                if (result == null || !(result is string))
                    return ierror.InternalError(context, "Unexpected result when getting stored procedure text.");

                text = (string)result;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public static bool Drop(string procedureName, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDrop);

            try
            {
                // As with Function.Drop, the name is inserted unquoted, so a schema-qualified name
                // works.
                string command = string.Format("DROP PROCEDURE {0}", procedureName);

                if (!context.connection.NonQueryCommand(command, true, ierror, context))
                    return false;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Checks and drops each name in turn, returning at the first failed check or drop.
        /// </summary>
        public static bool DropIfExists(string[] names, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDropIfExists);

            try
            {
                foreach (string name in Sample.Pointer.KeepNotNull(names))
                {
                    bool exists = false;

                    if (!Exists(name, out exists, ierror, context))
                        return false;

                    if (exists && !Drop(name, ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Collects the static ProcedureBase objects on containerType through
        /// Reflection.GetStaticObjects and creates each one's module in turn.
        /// </summary>
        public static bool CreateProcedures(Type containerType, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateProcedures);

            try
            {
                foreach (ProcedureBase procedure in Reflection.GetStaticObjects<ProcedureBase>(containerType))
                {
                    if (!procedure.CreateSqlModule(ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Array overload with a separate context label. The input goes through
        /// Sample.Pointer.KeepNotNull before it is enumerated.
        /// </summary>
        public static bool CreateProcedures(ProcedureBase[] procedures, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateProceduresList);

            try
            {
                foreach (ProcedureBase procedure in Sample.Pointer.KeepNotNull(procedures))
                {
                    if (!procedure.CreateSqlModule(ierror, context))
                        return false;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        /// <summary>
        /// Runs CreateProcedures for each container type in order and stops at the first one that
        /// fails.
        /// </summary>
        public static bool CreateDatabaseProcedures(IError ierror, Context caller, params Type[] containerTypes)
        {
            Context context = new Context(caller, ref nameCreateDatabaseProcedures);

            foreach (Type type in containerTypes)
            {
                if (!CreateProcedures(type, ierror, context))
                    return false;
            }

            return true;
        }
    }
}
