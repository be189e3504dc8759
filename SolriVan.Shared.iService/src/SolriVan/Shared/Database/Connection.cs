/*
 * Wraps one SqlConnection, opened in the constructor, with a transaction that can be requested now
 * and started later. WantTransaction only sets a flag. The first command run with
 * doTriggerTransaction true turns that flag into a real SqlTransaction, and every later command is
 * enlisted in it until CommitTransaction or RollbackTransaction clears it. The command helpers
 * cover stored-procedure calls with name/value pairs and a retry, text commands that return a
 * reader, non-query and scalar commands, and a single-column string list. Failures are reported
 * through IError and come back as false or null.
 */
namespace SolriVan.Shared.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SolriVan.Shared.iService.Objects;

    public class Connection : IDisposable
    {
        /// <summary>
        /// Kept so the exact string the SqlConnection was opened with can be read later.
        /// </summary>
        public string connectString;
        private SqlConnection sqlConnection;
        /// <summary>
        /// Non-null only between a successful BeginTransaction and the end of a commit or rollback.
        /// While it is set, every command is given this transaction.
        /// </summary>
        private SqlTransaction transaction;
        /// <summary>
        /// Records a requested but not yet started transaction. It is cleared when the transaction
        /// actually begins, or on commit or rollback.
        /// </summary>
        private bool wantTransaction;

        static string nameWantTransaction = "WantTransaction";
        static string nameBeginDelayedTransaction = "BeginDelayedTransaction";
        static string nameBeginTransaction = "BeginTransaction";
        static string nameCommitTransaction = "CommitTransaction";
        static string nameRollbackTransaction = "RollbackTransaction";
        static string nameInvoke = "Invoke";
        static string nameExecute = "Execute";
        static string nameNonQueryCommand = "NonQueryCommand";
        static string nameScalarCommand = "ScalarCommand";
        static string nameScalarCommandString = "ScalarCommandString";
        static string nameScalarCommandInt = "ScalarCommandInt";
        static string nameArrayOfStrings = "ArrayOfStrings";

        /// <summary>
        /// Opens at once, so a bad server or bad credentials throw from here. The caller owns the
        /// instance and must dispose it to close the connection.
        /// </summary>
        public Connection(string connectString)
        {
            this.connectString = connectString;
            this.sqlConnection = new SqlConnection(connectString);

            this.sqlConnection.Open();
        }

        /// <summary>
        /// Same as the other constructor, but the connection string also names a database.
        /// </summary>
        public Connection(string serverName, string databaseName, string userName, string password)
        {
            this.connectString = "server=" + serverName + ";database=" + databaseName + ";user id=" + userName +
                                 ";password=" + password;
            this.sqlConnection = new SqlConnection(this.connectString);

            this.sqlConnection.Open();
        }

        //  Type check.

        public bool CheckRefresh(IError ierror, Context context, params CachedData[] objects)
        {
            // Forwards to CachedData.CheckRefresh with this connection, so cached objects can be
            // checked over it.
            return CachedData.CheckRefresh(this, ierror, context, objects);
        }

        public bool CheckRefresh(bool strictChecking, IError ierror, Context context, params CachedData[] objects)
        {
            return CachedData.CheckRefresh(this, strictChecking, ierror, context, objects);
        }

        //  Connection Interface.

        public void Dispose()
        {
            // Each field is set to null after disposal, so a second Dispose call does nothing.
            if (this.sqlConnection != null)
            {
                this.sqlConnection.Dispose();
                this.sqlConnection = null;
            }

            if (this.transaction != null)
            {
                this.transaction.Dispose();
                this.transaction = null;
            }
        }

        //  Transaction Interface.

        public bool WantTransaction(IError ierror, Context caller)
        {
            // Sends nothing to the server. If a transaction is already running, the call is a
            // no-op. Otherwise it marks one as wanted, to be started by the next command that
            // triggers it.
            Context context = new Context(caller, ref nameWantTransaction);

            try
            {
                if (this.transaction != null)
                    return true;

                this.wantTransaction = true;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Also returns true for a requested transaction that has not started yet.
        /// </summary>
        public bool HasTransaction()
        {
            return this.transaction != null || this.wantTransaction;
        }

        /// <summary>
        /// Returns true without doing anything when a transaction already exists or none was
        /// requested. The flag is cleared before BeginTransaction runs, so it stays cleared even if
        /// the begin fails.
        /// </summary>
        private bool BeginDelayedTransaction(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameBeginDelayedTransaction);

            try
            {
                if (this.transaction != null)
                    return true;

                if (!this.wantTransaction)
                    return true;

                this.wantTransaction = false;

                return this.BeginTransaction(ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool BeginTransaction(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameBeginTransaction);

            try
            {
                // A second begin while a transaction is open is reported rather than nested.
                if (this.transaction != null)
                    return ierror.InternalError(context, "Transaction already in progress.");

                this.transaction = this.sqlConnection.BeginTransaction();

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool CommitTransaction(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCommitTransaction);

            try
            {
                // The request flag is cleared even when no transaction ever started, so a pending
                // request is dropped, not carried into later commands.
                this.wantTransaction = false;

                if (this.transaction == null)
                    return true;

                try
                {
                    // If Commit throws, the error is returned from here before the transaction is
                    // disposed or cleared.
                    this.transaction.Commit();
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }

                this.transaction.Dispose();
                this.transaction = null;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool RollbackTransaction(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRollbackTransaction);

            try
            {
                this.wantTransaction = false;
                // The tenant's cache is replaced with a fresh LoadCache before anything else, so
                // it is reset even when no transaction was open.
                context.tenant.cache = new LoadCache();

                if (this.transaction == null)
                    return true;

                try
                {
                    this.transaction.Rollback();
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }

                this.transaction.Dispose();
                this.transaction = null;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        //  Commands.

        public Invocation Invoke(IError ierror, Context caller, ProcedureBase procedure,
            params object[] parameterNameValuePairs)
        {
            Context context = new Context(caller, ref nameInvoke);
            // The Invocation is created before the try block, so the failure path can dispose it.
            // On success, the caller owns it and must dispose it.
            Invocation result = new Invocation(this.sqlConnection);

            try
            {
                if (procedure.doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                {
                    ierror.InternalError(context, "Transaction begin failed before invocation of stored procedure.");
                    return null;
                }

                int retryCount = 0;

                while (true)
                {
                    // A new command is built on every attempt, and its parameters are rebuilt from
                    // the array, so a value replaced by the retry below is what the next attempt
                    // sends.
                    result.sqlCommand = new SqlCommand(procedure.name, this.sqlConnection);

                    if (this.transaction != null)
                        result.sqlCommand.Transaction = this.transaction;

                    result.sqlCommand.CommandTimeout = 60;

                    if (parameterNameValuePairs != null)
                    {
                        if (parameterNameValuePairs.Length%2 != 0)
                        {
                            ierror.InternalError(context, "Mismatch between number of parameter names and values.");
                            return null;
                        }

                        // CommandType is set to StoredProcedure only when pairs are given. With a
                        // null array, the procedure name is sent as command text.
                        result.sqlCommand.CommandType = CommandType.StoredProcedure;

                        for (int i = 0; i < parameterNameValuePairs.Length; i += 2)
                        {
                            if (!(parameterNameValuePairs[i] is string))
                            {
                                ierror.InternalError(context, "Parameter #{0}: name specified is not a string value.",
                                    i/2);
                                return null;
                            }

                            string name = parameterNameValuePairs[i] as string;

                            // A null value is sent as DBNull.Value, because SqlClient does not
                            // send a parameter whose Value is null.
                            object value = parameterNameValuePairs[i + 1] == null
                                ? DBNull.Value
                                : parameterNameValuePairs[i + 1];

                            SqlParameter parameter = new SqlParameter(name, value);
                            result.sqlCommand.Parameters.Add(parameter);
                        }
                    }

                    try
                    {
                        // SequentialAccess streams the row, so columns have to be read in
                        // ascending order.
                        result.dataReader = result.sqlCommand.ExecuteReader(CommandBehavior.SequentialAccess);
                        break;
                    }
                    catch (Exception e)
                    {
                        // Only a UNIQUE KEY error is retried, and only when the procedure names a
                        // retry slot; that slot's value is replaced with Magic.GetMagic(). For
                        // example, retryMagicIndex 2 rewrites array element 5. Retries stop once
                        // retryCount reaches 5, which allows six attempts in all.
                        if ((retryCount >= 5) || procedure.retryMagicIndex == -1 || !e.Message.Contains("UNIQUE KEY"))
                            throw e;
                        else
                            parameterNameValuePairs[procedure.retryMagicIndex*2 + 1] = Magic.GetMagic();
                    }

                    retryCount++;
                }
            }
            catch (Exception e)
            {
                ierror.ExceptionError(context, e);

                // Every array element, names and values alike, is traced to help diagnose the
                // failed call.
                if (parameterNameValuePairs != null)
                    for (int i = 0; i < parameterNameValuePairs.Length; i++)
                        ierror.Trace(context, "Parameter {0}: {1}", i, parameterNameValuePairs[i]);

                result.Dispose();

                return null;
            }

            return result;
        }

        public Invocation Execute(string commandText, bool doTriggerTransaction, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            Invocation result = new Invocation(this.sqlConnection);

            try
            {
                if (doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                {
                    ierror.InternalError(context, "Transaction begin failed before invocation of stored procedure.");
                    return null;
                }

                result.sqlCommand = new SqlCommand(commandText, this.sqlConnection);
                // Text commands get 120 seconds, while stored-procedure calls get 60.
                result.sqlCommand.CommandTimeout = 120;

                if (this.transaction != null)
                    result.sqlCommand.Transaction = this.transaction;

                result.dataReader = result.sqlCommand.ExecuteReader(CommandBehavior.SequentialAccess);
            }
            catch (Exception e)
            {
                ierror.ExceptionError(context, e);
                result.Dispose();
                return null;
            }

            return result;
        }

        public bool NonQueryCommand(string commandText, bool doTriggerTransaction, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameNonQueryCommand);

            try
            {
                if (doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                    return false;

                using (SqlCommand command = new SqlCommand(commandText, this.sqlConnection))
                {
                    if (command == null)
                        return ierror.InternalError(context, "Failed to create command object.");

                    // 7200 seconds is two hours, which leaves room for long schema or bulk
                    // statements.
                    command.CommandTimeout = 7200;

                    if (this.transaction != null)
                        command.Transaction = this.transaction;

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public bool ScalarCommand(string commandText, bool doTriggerTransaction, ref object result, IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameScalarCommand);

            try
            {
                if (doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                    return false;

                using (SqlCommand command = new SqlCommand(commandText, this.sqlConnection))
                {
                    if (command == null)
                        return ierror.InternalError(context, "Failed to create command object.");

                    if (this.transaction != null)
                        command.Transaction = this.transaction;

                    // ExecuteScalar returns the first column of the first row. It gives null when
                    // there are no rows and DBNull.Value when that column is NULL.
                    result = command.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public bool ScalarCommandString(string commandText, bool doTriggerTransaction, ref string result, IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameScalarCommandString);

            try
            {
                if (doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                    return false;

                using (SqlCommand command = new SqlCommand(commandText, this.sqlConnection))
                {
                    if (command == null)
                        return ierror.InternalError(context, "Failed to create command object.");

                    if (this.transaction != null)
                        command.Transaction = this.transaction;

                    // The as cast turns DBNull and any non-string value into null without raising
                    // an error.
                    result = command.ExecuteScalar() as string;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public bool ScalarCommandInt(string commandText, bool doTriggerTransaction, ref int result, IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameScalarCommandInt);

            try
            {
                if (doTriggerTransaction && !this.BeginDelayedTransaction(ierror, context))
                    return false;

                using (SqlCommand command = new SqlCommand(commandText, this.sqlConnection))
                {
                    if (command == null)
                        return ierror.InternalError(context, "Failed to create command object.");

                    if (this.transaction != null)
                        command.Transaction = this.transaction;

                    object intermediateResult = command.ExecuteScalar();

                    // Only a boxed int is accepted, so a bigint result, which arrives as long, is
                    // reported as non-integer.
                    if (intermediateResult is int)
                        result = (int) intermediateResult;
                    else
                        return ierror.InternalError(context, "Non-integer value returned from query.");
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }

        public bool ArrayOfStrings(string commandText, bool doTriggerTransaction, ref List<string> array,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameArrayOfStrings);

            try
            {
                // Execute has already reported its own failure when it returns null. The using
                // block disposes the reader and command on every path.
                using (Invocation invocation = this.Execute(commandText, doTriggerTransaction, ierror, context))
                {
                    if (invocation == null)
                        return false;

                    array = Sample.Pointer.KeepNotNull(array);

                    while (invocation.Read())
                    {
                        // The column count is checked only once a row is read, so an empty result
                        // succeeds whatever its shape.
                        if (invocation.FieldCount != 1)
                            return ierror.InternalError(context, "Expected 1 result field, got {0}.", invocation.FieldCount);

                        // A NULL column becomes an empty string, since DBNull.ToString() returns
                        // "".
                        string str = invocation.GetValue(0).ToString();

                        array.Add(str);
                    }
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            return true;
        }
    }
}
