/*
 * Wraps SQL stored procedures, functions and full-text search objects behind methods that return a
 * success flag and report failures through an IError and a chain of Context objects. ProcedureBase
 * holds a module's name, parameter declarations and body, and builds CREATE and ALTER text for
 * Build.Procedure. Its protected helpers run the module through Invoke and check the shape of the
 * rows read back before handing a result to an optional hook. FunctionBase reuses all of this but
 * emits function text and checks existence through Build.Function. CachedData adds a load-once
 * guard around Refresh, and FullTextSearch issues catalog and index statements on the connection
 * carried by the Context.
 */
using System;
using System.Collections.Generic;
using Sample;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using C = SolriVan.Compare;

namespace SolriVan.Shared.Database {

/// <summary>
/// Base for data that is loaded from the database once on first demand; subclasses supply the
/// actual loading in Refresh, and callers should go through CheckRefresh so the load happens at
/// most once per instance.
/// </summary>
public abstract class CachedData {
    public abstract bool Refresh(Connection connection, IError ierror, Context caller);
    /// <summary>
    /// Subclasses that ignore strict checking need only override the shorter Refresh; this overload
    /// simply forwards to it and drops the flag.
    /// </summary>
    public virtual bool Refresh(Connection connection, bool strictChecking, IError ierror, Context caller) {
        return Refresh(connection, ierror, caller);
    }
    /// <summary>
    /// Set on the first CheckRefresh call and never cleared, so later calls skip the load entirely.
    /// </summary>
    private bool didLoad;
    private static string nameCheckRefresh;
    public bool CheckRefresh(Connection connection, bool strictChecking, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameCheckRefresh);
        try {
            // Once a load has been attempted, this returns true even if that first attempt failed.
            if (didLoad)
                return true;
            // The flag is set before Refresh runs, so a Refresh that fails or throws is not
            // retried by later CheckRefresh calls on the same instance.
            didLoad = true;
            return Refresh(connection, strictChecking, ierror, context);
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    /// <summary>
    /// Refreshes each object in order with strict checking on, skipping null entries; the first
    /// failure stops the loop, so objects after it are left unloaded, and an empty array returns
    /// true.
    /// </summary>
    public static bool CheckRefresh(Connection connection, IError ierror, Context context, params CachedData[] objects) {
        foreach (CachedData obj in objects)
            if (obj != null && !obj.CheckRefresh(connection, true, ierror, context))
                return false;
        return true;
    }
    /// <summary>
    /// Same as the overload above but passes the caller's strictChecking value through to every
    /// object.
    /// </summary>
    public static bool CheckRefresh(Connection connection, bool strictChecking, IError ierror, Context context, params CachedData[] objects) {
        foreach (CachedData obj in objects)
            if (obj != null && !obj.CheckRefresh(connection, strictChecking, ierror, context))
                return false;
        return true;
    }
} // CachedData

/// <summary>
/// Describes one stored procedure: its declaration text, how to create or alter it, and protected
/// helpers that run it and read its result in a fixed shape.
/// </summary>
public class ProcedureBase {
    public string name;
    public string[] parameters;
    public string body;
    /// <summary>
    /// Parameter declarations joined by ", ", used verbatim inside the generated CREATE and ALTER
    /// text.
    /// </summary>
    protected string paramList;
    /// <summary>
    /// Name part of each declaration, aligned by index with parameters; Invoke pairs these names
    /// with the caller's values.
    /// </summary>
    string [] parameterNames;
    /// <summary>
    /// Incremented by Invoke before each call to the connection, so it counts attempts even when
    /// the call itself then fails; shown by ToString.
    /// </summary>
    protected int invokeCount;
    public bool doTriggerTransaction;
    /// <summary>
    /// Runs before every invocation with a null result and the caller's raw parameter values;
    /// returning false aborts the call.
    /// </summary>
    public ResultHook beforeInvokeHook;
    public ResultHook resultHook;
    public int retryMagicIndex = -1;
    /// <summary>
    /// Receives the result as a string, with parameters always null in the calls shown here, after
    /// the reader has been disposed; returning false makes the helper fail.
    /// </summary>
    public delegate bool ResultHook(Connection connection, string result, /*nullable*/ object [] parameters, IError ierror, Context caller);
    public ProcedureBase(string name, bool doTriggerTransaction, string [] parameters, bool haveMagicDoRetry, string body) {
        this.name = name;
        this.doTriggerTransaction = doTriggerTransaction;
        this.parameters = parameters;
        this.body = body;
        // Example: declarations {"@id int", "@name nvarchar(50)"} give paramList "@id int, @name
        // nvarchar(50)" and parameterNames {"@id", "@name"}.
        this.parameterNames = new string[parameters.Length];
        // With no parameters, paramList stays empty and the generated text has a blank parameter
        // line.
        switch (parameters.Length) {
        case 0:
            paramList = "";
            break;
        default:
            paramList = parameters[0];
            parameterNames[0] = GetName(parameters[0]);
            for (int i = 1; i < parameters.Length; i++) {
                paramList += ", ";
                paramList += parameters[i];
                parameterNames[i] = GetName(parameters[i]);
            }
            break;
        }
        // Only the first declaration that C.Comp matches against "@magic int" is recorded; the
        // loop stops there.
        if (haveMagicDoRetry) {
            for (int i = 0; i < parameters.Length; i++) {
                if (C.Comp(parameters[i], "@magic int")) {
                    retryMagicIndex = i;
                    break;
                }
            }
        }
    }
    private string GetName(string parameter) {
        int index = parameter.IndexOf(' ');
        if (index == -1)
            return "";
        return parameter.Substring(0, index);
    }
    private static string nameExists;
    /// <summary>
    /// Looks the procedure up by name through Build.Procedure; exists is cleared first so it reads
    /// false whenever the lookup fails or throws.
    /// </summary>
    public virtual bool Exists(out bool exists, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameExists);
        exists = false;
        try {
            return Build.Procedure.Exists(name, out exists, ierror, context);
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameCreateSqlModule;
    /// <summary>
    /// Delegates to Build.Procedure.CreateOrAlter, which is handed this object and so can use
    /// either of the command-text builders below.
    /// </summary>
    public bool CreateSqlModule(
            IError ierror,
            Context caller
        ) {
        Context context = new Context(caller, ref nameCreateSqlModule);
        if (!Build.Procedure.CreateOrAlter(this, ierror, context))
            return false;
        return true;
    }
    public virtual string MakeCreateCommandText() {
        return "CREATE PROCEDURE " + name + "\r\n    " + paramList + "\r\nAS\r\n" + body;
    }
    public virtual string MakeAlterCommandText() {
        return "ALTER PROCEDURE " + name + "\r\n    " + paramList + "\r\nAS\r\n" + body;
    }
    public override string ToString() {
        return name + ", invoke count: " + invokeCount;
    }
    private static string nameSingleResultString;
    /// <summary>
    /// Requires exactly one row with exactly one column; zero rows, a different column count or a
    /// second row each produce an InternalError.
    /// </summary>
    protected bool SingleResultString(
            Connection connection,
            IError ierror,
            Context caller,
            ref string result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameSingleResultString);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    return ierror.InternalError(context, "No result returned from stored procedure '{0}'.", name);
                if (r.FieldCount != 1)
                    return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                result = r.GetString(0);
                // A second successful Read means the procedure produced extra rows, which this
                // helper treats as an error.
                if (r.Read())
                    return ierror.InternalError(context, "More than one result row was returned from procedure {0}, only one was expected.", name);
            }
            // The hook runs after the using block, so the reader is already disposed when it is
            // called.
            if (resultHook != null) {
                if (!resultHook.Invoke(connection, result, null, ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameSingleResultInteger;
    /// <summary>
    /// Reads one integer from exactly one row and one column; unlike the string helper, it does not
    /// call resultHook.
    /// </summary>
    protected bool SingleResultInteger(
            Connection connection,
            IError ierror,
            Context caller,
            ref int result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameSingleResultInteger);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    return ierror.InternalError(context, "No result returned from stored procedure '{0}'.", name);
                if (r.FieldCount != 1)
                    return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                object value = r.GetValue(0);
                // A boxed int is taken directly; a string is accepted only if int.TryParse
                // succeeds, so a value such as "42" becomes 42, while other types, including a
                // long, are rejected.
                if (value is int) {
                    result  = (int)value;
                } else if (value is string && int.TryParse((string)value, out result)) {
                } else {
                    return ierror.InternalError(context, "Value read was not an integer.");
                }
                if (r.Read())
                    return ierror.InternalError(context, "More than one result row was returned from procedure {0}, only one was expected.", name);
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameSingleResultIntegerDef;
    /// <summary>
    /// Same as the integer overload above, except that an empty result is not an error: the result
    /// becomes defaultValue and the method returns true without further checks.
    /// </summary>
    protected bool SingleResultInteger(
            Connection connection,
            IError ierror,
            Context caller,
            int defaultValue,
            ref int result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameSingleResultIntegerDef);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read()) {
                    result = defaultValue;
                    return true;
                }
                if (r.FieldCount != 1)
                    return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                object value = r.GetValue(0);
                if (value is int) {
                    result  = (int)value;
                } else if (value is string && int.TryParse((string)value, out result)) {
                } else {
                    return ierror.InternalError(context, "Value read was not an integer.");
                }
                if (r.Read())
                    return ierror.InternalError(context, "More than one result row was returned from procedure {0}, only one was expected.", name);
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameSingleResult;
    /// <summary>
    /// Generic single-value read; the column value is cast directly to T, so a type mismatch or a
    /// database null throws, and that exception is reported through ExceptionError.
    /// </summary>
    protected bool SingleResult<T>(
            Connection connection,
            IError ierror,
            Context caller,
            ref T result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameSingleResult);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    return ierror.InternalError(context, "No result returned from stored procedure '{0}'.", name);
                if (r.FieldCount != 1)
                    return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                result = (T)r.GetValue(0);
                if (r.Read())
                    return ierror.InternalError(context, "More than one result row was returned from procedure {0}, only one was expected.", name);
            }
            if (resultHook != null) {
                // The hook sees the value's ToString form, so a typed result reaches it as text.
                if (!resultHook.Invoke(connection, result.ToString(), null, ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameSingleOrNoResultString;
    /// <summary>
    /// Like SingleResultString, but an empty result is allowed and yields null; the hook still
    /// runs, with a null result in that case.
    /// </summary>
    protected bool SingleOrNoResultString(
            Connection connection,
            IError ierror,
            Context caller,
            ref string result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameSingleOrNoResultString);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    result = null;
                else {
                    if (r.FieldCount != 1)
                        return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                    result = r.GetString(0);
                    if (r.Read())
                        return ierror.InternalError(context, "More than one result row was returned from procedure {0}, at most one was expected.", name);
                }
            }
            if (resultHook != null) {
                if (!resultHook.Invoke(connection, result, null, ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameDoubleOrNoResultString;
    /// <summary>
    /// Reads up to one row of exactly two string columns into r0 and r1; with no row both become
    /// null.
    /// </summary>
    protected bool DoubleOrNoResultString(
            Connection connection,
            IError ierror,
            Context caller,
            ref string r0,
            ref string r1,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameDoubleOrNoResultString);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    r0 = r1 = null;
                else {
                    if (r.FieldCount != 2)
                        return ierror.InternalError(context, "Expected 2 result fields from function {1}, got {0}.", r.FieldCount, name);
                    r0 = r.GetString(0);
                    r1 = r.GetString(1);
                    if (r.Read())
                        return ierror.InternalError(context, "More than one result row was returned from procedure {0}, at most one was expected.", name);
                }
            }
            if (resultHook != null) {
                // Only the first column, r0, is passed to the hook.
                if (!resultHook.Invoke(connection, r0, null, ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameFirstOrNoResultString;
    /// <summary>
    /// Takes the first column of the first row and ignores any rows after it; with no rows the
    /// result is null.
    /// </summary>
    protected bool FirstOrNoResultString(
            Connection connection,
            IError ierror,
            Context caller,
            ref string result,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameFirstOrNoResultString);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                if (!r.Read())
                    result = null;
                else {
                    if (r.FieldCount != 1)
                        return ierror.InternalError(context, "Expected 1 result field from function {1}, got {0}.", r.FieldCount, name);
                    result = r.GetString(0);
                }
            }
            if (resultHook != null) {
                if (!resultHook.Invoke(connection, result, null, ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameArrayOfStrings;
    /// <summary>
    /// Appends the first column of every row, converted with ToString, to the list, and requires
    /// one column per row; an empty result succeeds without adding anything, and no hook is called.
    /// </summary>
    protected bool ArrayOfStrings(
            Connection connection,
            IError ierror,
            Context caller,
            ref List<string> array,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameArrayOfStrings);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                // The list goes through KeepNotNull before any rows are appended to it.
                array = Sample.Pointer.KeepNotNull<List<string>>(array);
                while (r.Read()) {
                    if (r.FieldCount != 1)
                        return ierror.InternalError(context, "Expected 1 result field from procedure {0}, got {1}.", name, r.FieldCount);
                    // GetValue followed by ToString means a database null is added as DBNull's
                    // text rather than as a null string.
                    string s = r.GetValue(0).ToString();
                    array.Add(s);
                }
                return true;
            }
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameArrayOfStringsSet;
    /// <summary>
    /// Same row loop as the list overload, but adds into a caller-supplied StringSet that is used
    /// as given.
    /// </summary>
    protected bool ArrayOfStrings(
            Connection connection,
            IError ierror,
            Context caller,
            StringSet array,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameArrayOfStringsSet);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                while (r.Read()) {
                    if (r.FieldCount != 1)
                        return ierror.InternalError(context, "Expected 1 result field from procedure {0}, got {1}.", name, r.FieldCount);
                    string s = r.GetValue(0).ToString();
                    array.Add(s);
                }
                return true;
            }
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameNoResult;
    /// <summary>
    /// Runs the procedure for its side effects only; success means Invoke produced an invocation,
    /// which is disposed at once without reading rows.
    /// </summary>
    protected bool NoResult(
            Connection connection,
            IError ierror,
            Context caller,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameNoResult);
        try {
            using (Invocation r = Invoke(connection, ierror, context, parameterValues)) {
                if (r == null)
                    return false;
                return true;
            }
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    static private string nameInvoke;
    /// <summary>
    /// Central call path for every helper above: it checks the argument count, runs
    /// beforeInvokeHook, pairs names with values and hands them to the connection. It returns null
    /// on any failure, and every caller treats null as failure.
    /// </summary>
    protected Invocation Invoke(
            Connection connection,
            IError ierror,
            Context caller,
            params object [] parameterValues
        ) {
        Context context = new Context(caller, ref nameInvoke);
        try {
            // Values are matched to declarations by position, so the counts must be equal; on a
            // mismatch the error is reported and null is returned.
            if (parameterValues.Length != parameters.Length) {
                ierror.InternalError(context, "Expected ({0}) and received ({1}) parameter counts do not match.", parameters.Length, parameterValues.Length);
                return null;
            }
            if (beforeInvokeHook != null) {
                if (!beforeInvokeHook.Invoke(connection, null, parameterValues, ierror, context)) {
                    ierror.InternalError(context, "Error while running before invoke hook function.");
                    return null;
                }
            }
            // Builds a flat array of alternating name and value, so two parameters @id and @name
            // with values 5 and null become {"@id", 5, "@name", DBNull.Value}.
            object[] parameterValues2 = new object[parameters.Length * 2];
            for (int i = 0, iN = parameterValues.Length, z = 0; i < iN; i++, z+=2) {
                parameterValues2[z] = parameterNames[i];
                object o = parameterValues[i];
                if (o == null)
                    parameterValues2[z+1] = System.DBNull.Value;
                else
                    parameterValues2[z+1] = o;
            }
            invokeCount++;
            // The procedure object itself is passed along with the pairs; the returned invocation
            // is owned by the caller, which disposes it through a using block.
            Invocation invocation = connection.Invoke(ierror, context, this, parameterValues2);
            return invocation;
        } catch (System.Exception ex) {
            ierror.ExceptionError(context, ex);
            return null;
        }
    }
} // ProcedureBase

/// <summary>
/// Groups generic function declarations with two static helpers used when building and calling
/// them.
/// </summary>
public class Functions {
    /// <summary>
    /// These four classes differ only in how many type parameters they declare; each constructor
    /// forwards its arguments unchanged to FunctionBase.
    /// </summary>
    public class Function<A> : FunctionBase {
        public Function(string name, bool doTriggerTransaction, string returnType, string [] parameters, string body) : base(name, doTriggerTransaction, returnType, parameters, body) {
        }
    }
    public class Function<A, B> : FunctionBase {
        public Function(string name, bool doTriggerTransaction, string returnType, string [] parameters, string body) : base(name, doTriggerTransaction, returnType, parameters, body) {
        }
    }
    public class Function<A, B, C> : FunctionBase {
        public Function(string name, bool doTriggerTransaction, string returnType, string [] parameters, string body) : base(name, doTriggerTransaction, returnType, parameters, body) {
        }
    }
    public class Function<A, B, C, D> : FunctionBase {
        public Function(string name, bool doTriggerTransaction, string returnType, string [] parameters, string body) : base(name, doTriggerTransaction, returnType, parameters, body) {
        }
    }
    /// <summary>
    /// Lets call sites write a parameter declaration array inline as a method argument.
    /// </summary>
    public static string[] Parameters(params string[] parameters) {
        return parameters;
    }
    /// <summary>
    /// Prepares a value for use as a parameter: IntStringID values go through IntStringID.Convert,
    /// and any other value, including null, is passed through as it is.
    /// </summary>
    public static bool Convert<T>(
            T obj,
            ref object converted,
            IError ierror,
            Context caller
        ) {
        // Casting to object first is what allows the 'as' test on an unconstrained type parameter.
        IntStringID intStringId = (object)obj as IntStringID;
        if (intStringId == null)
            converted = obj;
        else {
            if (!IntStringID.Convert(intStringId, ref converted, ierror, caller))
                return false;
        }
        return true;
    }
} // Functions

/// <summary>
/// A SQL function definition: the same invocation helpers as procedures, but with a return type and
/// function-shaped CREATE and ALTER text.
/// </summary>
public class FunctionBase : ProcedureBase {
    public string returnType;
    /// <summary>
    /// Passes false for the magic retry search, so retryMagicIndex stays -1 for every function.
    /// </summary>
    public FunctionBase(string name, bool doTriggerTransaction, string returnType, string [] parameters, string body) : base(name, doTriggerTransaction, parameters, false, body) {
        this.returnType = returnType;
    }
    public override string MakeCreateCommandText() {
        return "CREATE FUNCTION " + name + "\r\n    (" + paramList + ")\r\nRETURNS " + returnType + "\r\nAS\r\n" + body;
    }
    public override string MakeAlterCommandText() {
        return "ALTER FUNCTION " + name + "\r\n    (" + paramList + ")\r\nRETURNS " + returnType + "\r\nAS\r\n" + body;
    }
    private static string nameExists;
    /// <summary>
    /// Same pattern as the procedure version, but looks the name up through Build.Function.
    /// </summary>
    public override bool Exists(out bool exists, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameExists);
        exists = false;
        try {
            return Build.Function.Exists(name, out exists, ierror, context);
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
} // FunctionBase

/// <summary>
/// Static helpers that check for and create full-text catalogs and indexes through the connection
/// held by the Context passed in.
/// </summary>
public class FullTextSearch {
    private static string nameCatalogExists;
    public static bool CatalogExists(ref bool exists, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameCatalogExists);
        try {
            // Lists rows from sys.objects filtered by type and a zero parent object id; only
            // whether any row comes back matters.
            string sqlCommand = "SELECT "
                + "name "
                + "FROM sys.objects "
                + "WHERE type = 'it' "
                + "AND parent_object_id = 0";
            List<string> catalogNames = new List<string>();
            if (!context.connection.ArrayOfStrings(sqlCommand, false, ref catalogNames, ierror, context))
                return false;
            // The names themselves are discarded; one or more rows means a catalog exists.
            if (catalogNames.Count < 1)
                exists = false;
            else
                exists = true;
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameCatalogCreate;
    /// <summary>
    /// Creates the named catalog as the default with accent sensitivity off; the name is inserted
    /// into the statement text as given.
    /// </summary>
    public static bool CatalogCreate(string name, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameCatalogCreate);
        try {
            // An open transaction is committed before the statement, so its earlier work is made
            // permanent rather than kept pending, and the statement runs outside it.
            bool done = context.connection.HasTransaction();
            if (done) {
                if (!context.connection.CommitTransaction(ierror, context))
                    return false;
            }
            string sqlCommand = string.Format(
                "CREATE FULLTEXT CATALOG {0} WITH ACCENT_SENSITIVITY=OFF AS DEFAULT",
                name
            );
            if (!context.connection.NonQueryCommand(sqlCommand, false, ierror, context))
                return false;
            // A transaction is reopened only if one was open on entry; if the create fails, the
            // method returns before reopening it.
            if (done) {
                if (!context.connection.WantTransaction(ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameIndexExists;
    /// <summary>
    /// Sets exists from the TableHasActiveFulltextIndex property of the named table; exists is left
    /// untouched whenever the method fails.
    /// </summary>
    public static bool IndexExists(string tableName, ref bool exists, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameIndexExists);
        try {
            // Single quotes are doubled so the name stays inside the string literal, for example
            // O'Neil becomes O''Neil; a null name is formatted as an empty string.
            string sqlCommand = string.Format(
                "SELECT OBJECTPROPERTYEX(OBJECT_ID('{0}'), 'TableHasActiveFulltextIndex')",
                tableName == null ? null : tableName.Replace("'", "''")
            );
            object result = null;
            if (!context.connection.ScalarCommand(sqlCommand, false, ref result, ierror, context))
                return false;
            // Anything other than a boxed int, including null or a database null such as for a
            // table that does not exist, is reported as an error.
            if (result == null || !(result is int))
                return ierror.InternalError(context, "Error while running sql query.");
            // Only the value 1 counts as an active index; any other integer sets exists to false.
            exists = (int)result == 1 ? true : false;
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
    private static string nameIndexCreate;
    /// <summary>
    /// Builds a full-text index on one column of the table, keyed by the named unique index, with
    /// automatic change tracking; the three names are inserted into the statement text unescaped.
    /// </summary>
    public static bool IndexCreate(string tableName, string dataField, string primaryKeyName, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameIndexCreate);
        try {
            string sqlCommand = string.Format(
                "CREATE FULLTEXT INDEX ON {0}({1} Language 1033) KEY INDEX {2} WITH CHANGE_TRACKING AUTO",
                tableName,
                dataField,
                primaryKeyName
            );
            // Same transaction handling as CatalogCreate: any open transaction is committed first,
            // and after success a new one is started here with BeginTransaction.
            bool done = context.connection.HasTransaction();
            if (done) {
                if (!context.connection.CommitTransaction(ierror, context))
                    return false;
            }
            if (!context.connection.NonQueryCommand(sqlCommand, false, ierror, context))
                return false;
            if (done) {
                if (!context.connection.BeginTransaction(ierror, context))
                    return false;
            }
            return true;
        } catch (System.Exception ex) {
            return ierror.ExceptionError(context, ex);
        }
    }
} // FullTextSearch

}
