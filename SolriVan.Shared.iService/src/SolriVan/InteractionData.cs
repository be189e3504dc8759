/*
 * Resolves interaction-related FormMaker functions: value tags are replaced by one field of an
 * interaction, if-blocks test whether an interaction has attachments, and repeat-blocks expand
 * their body once per attachment. Each entry point first reads the match's interactionsourceparam
 * group and, for "question", "answer" or "interaction", lets the Block fill a
 * Block.InteractionSource. It then either reads a field the source already holds or calls
 * LoadInteraction to fetch the full interaction record. All three methods share one result
 * convention: false means an error was reported through IError, and true means success even when
 * no interaction or data was found, in which case the ref output is left as the caller passed it.
 * The Connection and Tenant taken from the block's locals are used to refresh tenant lists before
 * lookups by ID.
 */
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.MessageParse;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace SolriVan
{
    namespace Shared.iService.Objects.FormMaker
    {
        /// <summary>
        /// Callbacks for processing FormMaker Value, Repeat and If functions related to Interaction objects.
        ///
        /// Functions can be:
        /// {?repeat-ifn interaction...}...{/repeat-ifn} -- Repeat the enclosed body once for each condition.
        /// {?if-notn interaction...}...{/if-notn} -- Build the enclosed body if condition is met,
        /// {?value interaction...} -- Replace function with value.
        /// 
        /// 
        /// 
        /// In the following, a parameter name may be preceeded by "interaction-" in place of just "interaction"
        /// 
        /// Specifiaction: {?function-qualifier interaction reference parameter}
        /// 
        /// Functions:
        /// Function: repeat-ifn
        /// - repeat-{attachment} body once for each attachment of the body selected by question, answer or interaction
        /// 
        /// 
        /// Function: if-notn
        /// - include body if no attachments are attached to the question, answer or interaction
        /// 
        /// 
        /// Function: value
        /// - replace tag with data
        /// 
        /// 
        /// 
        /// 
        ///
        /// The following paramaters name selector for which data is processed:
        ///
        /// Parameter: question-{ref}
        /// - the agent interaction to which this interaction is a response
        /// 
        /// 
        /// Prameter: answer-{ref}:
        /// - the answer interaction, the response to the question
        /// 
        /// 
        /// Prameter: interaction
        /// - the selected interaction
        /// 
        /// 
        ///
        /// The following parameters select the data associated with the interaction:
        ///
        /// Parameter: id-interaction or ref-interaction
        /// - the primary key of interaction
        /// - repeat-{attachment} is the unique index of each attachment
        /// 
        /// 
        /// Parameter: parentID
        /// - the ID of the parent interaction
        ///
        /// 
        /// Parameter: threadID
        /// - the ID of the root interaction
        ///
        /// 
        /// Parameter: type
        /// - the interaction type
        /// 
        /// 
        /// Parameter: status
        /// - the interaction status
        /// 
        /// 
        /// Parameter: tags
        /// - the interactoin tags
        /// 
        /// 
        /// Parameter: headerTo
        /// - the destination email addresses from an email header as list
        /// 
        /// 
        /// Parameter: headerFrom
        /// - the originating email address from an email header
        /// 
        /// 
        /// Parameter: fromEmail
        /// - the originating email address for the interation thread
        /// 
        /// 
        /// Parameter: toAddress
        /// - the list of destination email address for the interaction
        /// 
        /// 
        /// Parameter: cc
        /// - the list of CC email addresses
        /// 
        /// 
        /// Parameter: bcc
        /// - the list of BCC email addresses
        /// 
        /// 
        /// Parameter: date
        /// - the date the interaction was created
        /// 
        /// 
        /// Parameter: datetime
        /// - the date and time the interaction was created
        /// 
        /// 
        /// Parameter: time
        /// - the time the interaction was created
        /// 
        /// 
        /// Parameter: resolveTime
        /// - the time the interaction was resolved
        /// 
        /// 
        /// Parameter: answerTime
        /// - the time the interaction was answered
        /// 
        /// 
        /// Parameter: customerID
        /// - the ID of the customer contact record
        /// 
        /// 
        /// Parameter: customerName
        /// - the formatted name of the customer
        /// 
        /// 
        /// Parameter: topicID
        /// - the topic ID
        /// 
        /// 
        /// Parameter: topicName
        /// - the topic fromated name
        /// 
        /// 
        /// Parameter: segmentID
        /// - the segment ID
        /// 
        /// 
        /// Parameter: segmentName
        /// - the segment formatted name
        /// 
        /// 
        /// Parameter: subject
        /// - the subject of the interaction
        /// 
        /// 
        /// Parameter: subjectBare
        /// - the subject of the interaction with reference, prefix and repy/forward indicator strings removed 
        /// 
        /// 
        /// Parameter: body
        /// - the body of the interaction in either plain or html format depending on the repeat-{encoding} parameter.
        /// If html body is not available, the plain text body will be used.
        /// 
        /// 
        /// Parameter: bodyHtml
        /// - the body of the interaction in html format with plain text translated to html. 
        /// 
        /// 
        /// Parameter: bodyPlain
        /// - the body of the interaction in plain text format. 
        /// 
        /// 
        /// Parameter: quotedBody
        /// - the quote of the body of the interaction as plain if the repeat-{encoding} is plain, otherwise html.
        /// This is intended to be quoted in a response.
        /// Here, the agent response is not invluded in the quote that the response is to.
        /// 
        /// 
        /// Parameter: note
        /// - the optional note stored with the text as a Composition.PrivateNote
        /// 
        /// 
        /// Parameter: rating
        /// - the rating pending the interaction may have. If no rating, the value is 0.0
        /// 
        /// 
        /// Parameter: viewCount
        /// - the numer of times an interaction has been viewd. If no viewCount, the value is 0.
        /// 
        /// 
        /// Parameter: attachments
        /// - the list of file attachments to the interaction
        /// 
        /// 
        /// Parameter: statusAudit
        /// - the list of status change records in order of increasing time
        ///
        /// 
        /// Parameter: answerProperties
        /// - the list of properties of the answer with restricted access to the customer excluded according
        /// to the calling agent's segments and rights
        ///
        /// 
        /// Parameter: questionProperties
        /// - the list of properties of the question with restricted access to the customer excluded according
        /// to the calling agent's segments and rights
        ///
        /// 
        /// Parameter: operatorName
        /// - the name of the agent, if any, that modified the interaction
        /// 
        /// 
        /// Parameter: assignedToID
        /// - the ID of the agent, if any, to whom the interaction is currently assigned
        /// 
        /// 
        /// Parameter: assignedToName
        /// - the name of the agent, if any, to whom the interaction is currently assigned
        /// 
        /// 
        /// Parameter: resolvedByName
        /// - the name of the agent, if any, who resolved the interaction
        /// 
        /// 
        /// Paramter: resolvedByID
        /// - the ID of the agent, if any, who resolved the interaction
        /// 
        /// 
        /// Parameter: modifiedByName
        /// - if there is no agent that resolved the case,
        ///    this is the name of the last agent, if any, that modified the interaction
        /// 
        /// 
        /// Parameter: approvedByName
        /// - the name of the agent, if any, who moderated the interaction for sharing
        /// 
        /// 
        /// </summary>
        public class InteractionData : IValue, IIf, IRepeat
        {
            /// <summary>
            /// Static and so shared by every InteractionData instance; it is handed by reference to
            /// the Context built at the start of Repeat, just as nameIf and nameValue are for If
            /// and Value.
            /// </summary>
            static string nameRepeat;
            /// <summary>
            /// Accepts a repeat match when the named group interactionsourceparam captured any
            /// text. IsIfMatch and IsValueMatch apply the same test, so a match qualifies for all
            /// three function kinds alike.
            /// </summary>
            public bool IsRepeatMatch(Match match)
            {
                return (match.Groups["interactionsourceparam"].Value.Length > 0);
            }
            /// <summary>
            /// Appends one evaluation of body per attachment of the selected interaction to
            /// repeatedBody, which is added to and not cleared first. Returns true with nothing
            /// appended when no interaction is loaded or it has no attachments. Returns false when
            /// a lookup, a load or a nested evaluation fails.
            /// </summary>
            public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameRepeat);
                try
                {
                    // Which getter fills the interaction source depends on this group's text;
                    // Repeat and If read it from block.match, while Value reads it from its own
                    // match argument.
                    string valueType = block.match.Groups["interactionsourceparam"].Value;
                    string value = block.match.Groups["interactionparam"].Value;
                    // The repeat prefix is lower-cased, with "attachment" passed to TrimOrDefault
                    // as the default. It is handed to each child FormMaker below together with the
                    // index and count.
                    string prefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "attachment");

                    var connection = block.GetLocal<Connection>("connection");
                    var tenant = block.GetLocal<Tenant>("tenant");

                    // The source starts empty. When valueType names none of the three kinds, no
                    // getter runs and LoadInteraction works on the source as constructed.
                    Block.InteractionSource interactionSource = new Block.InteractionSource("value-interaction");
                    // Only the first matching kind runs its getter. A getter returning false ends
                    // Repeat with false, since the error has already been reported through ierror.
                    if (Compare.Comp(valueType, "question"))
                    {
                        if (!block.GetQuestion(block.match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "answer"))
                    {
                        if (!block.GetAnswer(block.match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "interaction"))
                    {
                        if (!block.GetInteraction(block.match, interactionSource, ierror, context)) return false;
                    }

                    // The full record is needed here because attachments are only on the loaded
                    // interaction. A null interaction counts as success with zero repetitions, so
                    // repeatedBody stays as passed in.
                    if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                    if (interactionSource.interaction == null) return true;

                    // Iteration follows name order and not ID order. For example, attachments
                    // named "b.pdf", "a.png" and "c.txt" repeat as a.png, b.pdf, c.txt, with index
                    // 0, 1 and 2 and count 3.
                    InteractionAttachment[] attachments = interactionSource.interaction.attachmentsByID.ItemsSortedByName();
                    int count = attachments.Length;
                    for (int index = 0; index < count; index++)
                    {
                        InteractionAttachment attachment = attachments[index];

                        // A fresh child FormMaker is built for each attachment so the body sees
                        // this iteration's prefix, index and count.
                        FormMaker formMaker = new FormMaker(parent, block, prefix, index, count);
                        // The current attachment is stored as the block's unnamed
                        // InteractionAttachment local before Evaluate runs, so the functions
                        // inside the body read this attachment. Each pass overwrites the same
                        // local.
                        block.SetLocal<InteractionAttachment>(null, attachment);

                        // Each pass evaluates into a fresh string that is then appended. With
                        // three attachments, repeatedBody grows by three evaluated copies of body,
                        // in sorted order.
                        string evaluatedBody = "";
                        // A failing evaluation stops the loop at once. Copies already appended by
                        // earlier passes remain in repeatedBody.
                        if (!formMaker.Evaluate(body, ref evaluatedBody, ierror, context)) return false;
                        repeatedBody += evaluatedBody;
                    }
                    return true;

                }
                catch (Exception x)
                {
                    // Any exception thrown while selecting, loading or evaluating is handed to
                    // ierror.ExceptionError, whose return value becomes the result of Repeat.
                    return ierror.ExceptionError(context, x);
                }
            }

            static string nameIf;
            public bool IsIfMatch(Match match)
            {
                return (match.Groups["interactionsourceparam"].Value.Length > 0);
            }
            /// <summary>
            /// Sets passed from the selected interaction's attachment count. If no interaction is
            /// loaded, passed keeps its incoming value and the call still succeeds.
            /// </summary>
            public bool If(FormMaker parent, Block block, ref Boolean passed, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameIf);
                try
                {
                    string valueType = block.match.Groups["interactionsourceparam"].Value;
                    string value = block.match.Groups["interactionparam"].Value;

                    var connection = block.GetLocal<Connection>("connection");
                    var tenant = block.GetLocal<Tenant>("tenant");

                    // The source is selected the same way as in Repeat, from block.match, with the
                    // same early false on a failing getter.
                    Block.InteractionSource interactionSource = new Block.InteractionSource("value-interaction");
                    if (Compare.Comp(valueType, "question"))
                    {
                        if (!block.GetQuestion(block.match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "answer"))
                    {
                        if (!block.GetAnswer(block.match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "interaction"))
                    {
                        if (!block.GetInteraction(block.match, interactionSource, ierror, context)) return false;
                    }

                    // The interaction must be loaded, because the attachment collection exists
                    // only on the full record.
                    if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                    if (interactionSource.interaction == null) return true;
                    // passed becomes true for one or more attachments and false for none. For
                    // example, a count of 2 gives true and a count of 0 gives false.
                    passed = (interactionSource.interaction.attachmentsByID.Count > 0);
                    return true;
                }
                catch (Exception x)
                {
                    // Exceptions are turned into the result of ierror.ExceptionError, in the same
                    // way as in Repeat.
                    return ierror.ExceptionError(context, x);
                }
            }

            static string nameValue;
            public bool IsValueMatch(Match match)
            {
                return (match.Groups["interactionsourceparam"].Value.Length > 0);
            }
            /// <summary>
            /// Writes the requested field, picked by the interactionparam group, into value after
            /// passing it through the parent FormMaker's encoder for plain text, HTML or JSON. Most
            /// fields are first taken from data the interaction source already holds, and the full
            /// interaction is loaded only when that returns null. An unloaded interaction or absent
            /// data leaves value unchanged unless a branch preset a default.
            /// </summary>
            public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameValue);
                try
                {
                    // valueType chooses the selector (question, answer or interaction), and
                    // dataName chooses the field. Both come from the match passed in, not from
                    // block.match.
                    string valueType = match.Groups["interactionsourceparam"].Value;
                    string dataName = match.Groups["interactionparam"].Value;

                    // These block locals are used by the type, status, headerTo, properties and
                    // statusaudit branches for refreshes, mailbox loading and access rights.
                    var connection = block.GetLocal<Connection>("connection");
                    var tenant = block.GetLocal<Tenant>("tenant");

                    Block.InteractionSource interactionSource = new Block.InteractionSource("value-interaction");
                    // The selector chain mirrors Repeat and If. If no kind matches, the branches
                    // below run against an unfilled source.
                    if
                    (Compare.Comp(valueType, "question"))
                    {
                        if (!block.GetQuestion(match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "answer"))
                    {
                        if (!block.GetAnswer(match, interactionSource, ierror, context)) return false;
                    }
                    else
                    if (Compare.Comp(valueType, "interaction"))
                    {
                        if (!block.GetInteraction(match, interactionSource, ierror, context)) return false;
                    }

                    // "id" and "ref" are synonyms. Both use the ID the source holds and never load
                    // the interaction.
                    if (Compare.Comp(dataName, "id") || Compare.Comp(dataName, "ref"))
                    {
                        string sValue = interactionSource.GetInteractionID();
                        value = parent.EncodePlain(sValue);
                    }
                    else
                    if (Compare.Comp(dataName, "parentID"))
                    {
                        // Pattern used by most scalar fields below: a non-null value already held
                        // by the source is encoded directly; otherwise the interaction is loaded
                        // and the field read from the record. A null load leaves value untouched
                        // but still succeeds.
                        string sValue = interactionSource.GetParentID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.parentID);
                        }
                        // This branch, like threadID, type, tags and status, returns here. The
                        // remaining branches reach the shared return true at the end of the try
                        // block.
                        return true;
                    }
                    else
                    if (Compare.Comp(dataName, "threadID"))
                    {
                        // Works like parentID: the held thread ID is preferred, and the loaded
                        // record's threadID is used as the fallback.
                        string sValue = interactionSource.GetThreadID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.threadID);
                        }
                        return true;
                    }
                    else
                    if (Compare.Comp(dataName, "type"))
                    {
                        // Resolution order is a held type name, then a held type ID, then the
                        // loaded record's type.typeID. Only an ID path needs a lookup in the
                        // tenant's type table.
                        string sType = interactionSource.GetTypeName();
                        if (sType != null)
                        {
                            value = parent.EncodePlain(sType);
                        }
                        else
                        {
                            string sTypeID = interactionSource.GetTypeID();
                            if (sTypeID == null)
                            {
                                if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                                if (interactionSource.interaction == null) return true;
                                sTypeID = interactionSource.interaction.type.typeID;
                            }
                            // An ID that is still null after loading means there is nothing to
                            // look up, so value stays unchanged.
                            if (sTypeID == null) return true;

                            // The tenant's interaction type list is refreshed through the
                            // connection before the lookup. A failed refresh returns false before
                            // any lookup.
                            if (!connection.CheckRefresh(ierror, context, tenant.interactionTypes)) return false;
                            InteractionTypes.Type sType_ = tenant.interactionTypes.typesByID.Get(sTypeID);
                            // An ID absent from typesByID is not an error; value simply stays
                            // unchanged.
                            if (sType_ == null) return true;
                            value = parent.EncodePlain(sType_.name);
                        }
                        return true;
                    }
                    else
                    if (Compare.Comp(dataName, "tags"))
                    {
                        // Preset to an empty JSON array so that a null interaction after loading
                        // still yields "[]" rather than the caller's incoming value.
                        value = "[]";
                        string[] sTags = interactionSource.GetTags();
                        if (sTags != null)
                        {
                            // Tags are serialized as a JSON array and then passed through
                            // EncodeJson. For example, tags billing and urgent become
                            // ["billing","urgent"].
                            var serializer = new JavaScriptSerializer();
                            value = parent.EncodeJson(serializer.Serialize(sTags));
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            var serializer = new JavaScriptSerializer();
                            // Without tags held by the source, the loaded record's tags.Items
                            // collection is serialized instead.
                            value = parent.EncodeJson(serializer.Serialize(interactionSource.interaction.tags.Items));
                        }
                        return true;
                    }
                    else
                    if (Compare.Comp(dataName, "status"))
                    {
                        // Same three-step resolution as type: a held status name, then a held
                        // status ID, then the loaded record's status.statusID. The ID is then
                        // looked up in tenant.statuses after a refresh.
                        string sType = interactionSource.GetStatusName();
                        if (sType != null)
                        {
                            value = parent.EncodePlain(sType);
                        }
                        else
                        {
                            string sStatusID = interactionSource.GetStatusID();
                            if (sStatusID == null)
                            {
                                if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                                if (interactionSource.interaction == null) return true;
                                sStatusID = interactionSource.interaction.status.statusID;
                            }
                            if (sStatusID == null) return true;

                            // The status list is refreshed before statusByID is read, mirroring
                            // the interaction type lookup. An unknown status ID leaves value
                            // unchanged.
                            if (!connection.CheckRefresh(ierror, context, tenant.statuses)) return false;
                            Statuses.Status sStatus_ = tenant.statuses.statusByID.Get(sStatusID);
                            if (sStatus_ == null) return true;
                            value = parent.EncodePlain(sStatus_.name);
                        }
                        return true;

                    }
                    else
                    if (Compare.Comp(dataName, "headerFrom"))
                    {
                        // headerFrom always loads the interaction, because no held value is
                        // consulted.
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // Precedence is the email's fromAddress, then the composition question's
                        // fromEmail, then the composition response's fromAddress. If none exist,
                        // value stays unchanged.
                        if (interactionSource.interaction.email != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.email.fromAddress);
                        }
                        else
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.question != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.question.fromEmail);
                        }
                        else
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.response != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.response.fromAddress);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "headerTo"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // headerTo prefers a composed response's destination address. Only when
                        // there is no response does it fall back to the receiving mailbox of an
                        // email.
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.response != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.response.destEmailAddress);
                        }
                        else
                        if (interactionSource.interaction.email != null)
                        {
                            string mailboxID = null;
                            // The mailbox ID is fetched from the email record. A failure there
                            // returns false, while an empty ID skips the mailbox lookup and leaves
                            // value unchanged.
                            if (!interactionSource.interaction.email.GetMailbox(ref mailboxID, ierror, context)) return false;
                            if (CompareID.NotEmpty(mailboxID))
                            {
                                Mailbox mailbox = null;
                                // The mailbox is loaded through the tenant's mailbox list, and its
                                // PrettyReplyTo(false) text becomes the destination value.
                                if (!tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) return false;
                                value = parent.EncodePlain(mailbox.PrettyReplyTo(false));
                            }
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "mailbox"))
                    {
                    }
                    else
                    if (Compare.Comp(dataName, "fromemail"))
                    {
                        // fromemail first uses the address the source holds, then the loaded
                        // record's email sender, then the composition question's sender, and only
                        // then the customer's logins.
                        string sValue = interactionSource.GetFromAddress();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (interactionSource.interaction.email != null)
                            {
                                value = parent.EncodePlain(interactionSource.interaction.email.fromAddress);
                                return true;
                            }
                            if (interactionSource.interaction.composition != null
                            && interactionSource.interaction.composition.question != null)
                            {
                                value = parent.EncodePlain(interactionSource.interaction.composition.question.fromEmail);
                                return true;
                            }
                            // Reached only when the interaction has neither an email nor a
                            // composition question. A null customer leaves value unchanged.
                            Contact customer = interactionSource.interaction.Customer;
                            if (customer != null)
                            {
                                Contact.Login bestLogin = null;
                                // Picks the customer login with the lowest BestEmails.LoginRank
                                // for its type, rewriting value each time a better login is found.
                                // With ranks 2, 1, 1 in item order, the second login wins, because
                                // a tie does not replace it. With no logins, value stays as
                                // passed.
                                foreach (Contact.Login consider in customer.logins.Items)
                                {
                                    if (bestLogin == null)
                                    {
                                        bestLogin = consider;
                                        value = parent.EncodePlain(bestLogin.name);
                                    }
                                    else
                                    if (BestEmails.LoginRank(consider.type) < BestEmails.LoginRank(bestLogin.type))
                                    {
                                        bestLogin = consider;
                                        value = parent.EncodePlain(bestLogin.name);
                                    }
                                }
                            }
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "toaddress"))
                    {
                        // toaddress reads only a composed response's destination address. An
                        // email-only interaction produces no value here.
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.response != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.response.destEmailAddress);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "cc"))
                    {
                        // cc prefers the composed response's CC list and otherwise uses the email
                        // record's reCC.
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.response != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.response.CC);
                        }
                        else
                        if (interactionSource.interaction.email != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.email.reCC);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "bcc"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // BCC is given only when the source's access level is Agent. Any other
                        // level returns success with value unchanged.
                        if (interactionSource.accessLevel != CheckAccess.AccessLevel.Agent) return true;
                        if (interactionSource.interaction.composition != null
                        && interactionSource.interaction.composition.response != null)
                        {
                            value = parent.EncodePlain(interactionSource.interaction.composition.response.BCC);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "date"))
                    {
                        // date, datetime and time share one source: a date held by the source,
                        // otherwise the loaded record's GetDateTime. They differ only in what is
                        // passed to parent.Encode: "d" here, "t" for time, and no format for
                        // datetime.
                        DateTime? sValue = interactionSource.GetDate(ierror, context);
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value, "d");
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;

                            DateTime sValue_ = new DateTime();
                            // GetDateTime fills the local DateTime by ref. A false return
                            // propagates as failure before anything is encoded.
                            if (!interactionSource.interaction.GetDateTime(ref sValue_, ierror, context)) return false;
                            value = parent.Encode(sValue_, "d");
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "datetime"))
                    {
                        // Uses the same held date as the date branch, encoded through the Encode
                        // overload that takes no format string.
                        DateTime? sValue = interactionSource.GetDate(ierror, context);
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;

                            DateTime sValue_ = new DateTime();
                            if (!interactionSource.interaction.GetDateTime(ref sValue_, ierror, context)) return false;
                            value = parent.Encode(sValue_);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "time"))
                    {
                        // Uses the same held date as the date branch, with the "t" format passed
                        // to Encode.
                        DateTime? sValue = interactionSource.GetDate(ierror, context);
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value, "t");
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;

                            DateTime sValue_ = new DateTime();
                            if (!interactionSource.interaction.GetDateTime(ref sValue_, ierror, context)) return false;
                            value = parent.Encode(sValue_, "t");
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "createtime"))
                    {
                        // createtime falls back to the loaded record's timeStamp, which is always
                        // present, so a loaded interaction always yields a value here.
                        DateTime? sValue = interactionSource.GetDateCreate();
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.Encode(interactionSource.interaction.timeStamp);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "resolvetime"))
                    {
                        // resolvetime falls back to the nullable resolvedTime. An unresolved
                        // interaction yields no value and no error.
                        DateTime? sValue = interactionSource.GetDateResolve();
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (interactionSource.interaction.resolvedTime != null)
                            {
                                value = parent.Encode(interactionSource.interaction.resolvedTime.Value);
                            }
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "answertime"))
                    {
                        // answertime exists only on chat records. A loaded interaction without
                        // chat data, or with a null answerTime, leaves value unchanged.
                        DateTime? sValue = interactionSource.GetDateAnswer();
                        if (sValue != null)
                        {
                            value = parent.Encode(sValue.Value);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (interactionSource.interaction.chat == null) return true;
                            if (interactionSource.interaction.chat.answerTime != null)
                            {
                                value = parent.Encode(interactionSource.interaction.chat.answerTime.Value);
                            }
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "customerID"))
                    {
                        // customerID falls back to the loaded customer's contactID. An interaction
                        // with no customer yields no value.
                        string sValue = interactionSource.GetCustomerID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (interactionSource.interaction.Customer == null) return true;

                            value = parent.EncodePlain(interactionSource.interaction.Customer.contactID);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "customername"))
                    {
                        string sValue = interactionSource.GetCustomerName();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (interactionSource.interaction.Customer == null) return true;
                            // ContactName writes the customer's formatted name into value, which
                            // is then encoded in place, so value serves as both the raw and the
                            // encoded result.
                            if (!interactionSource.interaction.Customer.ContactName("Customer ", ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "topicID"))
                    {
                        // topicID uses the held topic ID and otherwise the loaded record's
                        // topicID, encoded as plain text.
                        string sValue = interactionSource.GetTopicID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.topicID);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "topicname"))
                    {
                        string sValue = interactionSource.GetTopicName();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            // The topic name is resolved through context.tenant.topics rather than
                            // the tenant read from the block locals. The name written into value
                            // is then encoded in place.
                            if (!context.tenant.topics.GetTopicName(interactionSource.interaction.topicID, ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "segmentID"))
                    {
                        // segmentID uses the held segment ID and otherwise the loaded record's
                        // segmentID.
                        string sValue = interactionSource.GetSegmentID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.segmentID);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "segmentname"))
                    {
                        string segmentID = interactionSource.GetSegmentID();
                        // Unlike most branches, the fallback here is triggered by
                        // CompareID.EmptyID rather than by a null check, so an empty held ID also
                        // causes the interaction to be loaded.
                        if (CompareID.EmptyID(segmentID))
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            segmentID = interactionSource.interaction.segmentID;
                        }
                        // The segment name is written into value through context.tenant.segments,
                        // and a lookup failure returns false.
                        if (!context.tenant.segments.GetSegmentName(segmentID, ref value, ierror, context)) return false;
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "subject"))
                    {
                        // subject uses the held subject and otherwise asks the loaded record for
                        // it through GetSubject.
                        string sValue = interactionSource.GetSubject();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (!interactionSource.interaction.GetSubject(ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "subjectbare"))
                    {
                        // subjectbare takes the subject from the same sources as subject and then
                        // strips it.
                        string sValue = interactionSource.GetSubject();
                        if (sValue == null)
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (!interactionSource.interaction.GetSubject(ref sValue, ierror, context)) return false;

                        }
                        // The reference is removed before the prefixes, and each step works on
                        // sValue by ref. Either step failing returns false without setting value.
                        if (!Subject.RemoveReference(ref sValue, ierror, context)) return false;
                        if (!Subject.RemovePrefixes(ref sValue, ierror, context)) return false;
                        value = parent.EncodePlain(sValue);
                    }
                    else
                    if (Compare.Comp(dataName, "body"))
                    {
                        // If html not available, will use plain.
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // The parent's output encoding decides the body form: Plain yields the
                        // best plain body with plain encoding, and any other encoding yields the
                        // best HTML body with HTML encoding.
                        if (parent.Encoding == FormMaker.OutputEncoding.Plain)
                        {
                            if (!interactionSource.interaction.GetBestPlainBody(ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                        else
                        {
                            if (!interactionSource.interaction.GetBestHtmlBody(ref value, ierror, context)) return false;
                            value = parent.EncodeHtml(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "bodyhtml"))
                    {
                        // Non-html is encoded as html
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // bodyhtml ignores the parent's encoding and always asks for the best HTML
                        // body, then HTML-encodes it.
                        if (!interactionSource.interaction.GetBestHtmlBody(ref value, ierror, context)) return false;
                        value = parent.EncodeHtml(value);
                    }
                    else
                    if (Compare.Comp(dataName, "bodyplain"))
                    {
                        // Non-plain is encoded as plain
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // bodyplain ignores the parent's encoding and always asks for the best
                        // plain body, then plain-encodes it.
                        if (!interactionSource.interaction.GetBestPlainBody(ref value, ierror, context)) return false;
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "quotedbody"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // The quoted body follows the same encoding switch as body, but uses the
                        // quoted plain and HTML variants.
                        if (parent.Encoding == FormMaker.OutputEncoding.Plain)
                        {
                            if (!interactionSource.interaction.GetPlainBodyQuoted(ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                        else
                        {
                            if (!interactionSource.interaction.GetHtmlBodyQuoted(ref value, ierror, context)) return false;
                            value = parent.EncodeHtml(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "note"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // The private note is returned only at the Agent access level and only
                        // when a composition exists. Otherwise the call succeeds with value
                        // unchanged.
                        if (interactionSource.accessLevel != CheckAccess.AccessLevel.Agent) return true;
                        if (interactionSource.interaction.composition == null) return true;
                        if (!interactionSource.interaction.composition.GetPrivateNote(ref value, ierror, context)) return false;
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "rating"))
                    {
                        // The default "0.0" is written as is, while a held rating is formatted and
                        // encoded. The rating is taken only from the source and the interaction is
                        // never loaded.
                        value = "0.0";
                        float? sValue = interactionSource.GetRating();
                        if (sValue != null)
                        {
                            // The "0.0" format gives one decimal place. For example, a rating of 3
                            // becomes "3.0" and 4.56 becomes "4.6".
                            value = parent.EncodePlain(sValue.Value.ToString("0.0"));
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "viewcount"))
                    {
                        // The default "0" is written unencoded. A held view count replaces it, and
                        // the interaction is never loaded for this field.
                        value = "0";
                        int? sValue = interactionSource.GetViewCount();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue.Value.ToString());
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "operatorname"))
                    {
                        // operatorname uses the held operator name and otherwise the loaded
                        // record's OperatorName.
                        string sValue = interactionSource.GetOperatorName();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            if (!interactionSource.interaction.OperatorName(ref value, ierror, context)) return false;
                            value = parent.EncodePlain(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "assignedToID"))
                    {
                        // assignedToID uses the held assignee ID and otherwise the loaded record's
                        // assignedToID.
                        string sValue = interactionSource.GetAssignedToID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.assignedToID);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "assignedtoname"))
                    {
                        string operatorID = interactionSource.GetOperatorName();
                        if (operatorID != null)
                        {
                            value = parent.EncodePlain(operatorID);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;

                            // The assignee's contact is looked up through context.tenant.contacts,
                            // and its name is written into value by ContactName.
                            string assignedToID = interactionSource.interaction.assignedToID;
                            if (CompareID.NotEmpty(assignedToID))
                            {
                                Contact assignedTo = null;
                                if (!context.tenant.contacts.LookForContact(assignedToID, ref assignedTo, ierror, context)) return false;
                                if (!assignedTo.ContactName("Agent ", ref value, ierror, context)) return false;
                            }

                            // With an empty assignee ID no lookup happens, so whatever value held
                            // on entry is what gets encoded.
                            value = parent.EncodePlain(value);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "resolvedbyname"))
                    {
                        // An empty held resolver ID, not only a null one, causes the interaction
                        // to be loaded to read resolvedByID.
                        string resolvedByID = interactionSource.GetResolvedByID();
                        if (CompareID.EmptyID(resolvedByID))
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            resolvedByID = interactionSource.interaction.resolvedByID;
                        }
                        // Only a non-empty resolver ID leads to a contact lookup. Otherwise the
                        // incoming value is encoded unchanged.
                        if (CompareID.NotEmpty(resolvedByID))
                        {
                            Contact resolvedBy = null;
                            if (!context.tenant.contacts.LookForContact(resolvedByID, ref resolvedBy, ierror, context)) return false;
                            if (!resolvedBy.ContactName("Agent ", ref value, ierror, context)) return false;
                        }
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "resolvedByID"))
                    {
                        // resolvedByID uses the held ID when it is non-null and otherwise the
                        // loaded record's resolvedByID, encoded as plain text.
                        string sValue = interactionSource.GetResolvedByID();
                        if (sValue != null)
                        {
                            value = parent.EncodePlain(sValue);
                        }
                        else
                        {
                            if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                            if (interactionSource.interaction == null) return true;
                            value = parent.EncodePlain(interactionSource.interaction.resolvedByID);
                        }
                    }
                    else
                    if (Compare.Comp(dataName, "modifiedbyname"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // modifiedbyname yields nothing once the interaction has a resolver. The
                        // last modifier's name is produced only while resolvedByID is empty.
                        if (!CompareID.EmptyID(interactionSource.interaction.resolvedByID)) return true;
                        string lastToModifyID = interactionSource.interaction.lastToModifyID;
                        if (CompareID.NotEmpty(lastToModifyID))
                        {
                            Contact lastToModify = null;
                            if (!context.tenant.contacts.LookForContact(lastToModifyID, ref lastToModify, ierror, context)) return false;
                            // The last modifier's contact is found through
                            // context.tenant.contacts, and its formatted name is written into
                            // value before encoding.
                            if (!lastToModify.ContactName("Agent ", ref value, ierror, context)) return false;
                        }
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "approvedbyname"))
                    {
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // The approver is taken from the loaded record's approvedByID, with the
                        // same lookup and encoding steps as modifiedbyname.
                        string lastToModifyID = interactionSource.interaction.approvedByID;
                        if (CompareID.NotEmpty(lastToModifyID))
                        {
                            Contact lastToModify = null;
                            if (!context.tenant.contacts.LookForContact(lastToModifyID, ref lastToModify, ierror, context)) return false;
                            if (!lastToModify.ContactName("Agent ", ref value, ierror, context)) return false;
                        }
                        value = parent.EncodePlain(value);
                    }
                    else
                    if (Compare.Comp(dataName, "attachments"))
                    {
                        // Preset to "[]" so that an interaction that is not loaded still gives an
                        // empty JSON array.
                        value = "[]";
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        var attachments = new List<AttachmentList>();
                        // GetAttachments fills the list passed in. That list is then serialized as
                        // a JSON array and JSON-encoded.
                        if (!interactionSource.interaction.GetAttachments(attachments, ierror, context)) return false;
                        var serializer = new JavaScriptSerializer();
                        value = parent.EncodeJson(serializer.Serialize(attachments));
                    }
                    else
                    if (Compare.Comp(dataName, "statusaudit"))
                    {
                        // Preset to "[]" so that an interaction that is not loaded gives an empty
                        // array.
                        value = "[]";
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;
                        // CheckRefresh runs on the interaction's statusAudit before its records
                        // are read, and a failed refresh returns false.
                        if (!connection.CheckRefresh(ierror, context, interactionSource.interaction.statusAudit)) return false;
                        var audits = Sample.Pointer.KeepNotNull(interactionSource.interaction.statusAudit.records);
                        var serializer = new JavaScriptSerializer();
                        value = parent.EncodeJson(serializer.Serialize(audits));
                    }
                    else
                    if (CompareID.SameID(dataName, "answerproperties") || CompareID.SameID(dataName, "questionproperties"))
                    {
                        // The outer test uses CompareID.SameID, and the inner choice of question
                        // or answer uses Compare.Comp. The result stays "[]" on every early
                        // return.
                        value = "[]";
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;

                        var callingAgent = block.GetLocal<Contact>("callingAgent");
                        var accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                        // Without the tenant's rightTabTopCustomerInfo right in the block's
                        // accessRights list, the call succeeds with "[]" and no properties are
                        // read.
                        if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(tenant.accessRights.rightTabTopCustomerInfo.right)) return true;

                        var properties = new List<Properties.PropertyGroup>();
                        // Compare.Comp on "questionproperties" selects Interaction.Kind.Question.
                        // Any other name reaching this branch selects Interaction.Kind.Answer.
                        var definition = InteractionPropertyDefinition.MatchFunc(Compare.Comp(dataName, "questionproperties")
                                            ? Interaction.Kind.Question
                                            : Interaction.Kind.Answer);
                        // The topic ID, the property definition, the interaction's customer and
                        // the accessible segment IDs are passed so the helper fills the property
                        // groups. A false return propagates before anything is serialized.
                        if (!Properties.GetTopicInteractionProperties(interactionSource.interaction.topicID, definition, interactionSource.interaction.Customer,
                                                accessibleSegmentIDs, true, properties, ierror, context))
                            return false;

                        var serializer = new JavaScriptSerializer();
                        value = parent.EncodeJson(serializer.Serialize(properties));
                    }
                    else
                    if (CompareID.SameID(dataName, "caseproperties"))
                    {
                        // Starts from "[]", and as with the other property branches that value
                        // survives a missing interaction or a missing right.
                        value = "[]";
                        if (!interactionSource.LoadInteraction(block, ierror, context)) return false;
                        if (interactionSource.interaction == null) return true;

                        var interaction = interactionSource.interaction;
                        if (!context.tenant.interactions.LoadInteraction(interactionSource.interaction.threadID, ref interaction, ierror, context)) return false;

                        var callingAgent = block.GetLocal<Contact>("callingAgent");
                        var accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                        // Case properties need the same rightTabTopCustomerInfo right as answer
                        // and question properties; without it the result stays "[]".
                        if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(tenant.accessRights.rightTabTopCustomerInfo.right)) return true;

                        var properties = new List<Properties.PropertyGroup>();
                        // GetCaseProperties fills the property groups using the accessible segment
                        // IDs, and the list is then serialized into a JSON array.
                        if (!Properties.GetCaseProperties(interactionSource.interaction, accessibleSegmentIDs, true, true, false, properties, ierror, context))
                            return false;

                        var serializer = new JavaScriptSerializer();
                        value = parent.EncodeJson(serializer.Serialize(properties));
                    }
                    else
                    if (Compare.Comp(dataName, "inboxproperties"))
                    {
                        // inboxproperties reads only properties the source already holds and never
                        // loads the interaction. A null result leaves the "[]" default.
                        value = "[]";
                        var properties = interactionSource.GetProperties();
                        if (properties != null)
                        {
                            var serializer = new JavaScriptSerializer();
                            value = parent.EncodeJson(serializer.Serialize(properties));
                        }
                    }

                    // Every branch without its own return ends here, including any dataName
                    // matched by no branch, which leaves value as passed in.
                    return true;
                }
                catch (Exception x)
                {
                    // An exception from any field lookup becomes the result of
                    // ierror.ExceptionError, and value may already hold a partial write from the
                    // branch that threw.
                    return ierror.ExceptionError(context, x);
                }
            }
        }
    }
}
