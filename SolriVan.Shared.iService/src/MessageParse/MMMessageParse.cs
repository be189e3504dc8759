/*
 * Splits and checks lists of email addresses. ParseAddresses reads the text once, character by
 * character, using flags and token counts to know whether it is inside a quoted string, a domain
 * literal, a comment or an atom, and turns each entry separated by ',' or ';' into an
 * EmailAddress. The validators that take a ref string run that parser, enforce how many entries
 * are allowed, pass each entry's full text to MailAddressCollection as a second check and write
 * the collection's rendering back to the caller. Attachment is a plain holder that the parsing
 * code does not use.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using SolriVan;

namespace SolriVan.Shared.iService.MessageParse
{
    /// <summary>
    /// One entry filled by ParseAddresses: entire is the whole trimmed entry as written, address is
    /// the part between '&lt;' and '&gt;' or the whole bare address, and name is the trimmed text
    /// before '&lt;', which stays null when the entry has no '&lt;'.
    /// </summary>
    public class EmailAddress
    {
        public string address;
        public string name;
        public string entire;
    }

    public class EmailAddresses
    {
        /// <summary>
        /// Validates a string as an email address or list.
        /// </summary>
        /// <param name="addresses">Addresses.</param>
        /// <returns></returns>
        public static bool ValidateAddresses(string addresses)
        {
            try
            {
                // Any exception while the collection parses the string as a list counts as
                // invalid; the collection is then discarded.
                MailAddressCollection list = new MailAddressCollection();
                list.Add(addresses);
                return true;
            }
            catch (Exception)
            {
            }   
            return false;
        }

        private static string nameValidateAddresses;
        /// <summary>
        /// On success addresses is rewritten: it becomes "" for an empty list when allowEmpty is
        /// set, and otherwise the MailAddressCollection rendering of every entry. On failure it is
        /// left as it was; errorMessage names the field in each user error.
        /// </summary>
        public static bool ValidateAddresses(ref string addresses, string errorMessage, bool allowEmpty, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateAddresses);
            try
            {
                List<EmailAddress> parsedAddresses = new List<EmailAddress>();
                if (!ParseAddresses(String.NotNull(addresses), parsedAddresses, ierror, context))
                    return false;
                // Covers the case where ParseAddresses recorded a user error yet returned true;
                // the error is restated with the field name.
                if (ierror.HaveUserError())
                    return ierror.UserError(context, "Error in {0}.", errorMessage);
                // Blank or white-space-only text parses to no entries and is stored back as "".
                if (allowEmpty && parsedAddresses.Count == 0)
                {
                    addresses = "";
                    return true;
                }
                if (!allowEmpty && parsedAddresses.Count == 0)
                    return ierror.UserError(context, "{0} can not be empty.", errorMessage);
                // Each entry's full text, name and brackets included, must also pass
                // MailAddressCollection; the first entry rejected ends the check and is reported
                // by its 1-based number, e.g. 2 for parsedAddresses[1].
                MailAddressCollection list = new MailAddressCollection();
                for (int i = 0; i < parsedAddresses.Count; i++)
                {
                    try
                    {
                        list.Add(parsedAddresses[i].entire);
                    }
                    catch (Exception ex)
                    {
                        return ierror.UserError(context, "Error in {0}, email address number {1} ({2}): {3}", errorMessage, i + 1, parsedAddresses[i].entire, ex.Message);
                    }
                }
                // The collection's comma-separated form replaces the input, so entries written
                // with ';' between them come back joined by commas.
                addresses = list.ToString();
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameValidateSingleAddress;
        public static bool ValidateSingleAddress(ref string address, string errorMessage, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateSingleAddress);
            try
            {
                List<EmailAddress> parsedAddresses = new List<EmailAddress>();
                if (!ParseAddresses(String.NotNull(address), parsedAddresses, ierror, context))
                    return false;
                if (ierror.HaveUserError())
                    return ierror.UserError(context, "Error in {0}.", errorMessage);
                if (parsedAddresses.Count > 1)
                    return ierror.UserError(context, "{0} can not contain more than one email address.", errorMessage);
                if (parsedAddresses.Count < 1)
                    return ierror.UserError(context, "{0} can not be empty.", errorMessage);
                MailAddressCollection list = new MailAddressCollection();
                for (int i = 0; i < parsedAddresses.Count; i++)
                {
                    try
                    {
                        list.Add(parsedAddresses[i].entire);
                    }
                    catch (Exception ex)
                    {
                        return ierror.UserError(context, "Error in {0}: {1}", errorMessage, ex.Message);
                    }
                }
                address = list.ToString();
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameParseAddresses;
        /// <summary>
        /// Appends entries to list without clearing it, and error texts number entries from
        /// list.Count, so entries already present shift those numbers. Empty or white-space-only
        /// text and a trailing separator return true with nothing added for them; the first
        /// character that no state accepts ends parsing with a user error.
        /// </summary>
        public static bool ParseAddresses(string addresses, List<EmailAddress> list, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameParseAddresses);
            try
            {
                // entire keeps every character of the current entry. address skips comment text
                // and is cleared after the name at '<' and after the address at '>', while entire
                // is cleared only between entries.
                StringBuilder entire = new StringBuilder();
                StringBuilder address = new StringBuilder();
                EmailAddress emailAddress = new EmailAddress();

                // inQuote, inDomainLiteral and commentDepth are checked first on each character;
                // inEscape marks a backslash just read in a quote or comment. inLocalAText is set
                // within an atom with no dot yet, inDomainAText once that atom has met a dot, and
                // localPartLastWasDot refuses two dots in a row.
                bool inQuote = false;
                bool inEscape = false;
                int commentDepth = 0;
                bool inDomainLiteral = false;
                int literalSubstanceCount = 0;
                bool inLocalAText = false;
                bool inDomainAText = false;
                bool localPartLastWasDot = false;
                // Counts of tokens finished since the last reset: plain atom, quoted string,
                // dotted atom and domain literal. They are reset at '@', '<', '>' and between
                // entries, so each part is checked on its own, e.g. exactly one token before '@'
                // and one after.
                int localSubstanceCount = 0;
                int quoteSubstanceCount = 0;
                int domainSubstanceCount = 0;
                // inName holds from '<' to '>', inAddress from '>' to the separator, and
                // entireIsEmail from the '@' of the current part.
                bool inName = false;
                bool entireIsEmail = false;
                bool inAddress = false;

                for (int p = 0; p < addresses.Length; p++)
                {
                    char c = addresses[p];

                    // Characters this branch does not take, such as a space, fall through to the
                    // general checks below, where white space is appended; so a quoted "John
                    // Smith" is kept whole.
                    if (inQuote)
                    {
                        if (inEscape)
                        {
                            if (IsWhite(c) || IsVisible(c))
                            {
                                inEscape = false;
                                address.Append(c);
                                entire.Append(c);
                                continue;
                            }
                        }
                        else if (c == '\\')
                        {
                            inEscape = true;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                        else if (c == '"')
                        {
                            inQuote = false;
                            quoteSubstanceCount++;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                        else if (IsQText(c))
                        {
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (inDomainLiteral)
                    {
                        // A domain literal takes dtext and white space until ']', which counts it
                        // as one finished token.
                        if (c == ']')
                        {
                            inDomainLiteral = false;
                            literalSubstanceCount++;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                        if (IsDText(c) || IsWhite(c))
                        {
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (commentDepth > 0)
                    {
                        // Comment text goes to entire only; '(' nests and ')' unnests, so "(a (b)
                        // c)" closes at its last ')'. A space here is not ctext, so it falls
                        // through to the general white-space case, which also appends it to
                        // address.
                        if (inEscape)
                        {
                            if (IsWhite(c) || IsVisible(c))
                            {
                                inEscape = false;
                                entire.Append(c);
                                continue;
                            }
                        }
                        else if (c == '\\')
                        {
                            inEscape = true;
                            entire.Append(c);
                            continue;
                        }
                        else if (c == '(')
                        {
                            commentDepth++;
                            entire.Append(c);
                            continue;
                        }
                        else if (IsCText(c))
                        {
                            entire.Append(c);
                            continue;
                        }
                        else if (c == ')')
                        {
                            commentDepth--;
                            entire.Append(c);
                            continue;
                        }
                    }

                    // White space or a structural character ends the atom: its count goes up and
                    // p-- makes the loop read the same character again with the atom flags off, so
                    // the '@' in "abc@" reaches the '@' case after "abc" is counted.
                    if (inLocalAText || inDomainAText)
                    {
                        if (IsWhite(c) || c == '@' || c == '"' || c == '<' || c == '>' || c == ',' || c == '(' || c == ';' || c == '[')
                        {
                            if (inLocalAText)
                            {
                                inLocalAText = false;
                                localSubstanceCount++;
                                p--;
                                continue;
                            }
                            inDomainAText = false;
                            domainSubstanceCount++;
                            p--;
                            continue;
                        }
                    }
                    // A '.' moves a plain atom into inDomainAText, so "john.smith" and
                    // "example.com" each end as one token in domainSubstanceCount, while "john"
                    // alone counts in localSubstanceCount.
                    if (inLocalAText)
                    {
                        if (IsAText(c))
                        {
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                        if (c == '.')
                        {
                            inLocalAText = false;
                            inDomainAText = true;
                            localPartLastWasDot = true;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (inDomainAText)
                    {
                        if (IsAText(c))
                        {
                            localPartLastWasDot = false;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                        // A dot right after a dot is not taken, so "a..b" ends in the parse error
                        // below.
                        if (c == '.' && !localPartLastWasDot)
                        {
                            localPartLastWasDot = true;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (IsWhite(c))
                    {
                        address.Append(c);
                        entire.Append(c);
                        continue;
                    }
                    else if (IsAText(c))
                    {
                        inLocalAText = true;
                        address.Append(c);
                        entire.Append(c);
                        continue;
                    }
                    else if (c == '(')
                    {
                        commentDepth = 1;
                        entire.Append(c);
                        continue;
                    }
                    else if (c == '"')
                    {
                        inQuote = true;
                        address.Append(c);
                        entire.Append(c);
                        continue;
                    }
                    else if (c == '[')
                    {
                        // '[' opens a domain literal only right after '@' with no token since;
                        // anywhere else it is a parse error.
                        if (entireIsEmail && quoteSubstanceCount + domainSubstanceCount + literalSubstanceCount + localSubstanceCount == 0)
                        {
                            inDomainLiteral = true;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (c == '<')
                    {
                        if (!inName && !inAddress && domainSubstanceCount + literalSubstanceCount == 0)
                        {
                            emailAddress.name = address.ToString().Trim();
                            address.Clear();
                            inName = true;
                            inAddress = entireIsEmail = false;
                            literalSubstanceCount = quoteSubstanceCount = domainSubstanceCount = localSubstanceCount = 0;
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (c == '@')
                    {
                        // '@' needs exactly one finished token before it since the last reset. It
                        // then sets entireIsEmail and clears the counts, so the domain is counted
                        // on its own; "a b@c" has two atoms and fails.
                        if (localSubstanceCount + domainSubstanceCount + quoteSubstanceCount == 1)
                        {
                            entireIsEmail = true;
                            literalSubstanceCount = quoteSubstanceCount = domainSubstanceCount = localSubstanceCount = 0;
                            address.Append(c);
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (c == '>')
                    {
                        // '>' closes the bracketed address only after '<' and '@', with exactly
                        // one unquoted token since the '@'; the trimmed buffer becomes address.
                        if (inName && entireIsEmail && quoteSubstanceCount == 0 && localSubstanceCount + literalSubstanceCount + domainSubstanceCount == 1)
                        {
                            emailAddress.address = address.ToString().Trim();
                            // An apostrophe is an atom character, so one at either end passes the
                            // parser and is refused here.
                            if (emailAddress.address.EndsWith("'") || emailAddress.address.StartsWith("'"))
                                return ierror.UserError(context, "Email address should not start/end with single quotes: {0}", emailAddress.address);
                            address.Clear();
                            inAddress = true;
                            inName = false;
                            literalSubstanceCount = localSubstanceCount = quoteSubstanceCount = domainSubstanceCount = 0;
                            entire.Append(c);
                            continue;
                        }
                    }
                    else if (c == ',' || c == ';')
                    {
                        // A separator closes the entry after '>', or for a bare address after '@'
                        // and one unquoted token. The entry is added, and the buffers, counts,
                        // inAddress and entireIsEmail are reset for the next entry.
                        if (inAddress || entireIsEmail && quoteSubstanceCount == 0 && localSubstanceCount + domainSubstanceCount + literalSubstanceCount == 1)
                        {
                            if (!inAddress)
                            {
                                emailAddress.address = address.ToString().Trim();
                                if (emailAddress.address.EndsWith("'") || emailAddress.address.StartsWith("'"))
                                    return ierror.UserError(context, "Email address should not start/end with single quotes: {0}", emailAddress.address);
                            }
                            emailAddress.entire = entire.ToString().Trim();
                            list.Add(emailAddress);
                            emailAddress = new EmailAddress();
                            entire.Clear();
                            address.Clear();
                            inAddress = false;
                            entireIsEmail = false;
                            literalSubstanceCount = quoteSubstanceCount = domainSubstanceCount = localSubstanceCount = 0;
                            continue;
                        }
                    }
                    return ierror.UserError(context, "{0}", ParseError(addresses, list, entire.ToString(), p));
                }
                // An atom that reaches the end of the text has no delimiter to close it, so it is
                // counted here.
                if (inLocalAText)
                    localSubstanceCount++;
                else if (inDomainAText)
                    domainSubstanceCount++;
                // The final entry is added only when no quote, literal or comment is open, and
                // only if it ended at '>' or is a bare address with one unquoted token after '@'.
                if (!inQuote && !inDomainLiteral && commentDepth < 1)
                {
                    if (inAddress && localSubstanceCount + domainSubstanceCount + quoteSubstanceCount + literalSubstanceCount == 0
                    || !inAddress && entireIsEmail && quoteSubstanceCount == 0 && localSubstanceCount + domainSubstanceCount + literalSubstanceCount == 1)
                    {
                        if (!inAddress)
                        {
                            emailAddress.address = address.ToString().Trim();
                            if (emailAddress.address.EndsWith("'") || emailAddress.address.StartsWith("'"))
                                return ierror.UserError(context, "Email address should not start/end with single quotes: {0}", emailAddress.address);
                        }
                        emailAddress.entire = entire.ToString().Trim();
                        list.Add(emailAddress);
                        return true;
                    }
                }
                // Nothing pending, as after a final separator or blank text, succeeds without
                // adding an entry.
                if (!inName && !inAddress && localSubstanceCount + domainSubstanceCount + quoteSubstanceCount + literalSubstanceCount == 0)
                    return true;
                return ierror.UserError(context, "Address list ends with truncated, invalid address.");
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        static string ParseError(string addresses, List<EmailAddress> list, string addressStart, int failPos)
        {
            // From position 20 on it quotes the 21 characters that end at the failing one: failPos
            // 25 gives addresses.Substring(5, 21), characters 5 through 25, reported as position
            // 26. The entry number is list.Count + 1, the entry being parsed.
            return string.Format("Error in adress number {0} at character position {1}", list.Count + 1, failPos + 1) + (failPos < 20 ? "." : " ( at end of: " + addresses.Substring(failPos - 20, 21) + ")");
        }

        /// <summary>
        /// Returns true if the specified character is a legal atom character.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if legal atom character; otherwise false.</returns>
        /// <remarks>
        /// Numbers above 127 are considered invalid UTF8 and not presently handled.
        /// </remarks>
        static bool IsAText(char c)
        {
            return (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '!' || c == '#' || c == '$' || c == '%' || c == '\'' || c == '*' || c == '+' || c == '-' || c == '/' || c == '=' || c == '?' || c == '^' || c == '_' || c == '`' || c == '{' || c == '}' || c == '|' || c == '~');
        }

        /// <summary>
        /// Returns true if the specified character is legal character inside a standard quoted string.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if legal quoted character; otherwise false.</returns>
        static bool IsQText(char c)
        {
            // Excludes space, '"' and '\', which the quote branch and the white-space case handle.
            return (c == '!' || c >= '#' && c <= '[' || c >= ']' && c <= '~');
        }

        /// <summary>
        /// Returns true if the specified character is legal inside a standard comment.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if legal comment character; otherwise false.</returns>
        static bool IsCText(char c)
        {
            // Excludes space, '(', ')' and '\', which the comment branch and the white-space case
            // handle.
            return (c >= '!' && c <= '\'' || c >= '*' && c <= '[' || c >= ']' && c <= '~');
        }

        /// <summary>
        /// Returns true if the specified character is legal inside an inside a domain literal.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if legal domain literal character; otherwise false.</returns>
        static bool IsDText(char c)
        {
            // Excludes '[', '\' and ']', so a domain literal cannot nest or hold escapes.
            return (c >= '!' && c <= 'Z' || c >= '^' && c <= '~');
        }

        /// <summary>
        /// Returns true if the character is a space or tab.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if white character; otherwise false.</returns>
        static bool IsWhite(char c)
        {
            return (c == ' ' || c == '\t');
        }

        /// <summary>
        /// Returns true if the character is any visible character.
        /// </summary>
        /// <param name="c">The character to test.</param>
        /// <returns>True if character is visible; otherwise false.</returns>
        static bool IsVisible(char c)
        {
            return (c >= '!' && c <= '~');
        }
    }

    public class Attachment
    {
        public string name;
        public string fileName;
        public string mimeType;
        public string contentID;
        /// <summary>
        /// Non-null on every new Attachment.
        /// </summary>
        public Fragment fragment = new Fragment();
    }
}
