/*
 * Wraps a SqlTransaction so that disposing the wrapper rolls it back unless the committed flag is
 * set. Rollback errors are reported through the IError and Context given at construction and are
 * not rethrown.
 */
namespace SolriVan.Shared.Database
{
    using System;
    using System.Data.SqlClient;

    public class Transaction : IDisposable
    {
        private IError ierror;
        private Context caller;

        private bool committed;
        private static string nameDispose = "Dispose";

        public SqlTransaction transaction;

        /// <summary>
        /// The private constructor means every instance has to come from the public constructor
        /// with its transaction, error sink and context.
        /// </summary>
        private Transaction()
        {
        }

        public Transaction(SqlTransaction transaction, IError ierror, Context caller)
        {
            this.transaction = transaction;
            this.ierror = ierror;
            this.caller = caller;
        }

        public void Dispose()
        {
            Context context = new Context(caller, ref nameDispose);

            try
            {
                // Rolls back only while committed is false. A failed rollback is reported, and
                // Dispose then returns without throwing.
                if (!this.committed)
                {
                    try
                    {
                        this.transaction.Rollback();
                    }
                    catch (Exception e)
                    {
                        this.ierror.ExceptionError(context, e);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                this.ierror.ExceptionError(context, e);
            }
        }
    }
}
