/*
 * Wraps database procedures in typed front ends. Each front end has a fixed number of arguments,
 * and its methods turn every typed argument into an object and pass the resulting positional array
 * to the matching inherited overload that takes an object array. Every argument goes through the
 * shared static Convert, which leaves ordinary values as they are and hands IntStringID values to
 * IntStringID.Convert. Arguments are converted left to right, and the first failed conversion ends
 * the call before anything reaches the inherited overload. On that early exit, methods returning
 * Invocation give null, the others give false, and any ref output is left as the caller set it.
 * Parameters builds the parameter-name array that the constructors take, and each constructor
 * either passes haveMagicDoRetry on or fixes it at false.
 */
using Sample;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;


namespace SolriVan.Shared.Database
{
    /// <summary>
    /// Holds no fields of its own. The nested Procedure types share only the two static helpers,
    /// Parameters and Convert, so no call made through one front end can change what another front
    /// end sees at this level.
    /// </summary>
    public class Procedures
    {
        /// <summary>
        /// Returns the very array the params mechanism builds. Procedures.Parameters("x", "y")
        /// yields a two-element string[] for a constructor's parameters argument, and a call with
        /// no arguments yields an empty array. If the caller passes an existing string[] or an
        /// explicit null, C# binds it in normal form, so that same reference comes back rather than
        /// a copy.
        /// </summary>
        static public string[] Parameters(params string[] parameters)
        {
            return parameters;
        }

        /// <summary>
        /// Front end for a procedure with no arguments. Each method builds a new empty object
        /// array, so the inherited overloads always receive zero positional values and no
        /// conversion step runs. The public wrappers take the ref output before ierror and caller,
        /// while the inherited overloads take it after them. That difference in argument order is
        /// what lets each wrapper call the inherited version of the same name without calling
        /// itself.
        /// </summary>
        public class Procedure : ProcedureBase
        {
            /// <summary>
            /// For a procedure that takes no parameters
            /// </summary>
            /// <param name="name">the name of the procedure on the database</param>
            /// <param name="body">the body of the procedure</param>
            public Procedure(string name, bool doTriggerTransaction, string body)
                : base(name, doTriggerTransaction, new string[] { }, false, body)
            { }
            /// <summary>
            /// There is no conversion here, so this wrapper never produces a null by itself:
            /// whatever Invocation the inherited Invoke returns for an empty argument list is
            /// passed straight back to the caller.
            /// </summary>
            public Invocation  Invoke(Connection connection, IError ierror, Context caller)
            {
                return Invoke(connection, ierror, caller, new object[] { });
            }
            /// <summary>
            /// The bool is exactly what the inherited NoResult returns. Each call allocates a fresh
            /// empty array, so nothing a callee might do to that array carries over to the next
            /// call.
            /// </summary>
            public bool NoResult(Connection connection, IError ierror, Context caller)
            {
                return NoResult(connection, ierror, caller, new object[] { });
            }
            /// <summary>
            /// result travels by ref from the caller to the inherited SingleResultInteger, so the
            /// integer the caller sees afterwards is whatever that overload left in it. This
            /// wrapper neither reads nor resets result before forwarding it.
            /// </summary>
            public bool SingleResultInteger(Connection connection, ref int result, IError ierror, Context caller)
            {
                return SingleResultInteger(connection, ierror, caller, ref result, new object[] { });
            }
            /// <summary>
            /// Relays a one-string outcome. The caller's string variable is handed on by ref with
            /// no initialisation here, so if the inherited overload does not assign it, it keeps
            /// the value it had before the call.
            /// </summary>
            public bool SingleOrNoResultString(Connection connection, ref string result, IError ierror, Context caller)
            {
                return SingleOrNoResultString(connection, ierror, caller, ref result, new object[] { });
            }
            /// <summary>
            /// The list goes on by ref, so the inherited ArrayOfStrings may put a different
            /// List&lt;string&gt; object into the caller's variable, not only change the contents
            /// of the list already there.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, ref List<string> array, IError ierror, Context caller)
            {
                return ArrayOfStrings(connection, ierror, caller, ref array, new object[] { });
            }
        }

        /// <summary>
        /// The only conversion point, used by every typed wrapper below. The is-test picks the
        /// path: a value that is not an IntStringID is stored into converted unchanged and the
        /// method reports true without touching ierror. This covers null, since is yields false for
        /// null, and any boxed value type. For example, Convert(42, ref o, err, ctx) leaves o
        /// holding a boxed 42 and returns true. Only IntStringID instances are passed to
        /// IntStringID.Convert, whose bool then becomes this method's result.
        /// </summary>
        static public bool Convert<T>(T obj, ref object converted, IError ierror, Context caller)
        {
            // The test checks the runtime type of obj, not the declared T. So a parameter declared
            // as object that happens to hold an IntStringID still takes the IntStringID.Convert
            // path, while a null of any reference type falls through to the plain copy.
            if( ! (obj is IntStringID) )
            {
                // Assigning to an object reference boxes value types. The array later built from
                // converted values therefore holds boxes, and a string or other reference argument
                // is passed on as the same reference.
                converted = obj;
                return true;
            }
            // The as-cast here cannot give null, because the is-test above has already matched the
            // type. What ends up in converted, and what is reported through ierror and caller, is
            // decided inside IntStringID.Convert.
            return IntStringID.Convert(obj as IntStringID, ref converted, ierror, caller);
        }

        /// <summary>
        /// Front end for a procedure with one argument. It is the only front end offering a
        /// DoubleOrNoResultString, an ArrayOfStrings that fills a Sample.StringSet, and a
        /// SingleResultInteger that takes a default value. Its single constructor always sets
        /// haveMagicDoRetry to false. Every method builds a one-element array whose index 0 holds
        /// the converted a.
        /// </summary>
        public class Procedure<A> : ProcedureBase
        {
            /// <summary>
            /// For a procedure that takes one parameters
            /// </summary>
            /// <param name="name">the name of the procedure on the database</param>
            /// <param name="body">the body of the procedure</param>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// If a fails to convert, null is returned before the inherited Invoke runs. A null
            /// from this method can therefore come from the conversion step alone, with no
            /// procedure call made at all.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, IError ierror, Context caller)
            {
                // invokea starts as null and is filled by Convert. For plain values, that is
                // simply Convert's pass-through assignment. The early return means the inherited
                // overload never receives an array built from a value that failed to convert.
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea });
            }
            /// <summary>
            /// After a successful conversion, the result is that of the inherited NoResult. For
            /// example, NoResult(conn, 7, err, ctx) forwards the one-element array {7}; if a were
            /// an IntStringID that failed to convert, false would come back and nothing would be
            /// sent.
            /// </summary>
            public bool NoResult(Connection connection, A a, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea });
            }
            /// <summary>
            /// If conversion fails, false is returned before the list variable is passed anywhere,
            /// so array still refers to whatever the caller put in it, null included.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, A a, ref List<string> array, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return ArrayOfStrings(connection, ierror, caller, ref array, new object[] { invokea });
            }
            /// <summary>
            /// Unlike the List overload, the StringSet is passed by value. The inherited overload
            /// receives the caller's reference and can work only on that object; it cannot give the
            /// caller a different set in its place.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, A a, Sample.StringSet array, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return ArrayOfStrings(connection, ierror, caller, array, new object[] { invokea });
            }
            /// <summary>
            /// Same conversion step as the other wrappers, then the inherited FirstOrNoResultString
            /// decides what goes into result. On a failed conversion, result keeps the caller's
            /// value and the method returns false.
            /// </summary>
            public bool FirstOrNoResultString(Connection connection, A a, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return FirstOrNoResultString(connection, ierror, caller, ref result, new object[] { invokea });
            }
            /// <summary>
            /// Differs from the wrapper above only in which inherited overload receives the
            /// one-element array. Both leave result alone when a cannot be converted.
            /// </summary>
            public bool SingleOrNoResultString(Connection connection, A a, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return SingleOrNoResultString(connection, ierror, caller, ref result, new object[] { invokea });
            }
            /// <summary>
            /// Two string outputs, r0 and r1, are passed by ref in that order after ierror and
            /// caller. If a fails to convert, both keep the values the caller gave them, because
            /// neither is touched before the early return.
            /// </summary>
            public bool DoubleOrNoResultString(Connection connection, A a, ref string r0, ref string r1, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return DoubleOrNoResultString(connection, ierror, caller, ref r0, ref r1, new object[] { invokea });
            }
            /// <summary>
            /// Relays to the inherited SingleResultString with a one-element array. The false
            /// returned on a failed conversion looks the same to the caller as a false coming from
            /// the inherited overload.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea });
            }
            /// <summary>
            /// An int result is forwarded by ref. On a failed conversion the caller's int keeps its
            /// value: for example, if it was 0 before the call, it is still 0 when false comes
            /// back.
            /// </summary>
            public bool SingleResultInteger(Connection connection, A a, ref int result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return SingleResultInteger(connection, ierror, caller, ref result, new object[] { invokea });
            }
            /// <summary>
            /// defaultValue is placed before result in the inherited call's argument order and is
            /// passed on only after a successful conversion. What the inherited overload does with
            /// it is decided there, not in this wrapper.
            /// </summary>
            public bool SingleResultInteger(Connection connection, A a, int defaultValue, ref int result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                return SingleResultInteger(connection, ierror, caller, defaultValue, ref result, new object[] { invokea });
            }
        }

        /// <summary>
        /// Front end for a procedure with two arguments: a goes to index 0 and b to index 1 of the
        /// array. This is the first front end with both constructor forms, and the first with the
        /// generic SingleResult&lt;T&gt;.
        /// </summary>
        public class Procedure<A, B> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false and passes the rest on unchanged. Nothing here
            /// checks that parameters holds two names to match A and B; Procedures.Parameters("p1",
            /// "p2") is the usual way to build that array.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Same as the constructor above, except that haveMagicDoRetry comes from the caller
            /// instead of being fixed at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }

            /// <summary>
            /// Converts a, then b. If a fails, b is never converted, so any work or error reporting
            /// IntStringID.Convert would do for b does not happen. For example, with a = 3 and an
            /// IntStringID b that converts, the inherited Invoke receives {3, converted b}.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                // This line runs only after a has converted, so any failure reported through
                // ierror from here on belongs to b.
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// The order in which failures are noticed is fixed: an error in a hides any error in
            /// b, and false comes back without the inherited NoResult being called.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// On success, the converted pair goes to the inherited ArrayOfStrings together with
            /// the caller's list variable by ref. On failure the list variable is left exactly as
            /// it was passed in.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, A a, B b, ref List<string> array, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return ArrayOfStrings(connection, ierror, caller, ref array, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// Passes result by ref to the inherited FirstOrNoResultString after both conversions
            /// succeed. Either failure returns false with result unchanged.
            /// </summary>
            public bool FirstOrNoResultString(Connection connection, A a, B b, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return FirstOrNoResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// Follows the same two-step conversion as the other methods of this front end. Only
            /// the inherited overload that receives the array differs.
            /// </summary>
            public bool SingleOrNoResultString(Connection connection, A a, B b, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return SingleOrNoResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// Forwards the two converted values and the string result. A false here may come from
            /// either conversion or from the inherited SingleResultString; the bool alone does not
            /// say which.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb });
            }
            /// <summary>
            /// The method's own T has nothing to do with the T of Convert, which is inferred
            /// separately from A and from B. It only sets the type of the ref result handed to the
            /// inherited SingleResult&lt;T&gt;. For example, SingleResult&lt;long&gt;(conn, x, y,
            /// ref n, err, ctx) works on a long n.
            /// </summary>
            public bool SingleResult<T>(Connection connection, A a, B b, ref T result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                return SingleResult<T>(connection, ierror, caller, ref result, new object[] { invokea, invokeb });
            }
        }

        /// <summary>
        /// Front end for a procedure with three arguments, placed at indexes 0 to 2. It has only
        /// the constructor that fixes haveMagicDoRetry at false, so no instance of this front end
        /// sets that flag to true. Besides the common Invoke, NoResult and string results, it keeps
        /// SingleResult&lt;T&gt; and the ref-list ArrayOfStrings.
        /// </summary>
        public class Procedure<A, B, C> : ProcedureBase
        {
            /// <summary>
            /// The caller has no way to set haveMagicDoRetry here: it is always false. parameters
            /// is passed on as given, without checking that it holds three names.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Converts a, b and c in that order, stopping at the first failure with a null result.
            /// For example, if b fails, c is never examined and the inherited Invoke is not called.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec });
            }
            /// <summary>
            /// After all three conversions succeed, returns the inherited NoResult's bool. The
            /// three-element array is built only on that success path.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec });
            }
            /// <summary>
            /// On a failed conversion, result keeps whatever value the caller gave it. Otherwise it
            /// is filled by the inherited SingleOrNoResultString.
            /// </summary>
            public bool SingleOrNoResultString(Connection connection, A a, B b, C c, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                return SingleOrNoResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec });
            }
            /// <summary>
            /// Same three-step conversion as above, then the inherited SingleResultString works on
            /// result. Any of four steps can produce the false: three conversions and the call
            /// itself.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec });
            }
            /// <summary>
            /// T types only the ref result and is chosen by the caller, independently of A, B and
            /// C. The argument array is always object[] whatever T is.
            /// </summary>
            public bool SingleResult<T>(Connection connection, A a, B b, C c, ref T result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if ( !Convert(c, ref invokec, ierror, caller)) return false;
                return SingleResult<T>(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec });
            }
            /// <summary>
            /// The list variable is forwarded by ref only after a, b and c have converted. A
            /// failure at any of the three leaves it untouched.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, A a, B b, C c, ref List<string> array, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if ( !Convert(c, ref invokec, ierror, caller)) return false;
                return ArrayOfStrings(connection, ierror, caller, ref array, new object[] { invokea, invokeb, invokec });
            }
        }

        /// <summary>
        /// Front end for a procedure with four arguments. It has both constructor forms but only
        /// four operations: Invoke, NoResult, SingleResultString and SingleResult&lt;T&gt;.
        /// </summary>
        public class Procedure<A, B, C, D> : ProcedureBase
        {
            /// <summary>
            /// The plain form, with haveMagicDoRetry fixed at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Lets the caller choose haveMagicDoRetry; everything else is passed on exactly as the
            /// plain form does.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Converts four arguments in order. d ends up at index 3, so a procedure that expects
            /// it in another position must have its parameters array ordered to match.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked });
            }
            /// <summary>
            /// Returns false at the first of four conversions to fail. Otherwise returns the
            /// inherited NoResult on the four-element array.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked });
            }
            /// <summary>
            /// The string result is handed over only after every argument has converted, so a
            /// conversion failure never leaves the result changed.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked });
            }
            /// <summary>
            /// Like the two- and three-argument versions, the caller chooses T for the result type
            /// alone. The four converted values are passed as a four-element object array.
            /// </summary>
            public bool SingleResult<T>(Connection connection, A a, B b, C c, D d, ref T result, IError ierror, Context caller)
            {
                object invokea = null; if ( !Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if ( !Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if ( !Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if ( !Convert(d, ref invoked, ierror, caller)) return false;
                return SingleResult<T>(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked });
            }
        }

        /// <summary>
        /// Front end for a procedure with five arguments, at indexes 0 to 4. Along with Invoke,
        /// NoResult and SingleResultString it keeps the ref-list ArrayOfStrings, but it has no
        /// SingleResult&lt;T&gt;.
        /// </summary>
        public class Procedure<A, B, C, D, E> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false. A parameters array of a different length from the
            /// five type arguments is not rejected here.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// The variant in which the caller supplies haveMagicDoRetry.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Five conversions in order a to e. If e is the first to fail, the four values already
            /// converted are discarded and null comes back.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee });
            }
            /// <summary>
            /// The array passed to the inherited NoResult holds five elements in declaration order,
            /// for example {a, b, c, d, e} becoming {1, "x", null, 2, converted e} when those are
            /// the values given.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee });
            }
            /// <summary>
            /// A false on conversion failure leaves result as the caller had it. Once all five have
            /// converted, the inherited SingleResultString decides the outcome.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee });
            }
            /// <summary>
            /// The only front end above three arguments with an ArrayOfStrings. The caller's list
            /// variable goes on by ref after all five arguments have converted.
            /// </summary>
            public bool ArrayOfStrings(Connection connection, A a, B b, C c, D d, E e, ref List<string> array, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                return ArrayOfStrings(connection, ierror, caller, ref array, new object[] { invokea, invokeb, invokec, invoked, invokee });
            }
        }

        /// <summary>
        /// Front end for a procedure with six arguments. From this size up, every front end offers
        /// only Invoke, NoResult and SingleResultString.
        /// </summary>
        public class Procedure<A, B, C, D, E, F> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Passes the caller's haveMagicDoRetry through instead of false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }

            /// <summary>
            /// Converts a to f in order; the first failure ends the call with null. f ends up at
            /// index 5 of the array.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef });
            }
            /// <summary>
            /// Gives false if any of the six arguments fails to convert. Otherwise gives the
            /// inherited NoResult's bool for the six-element array.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef });
            }
            /// <summary>
            /// result is not touched until all six arguments have converted. After that, the
            /// inherited SingleResultString owns it.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef });
            }
        }

        /// <summary>
        /// Front end for a procedure with seven arguments. It has only the constructor with
        /// haveMagicDoRetry fixed at false.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G> : ProcedureBase
        {
            /// <summary>
            /// There is no form taking haveMagicDoRetry, so every instance of this front end has
            /// that flag false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Seven conversions in order; g, the last, lands at index 6. A null return means
            /// either a failed conversion or a null from the inherited Invoke.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg });
            }
            /// <summary>
            /// If, say, the fourth argument d fails to convert, e, f and g are never converted and
            /// false comes back at once.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg });
            }
            /// <summary>
            /// Passes result by ref to the inherited SingleResultString together with the seven
            /// converted values, and only after every conversion has succeeded.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg });
            }
        }

        /// <summary>
        /// Front end for a procedure with eight arguments, at indexes 0 to 7. Like the
        /// seven-argument front end, it can only be built with haveMagicDoRetry false.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false; parameters is passed on unchanged.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Converts a to h in order. The array is built only after the eighth conversion
            /// succeeds, so it always has exactly eight elements when passed on.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh });
            }
            /// <summary>
            /// Returns the inherited NoResult's outcome for the eight converted values, or false as
            /// soon as one of them cannot be converted.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh });
            }
            /// <summary>
            /// The caller's result keeps its value on any conversion failure. For example, if it
            /// was null before the call, it is still null when false comes back.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh });
            }
        }

        /// <summary>
        /// Front end for a procedure with nine arguments. Its two constructors are listed with the
        /// haveMagicDoRetry form first, but they behave the same way as the pairs above.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I> : ProcedureBase
        {
            /// <summary>
            /// The caller chooses haveMagicDoRetry.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Fixes haveMagicDoRetry at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Nine conversions in order a to i, with i at index 8. A failure anywhere stops the
            /// chain and gives null.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei });
            }
            /// <summary>
            /// Once a, b, c, d, e, f, g, h and i have all converted, returns the inherited
            /// NoResult's bool. The first one to fail gives false, and no argument after it is
            /// examined.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei });
            }
            /// <summary>
            /// result is passed on by ref with the nine converted values. A conversion failure
            /// returns false and leaves result unchanged.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei });
            }
        }

        /// <summary>
        /// Front end for a procedure with ten arguments, at indexes 0 to 9, offering both
        /// constructor forms.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J> : ProcedureBase
        {
            /// <summary>
            /// Takes haveMagicDoRetry from the caller.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Sets haveMagicDoRetry to false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Converts ten arguments; j is the tenth and lands at index 9. The first failure
            /// returns null before the inherited Invoke runs.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej });
            }
            /// <summary>
            /// Each of the ten conversions can end the call with false. Only when all succeed does
            /// the inherited NoResult run.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej });
            }
            /// <summary>
            /// result is forwarded by ref after ten successful conversions; any failure leaves it
            /// as the caller set it.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej });
            }
        }

        /// <summary>
        /// Front end for a procedure with eleven arguments. It has a single constructor, so
        /// haveMagicDoRetry is false for every instance.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false; the eleven parameter names, if given, are passed on
            /// in the order supplied.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Converts a to k, with k at index 10. For example, if a and b are plain values and c
            /// is an IntStringID that fails, null comes back after only three Convert calls.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek });
            }
            /// <summary>
            /// Returns false at the first of eleven conversions to fail; otherwise returns the
            /// inherited NoResult result for the eleven-element array.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek });
            }
            /// <summary>
            /// The string result is handed to the inherited SingleResultString only after all
            /// eleven values have converted.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek });
            }
        }

        /// <summary>
        /// Front end for a procedure with twelve arguments, at indexes 0 to 11. Only the
        /// constructor with haveMagicDoRetry fixed at false exists.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L> : ProcedureBase
        {
            /// <summary>
            /// haveMagicDoRetry is always false here.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Twelve conversions in order; l, at index 11, is the last. Any failure gives null
            /// without calling the inherited Invoke.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel });
            }
            /// <summary>
            /// Forwards the twelve converted values to the inherited NoResult, or returns false at
            /// the first argument that cannot be converted.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel });
            }
            /// <summary>
            /// result passes through by ref only on the all-converted path; on a failure it keeps
            /// the value the caller passed in.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel });
            }
        }

        /// <summary>
        /// Front end for a procedure with thirteen arguments, with both constructor forms.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Uses the haveMagicDoRetry value the caller gives.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Converts a to m, with m at index 12. The order is fixed, so errors reported through
            /// ierror follow argument order and stop at the first failure.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem });
            }
            /// <summary>
            /// Returns the inherited NoResult result for thirteen converted values, or false as
            /// soon as one conversion fails.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem });
            }
            /// <summary>
            /// On success, result and the thirteen values go to the inherited SingleResultString.
            /// On failure, result is not touched.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem });
            }
        }

        /// <summary>
        /// Front end for a procedure with fourteen arguments, with both constructor forms.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M, N> : ProcedureBase
        {
            /// <summary>
            /// haveMagicDoRetry is fixed at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// haveMagicDoRetry comes from the caller.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Fourteen conversions, ending with n at index 13. A failure gives null, and the
            /// arguments after it are left unconverted.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken });
            }
            /// <summary>
            /// Gives false at the first failed conversion among the fourteen; otherwise gives the
            /// inherited NoResult result.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken });
            }
            /// <summary>
            /// result reaches the inherited SingleResultString only after all fourteen conversions
            /// succeed. Before that point it is never read or changed.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken });
            }
        }

        /// <summary>
        /// Front end for a procedure with fifteen arguments, at indexes 0 to 14, with both
        /// constructor forms.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M, N, O> : ProcedureBase
        {
            /// <summary>
            /// Fixes haveMagicDoRetry at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Passes the caller's haveMagicDoRetry on.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, bool haveMagicDoRetry, string body)
                : base(name, doTriggerTransaction, parameters, haveMagicDoRetry, body)
            { }
            /// <summary>
            /// Converts a to o; o, the fifteenth value, lands at index 14. Any failure returns null
            /// immediately.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return null;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo });
            }
            /// <summary>
            /// The fifteen-element array is built only after every conversion has succeeded, then
            /// handed to the inherited NoResult whose bool is returned.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo });
            }
            /// <summary>
            /// result keeps the caller's value unless all fifteen arguments convert, in which case
            /// the inherited SingleResultString decides it.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo });
            }
        }

        /// <summary>
        /// Front end for a procedure with sixteen arguments. Its only constructor fixes
        /// haveMagicDoRetry at false.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P> : ProcedureBase
        {
            /// <summary>
            /// The only constructor; haveMagicDoRetry is always false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Sixteen conversions in order a to p, with p at index 15. The first failure ends the
            /// call with null.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return null;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return null;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep });
            }
            /// <summary>
            /// Returns false if any of the sixteen arguments fails to convert; otherwise returns
            /// what the inherited NoResult gives for the sixteen-element array.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep });
            }
            /// <summary>
            /// Passes result by ref with sixteen converted values. A conversion failure returns
            /// false before result is involved.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep });
            }
        }

        /// <summary>
        /// Front end for a procedure with seventeen arguments, at indexes 0 to 16, built only with
        /// haveMagicDoRetry false.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q> : ProcedureBase
        {
            /// <summary>
            /// haveMagicDoRetry is fixed at false.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Converts a to q; q, at index 16, is converted only if the sixteen before it succeed.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return null;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return null;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return null;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq });
            }
            /// <summary>
            /// Gives false at the first failed conversion; otherwise gives the inherited NoResult
            /// result for the seventeen values.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq });
            }
            /// <summary>
            /// The inherited SingleResultString sees result only after all seventeen arguments have
            /// converted; a failure leaves it untouched.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq });
            }
        }

        /// <summary>
        /// The largest front end here, for a procedure with twenty arguments, a to t, at indexes 0
        /// to 19. Its T is a class type parameter for the twentieth argument, not a result type as
        /// in SingleResult&lt;T&gt;.
        /// </summary>
        public class Procedure<A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T> : ProcedureBase
        {
            /// <summary>
            /// The only constructor, so haveMagicDoRetry is always false for this front end.
            /// </summary>
            public Procedure(string name, bool doTriggerTransaction, string[] parameters, string body)
                : base(name, doTriggerTransaction, parameters, false, body)
            { }
            /// <summary>
            /// Twenty conversions in order. t, typed by the class parameter T, lands at index 19,
            /// and any failure returns null before the inherited Invoke runs.
            /// </summary>
            public Invocation Invoke(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, R r, S s, T t, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return null;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return null;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return null;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return null;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return null;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return null;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return null;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return null;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return null;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return null;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return null;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return null;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return null;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return null;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return null;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return null;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return null;
                object invoker = null; if (!Convert(r, ref invoker, ierror, caller)) return null;
                object invokes = null; if (!Convert(s, ref invokes, ierror, caller)) return null;
                object invoket = null; if (!Convert(t, ref invoket, ierror, caller)) return null;
                return Invoke(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq, invoker, invokes, invoket });
            }
            /// <summary>
            /// Returns the inherited NoResult result once all twenty values have converted. For
            /// example, if r fails, s and t are never converted and false comes back.
            /// </summary>
            public bool NoResult(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, R r, S s, T t, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return false;
                object invoker = null; if (!Convert(r, ref invoker, ierror, caller)) return false;
                object invokes = null; if (!Convert(s, ref invokes, ierror, caller)) return false;
                object invoket = null; if (!Convert(t, ref invoket, ierror, caller)) return false;
                return NoResult(connection, ierror, caller, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq, invoker, invokes, invoket });
            }
            /// <summary>
            /// result goes by ref to the inherited SingleResultString with all twenty converted
            /// values. On any conversion failure it keeps the caller's value and false is returned.
            /// </summary>
            public bool SingleResultString(Connection connection, A a, B b, C c, D d, E e, F f, G g, H h, I i, J j, K k, L l, M m, N n, O o, P p, Q q, R r, S s, T t, ref string result, IError ierror, Context caller)
            {
                object invokea = null; if (!Convert(a, ref invokea, ierror, caller)) return false;
                object invokeb = null; if (!Convert(b, ref invokeb, ierror, caller)) return false;
                object invokec = null; if (!Convert(c, ref invokec, ierror, caller)) return false;
                object invoked = null; if (!Convert(d, ref invoked, ierror, caller)) return false;
                object invokee = null; if (!Convert(e, ref invokee, ierror, caller)) return false;
                object invokef = null; if (!Convert(f, ref invokef, ierror, caller)) return false;
                object invokeg = null; if (!Convert(g, ref invokeg, ierror, caller)) return false;
                object invokeh = null; if (!Convert(h, ref invokeh, ierror, caller)) return false;
                object invokei = null; if (!Convert(i, ref invokei, ierror, caller)) return false;
                object invokej = null; if (!Convert(j, ref invokej, ierror, caller)) return false;
                object invokek = null; if (!Convert(k, ref invokek, ierror, caller)) return false;
                object invokel = null; if (!Convert(l, ref invokel, ierror, caller)) return false;
                object invokem = null; if (!Convert(m, ref invokem, ierror, caller)) return false;
                object invoken = null; if (!Convert(n, ref invoken, ierror, caller)) return false;
                object invokeo = null; if (!Convert(o, ref invokeo, ierror, caller)) return false;
                object invokep = null; if (!Convert(p, ref invokep, ierror, caller)) return false;
                object invokeq = null; if (!Convert(q, ref invokeq, ierror, caller)) return false;
                object invoker = null; if (!Convert(r, ref invoker, ierror, caller)) return false;
                object invokes = null; if (!Convert(s, ref invokes, ierror, caller)) return false;
                object invoket = null; if (!Convert(t, ref invoket, ierror, caller)) return false;
                return SingleResultString(connection, ierror, caller, ref result, new object[] { invokea, invokeb, invokec, invoked, invokee, invokef, invokeg, invokeh, invokei, invokej, invokek, invokel, invokem, invoken, invokeo, invokep, invokeq, invoker, invokes, invoket });
            }
        }
    }
}
