/*
 * Strips the "[ref#: root-interaction]" thread reference and a leading "Re:" from mail subjects,
 * and builds subjects that carry one. The two regexes are shared: RemoveReference and
 * RemovePrefixes clean an incoming subject, while MakePrefix, MakeRePrefix and AddReferenceAfterRe
 * write the same bracket form, so a subject built here matches threadParentRegex when it comes
 * back.
 */
using SolriVan.Shared.iService.Objects;
using Sample;
using System;
using System.Text.RegularExpressions;
using Regex = System.Text.RegularExpressions.Regex;
using System.Windows.Forms;

namespace SolriVan.Shared.iService.MessageParse
{
    public static class Subject
    {
        private static string nameRemoveReference;
        private static string nameRemovePrefixes;
        private static string nameAddReferenceAfterRe;

        /// <summary>
        /// Matches text such as "[REF # : 12-345]": spaces are allowed around each token, case is
        /// ignored, and both IDs must start with a nonzero digit, so "[ref#: 0-5]" does not match.
        /// Groups 1 and 2 capture the two IDs.
        /// </summary>
        public static Regex threadParentRegex = new Regex(@"\[\s*ref\s*#\s*:\s*([1-9]\d*)\s*-\s*([1-9]\d*)\s*]", RegexOptions.IgnoreCase);
        /// <summary>
        /// Anchored at the start, so one Replace removes only one leading prefix: "Re: Re: x"
        /// becomes "Re: x".
        /// </summary>
        public static Regex rePrefixRegex = new Regex(@"^\s*re:\s*", RegexOptions.IgnoreCase);

        public static bool RemoveReference(ref string subject, IError ierror, Context caller)
        {
            bool removed = false;

            return Subject.RemoveReference(ref subject, ref removed, ierror, caller);
        }

        public static bool RemoveReference(ref string subject, ref bool removed, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRemoveReference);

            try
            {
                removed = Subject.threadParentRegex.IsMatch(subject);

                // Every match is replaced and the spaces around it stay, so "Help [ref#: 5-9] now"
                // becomes "Help  now".
                if (removed)
                {
                    subject = Subject.threadParentRegex.Replace(subject, "");
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public static bool RemovePrefixes(ref string subject, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRemovePrefixes);

            try
            {
                subject = Pointer.KeepNotNull(subject);
                // The reference goes first so that the anchored prefix pattern can reach a "Re:"
                // it was hiding: "Re: [ref#: 5-9] Help" becomes "Re:  Help", then "Help" after the
                // trim.
                subject = Subject.threadParentRegex.Replace(subject, "");
                subject = Subject.rePrefixRegex.Replace(subject, "");
                subject = subject.Trim();

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public static string MakePrefix(string rootID, string interactionID)
        {
            // Equal IDs mark the root interaction itself, which gets no "Re:".
            if (rootID.CompareTo(interactionID) == 0)
            {
                return String.Format("[ref#: {0}-{0}]", rootID);
            }
            else
            {
                return String.Format("Re: [ref#: {0}-{1}]", rootID, interactionID);
            }
        }

        public static string MakeRePrefix(string rootID, string interactionID)
        {
            return String.Format("Re: [ref#: {0}-{1}]", rootID, interactionID);
        }

        public static bool AddReferenceAfterRe(ref string subject, string rootID, string interactionID,
                                               IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAddReferenceAfterRe);

            try
            {
                // Example: "RE: Order" with IDs 5 and 9 becomes "Re: [ref#: 5-9] Order", and
                // "Order" alone becomes "[ref#: 5-9] Order".
                if (Subject.rePrefixRegex.IsMatch(subject))
                {
                    subject = Subject.rePrefixRegex.Replace(subject, "");
                    subject = String.Format("Re: [ref#: {0}-{1}] {2}", rootID, interactionID, subject.Trim());

                    return true;
                }
                else
                {
                    subject = String.Format("[ref#: {0}-{1}] {2}", rootID, interactionID, subject.Trim());

                    return true;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
