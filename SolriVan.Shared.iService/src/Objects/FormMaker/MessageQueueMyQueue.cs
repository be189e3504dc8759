/*
 * Resolves one message-queue interaction for a template value and renders one of its fields
 * through the parent FormMaker. GetInteractionDetails reads the ID from the Pid group and expands
 * it as a parameter. If the interaction was forwarded, it switches to the forwarding interaction.
 * It keeps the loaded details in the block's local stored under a null key, so later values for
 * the same interaction reuse them. Value obtains those details first and then selects the field
 * named by myqueuedetailsparam, encoding it as plain text, HTML, JSON or a formatted value. A few
 * fields are computed on demand: the open-case count, a default or finalized response body, and a
 * default mailbox found by walking up parent interactions. The response bodies are written back
 * into the shared details object.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker
{
    using SolriVan.Shared.Database;
    using System.Web.Script.Serialization;

    //
    // Get interaction information (incl. handle forwarded interactions)
    //
    public class MessageQueueMyQueue : IValue
    {
        /// <summary>
        /// These names label the Context each method creates, so errors reported through ierror
        /// carry the method they came from.
        /// </summary>
        private static string nameGetInteractionDetails = "MessageQueueMyQueue.GetInteractionDetails";
        private static string nameValue = "MessageQueueMyQueue.Value";

        //
        // Get interaction details
        //
        public bool GetInteractionDetails(             // false: s.a.
            Block block,                               // IN:  template block
            System.Text.RegularExpressions.Match match, // IN:  template match
            ref MyQueue.MessageQueueGetDetailsResult details, // IN/OUT: result
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameGetInteractionDetails);
            try
            {
                // Handle params in the interaction ID
                string interactionID = match.Groups["Pid"].Value;
                // ParameterString writes the expanded form of the raw group value back into
                // interactionID, so the ID can come from a template parameter as well as a
                // literal.
                ArticleList.ParameterString(interactionID, block, out interactionID);

                // If interaction is forwarded, use the forwarding ID
                Interaction forwardedTo = null;
                // forwardedTo is non-null only when FindForwarded found a forwarding interaction.
                // Its ID then replaces the requested one, and the details load below is told the
                // interaction was forwarded.
                if (!context.tenant.interactions.FindForwarded(interactionID, ref forwardedTo, ierror, context))
                    return false;
                if (forwardedTo != null)
                    interactionID = forwardedTo.interactionID;

                // Use cached result if possible
                MyQueue.MessageQueueGetDetailsResult cachedDetails = block.GetLocal<MyQueue.MessageQueueGetDetailsResult>((string)null);
                // The block holds one cached details object under a null key, and it is reused
                // only when its interactionID matches. For example, two values for interaction A
                // share one fetch. A later value for B fetches again and replaces the cache, so a
                // third value for A fetches once more.
                if (interactionID.Length > 0)
                {
                    // SameID is the comparison that decides reuse, so whatever ID equality
                    // CompareID applies also decides cache hits.
                    if (cachedDetails != null && CompareID.SameID(interactionID, cachedDetails.interactionID))
                        details = cachedDetails;
                    else
                    {
                        details = new MyQueue.MessageQueueGetDetailsResult();
                        // The details are filled in place through the ref argument. On failure the
                        // method returns false before the cache is touched, so the previous cached
                        // entry survives.
                        if (!MyQueue.MessageQueueGetDetails(block, interactionID, forwardedTo != null, ref details, ierror, context))
                            return false;
                        // The new object itself is cached, not a copy. Fields that Value later
                        // fills in, such as responseBodyHtml and responseFinalHtml, are therefore
                        // seen by every later value using this cache.
                        block.SetLocal<MyQueue.MessageQueueGetDetailsResult>(null, details);
                    }
                }
                else if (cachedDetails != null)
                {
                    // With no ID in the match, the interaction loaded last in this block is used.
                    // For example, a value without a Pid inside a block that already loaded
                    // interaction A renders A's fields.
                    details = cachedDetails;
                }
                else
                {
                    // With no ID and nothing cached, a fresh empty result is returned so callers
                    // never receive null. The computed fields in Value check interactionType with
                    // CompareID.EmptyID before doing any further lookups.
                    details = new MyQueue.MessageQueueGetDetailsResult();
                }

                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// A value belongs here whenever the myqueuedetailsparam group captured any text. The text
        /// itself is checked only in Value, where an unknown name yields an empty string.
        /// </summary>
        public bool IsValueMatch(System.Text.RegularExpressions.Match match) // IN:  value definition
        {
            return match.Groups["myqueuedetailsparam"].Value.Length > 0;
        }
        public bool Value(                             // false: s.a.
            FormMaker parent,                          // IN:  outer processor
            Block block,                               // IN:  template block
            System.Text.RegularExpressions.Match match, // IN:  value match
            ref string value,                          // IN:  match result
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                // value is cleared first, so an unknown field name or any early return below
                // leaves an empty string.
                value = "";
                string myqueuedetailsparam = match.Groups["myqueuedetailsparam"].Value;
                MyQueue.MessageQueueGetDetailsResult details = null;
                // Every successful path of GetInteractionDetails assigns details, so the field
                // reads below cannot meet a null details object.
                if (!GetInteractionDetails(block, match, ref details, ierror, context))
                    return false;
                // In this if/else chain, names are compared with Compare.Comp. Scalars go through
                // EncodePlain, dates through Encode, and HTML bodies through EncodeHtml. Lists and
                // property groups are serialized to JSON with JavaScriptSerializer before
                // EncodeJson.
                if (Compare.Comp(myqueuedetailsparam, "id"))
                    value = parent.EncodePlain(details.interactionID);
                else if (Compare.Comp(myqueuedetailsparam, "type"))
                    value = parent.EncodePlain(details.interactionType);
                else if (Compare.Comp(myqueuedetailsparam, "status"))
                    value = parent.EncodePlain(details.status);
                else if (Compare.Comp(myqueuedetailsparam, "threadID"))
                    value = parent.EncodePlain(details.threadID);
                else if (Compare.Comp(myqueuedetailsparam, "threadtype"))
                    value = parent.EncodePlain(details.threadType);
                else if (Compare.Comp(myqueuedetailsparam, "threadproperties"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.threadPropertyGroups));
                else if (Compare.Comp(myqueuedetailsparam, "subject"))
                    value = parent.EncodePlain(details.subject);
                else if (Compare.Comp(myqueuedetailsparam, "date"))
                    value = parent.Encode(details.timeStamp);
                else if (Compare.Comp(myqueuedetailsparam, "dateResolved"))
                    value = parent.Encode(details.timeResolved);
                else if (Compare.Comp(myqueuedetailsparam, "questionText"))
                    value = parent.EncodePlain(details.textBody);
                else if (Compare.Comp(myqueuedetailsparam, "questionHtml"))
                    value = parent.EncodeHtml(details.textHtmlBody);
                else if (Compare.Comp(myqueuedetailsparam, "attachments"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.attachments));
                else if (Compare.Comp(myqueuedetailsparam, "properties"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.propertyGroups));
                else if (Compare.Comp(myqueuedetailsparam, "customerID"))
                    value = parent.EncodePlain(details.customerID);
                else if (Compare.Comp(myqueuedetailsparam, "customername"))
                    value = parent.EncodePlain(details.customerName);
                else if (Compare.Comp(myqueuedetailsparam, "assignedToName"))
                    value = parent.EncodePlain(details.assignedToName);
                else if (Compare.Comp(myqueuedetailsparam, "resolvedByName"))
                    value = parent.EncodePlain(details.resolvedByName);
                else if (Compare.Comp(myqueuedetailsparam, "customeraddresses"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.customerEmails));
                else if (Compare.Comp(myqueuedetailsparam, "customerlogins"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.customerLogins));
                else if (Compare.Comp(myqueuedetailsparam, "fromaddress"))
                    value = parent.EncodePlain(details.fromAddress);
                else if (Compare.Comp(myqueuedetailsparam, "composeraddress"))
                    value = parent.EncodePlain(details.composerAddress);
                else if (Compare.Comp(myqueuedetailsparam, "reCC"))
                    value = parent.EncodePlain(details.reCC);
                else if (Compare.Comp(myqueuedetailsparam, "topicID"))
                    value = parent.EncodePlain(details.topicID);
                else if (Compare.Comp(myqueuedetailsparam, "topicname"))
                    value = parent.EncodePlain(details.topicName);
                else if (Compare.Comp(myqueuedetailsparam, "segmentID"))
                    value = parent.EncodePlain(details.segmentID);
                else if (Compare.Comp(myqueuedetailsparam, "segmentname"))
                    value = parent.EncodePlain(details.segmentName);
                else if (Compare.Comp(myqueuedetailsparam, "responseID"))
                    value = parent.EncodePlain(details.unsentResponseID);
                else if (Compare.Comp(myqueuedetailsparam, "subjectprefix"))
                    value = parent.EncodePlain(details.subjectPrefix);
                else if (Compare.Comp(myqueuedetailsparam, "responsesubject"))
                    value = parent.EncodePlain(details.responseSubject);
                else if (Compare.Comp(myqueuedetailsparam, "responsenote"))
                    value = parent.EncodePlain(details.responseNote);
                else if (Compare.Comp(myqueuedetailsparam, "responseproperties"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.responsePropertyGroups));
                else if (Compare.Comp(myqueuedetailsparam, "responseattachments"))
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(details.responseAttachments));
                else if (CompareID.SameID(myqueuedetailsparam, "caseopencount"))
                {
                    // caseopencount is the last link of the chain and is compared with SameID
                    // rather than Comp. It reports "0" when no interaction is loaded.
                    value = "0";
                    if (CompareID.EmptyID(details.interactionType)) return true;
                    int count = 0;
                    // Statuses and description codes are refreshed first, so the unassigned and
                    // queued status IDs passed to the procedure are current.
                    if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes))
                        return false;
                    // The procedure gets the thread ID and the tenant's unassigned and queued
                    // status IDs, and writes its single result into count. That count becomes the
                    // value through Encode.
                    if (!Shared.iService.Database.Procedures.iServiceInteractionsCasesIsOpen.SingleResult(context.connection,
                                                                                                          CompareID.StringID(details.threadID),
                                                                                                          CompareID.StringID(context.tenant.statuses.statusUnassigned),
                                                                                                          CompareID.StringID(context.tenant.statuses.statusQueued),
                                                                                                          null,
                                                                                                          ref count,
                                                                                                          ierror, context))
                        return false;
                    value = parent.Encode(count);
                }

                // The remaining fields are separate if blocks that run after the chain. Each one
                // returns early with an empty value when no interaction is loaded.
                if (Compare.Comp(myqueuedetailsparam, "responseHtml"))
                {
                    if (CompareID.EmptyID(details.interactionType)) return true;

                    // Create reply body if it is empty
                    if (Compare.Empty(Message.CreatePlainBody(details.responseBodyHtml).Replace("\r\n", "").Trim()))
                    {
                        string dateTime = parent.Encode(details.timeStamp);
                        // The default body is stored back into the cached details, so a later
                        // responseHtml value for the same interaction does not rebuild it.
                        details.responseBodyHtml = Message.DefaultResponseBody(details.composerAddress, details.fromAddress, details.customerName, details.textHtmlBody, details.textBody, dateTime);
                    }
                    value = parent.EncodeHtml(details.responseBodyHtml);
                }

                if (Compare.Comp(myqueuedetailsparam, "responseFinalHtml") ||
                    Compare.Comp(myqueuedetailsparam, "responseFinalPlain"))
                {
                    // The finalized composition is built only while responseFinalHtml is null.
                    // Both the HTML and plain forms are written into the cached details, so asking
                    // for responseFinalPlain after responseFinalHtml reuses the first build.
                    if (CompareID.EmptyID(details.interactionType)) return true;

                    // Create finalized composition if it doesn't exist
                    if (details.responseFinalHtml == null)
                    {
                        // Look for interaction
                        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

                        Interaction interaction = null;
                        if (!context.tenant.interactions.LookForInteraction(details.interactionID, ref interaction, ierror, context))
                            return false;
                        // If the interaction can no longer be found, the method returns true with
                        // an empty value and leaves responseFinalHtml null, so a later request
                        // tries again.
                        if (interaction == null) return true;

                        // Look for agent
                        Contact agent = null;
                        // A pending interaction viewed by an agent with the approve right is
                        // finalized as the agent who resolved it. In every other case, the calling
                        // agent taken from the block local is used.
                        if (Compare.Comp(details.status, Statuses.namePending) && accessRights.Has(context.tenant.accessRights.rightTabMessageQueueApprove.right))
                        {
                            if (!context.tenant.contacts.LookForContact(interaction.resolvedByID, ref agent, ierror, context))
                                return false;
                        }
                        else
                            agent = callingAgent;

                        // Create finalized composition
                        if (!InteractionComposition.GetFinalizeComposition(block, agent, details.unsentResponseID, accessibleSegmentIDs, false, false, ref details.responseFinalPlain, ref details.responseFinalHtml, ierror, context))
                            return false;
                    }

                    // Return expected result
                    if (Compare.Comp(myqueuedetailsparam, "responseFinalHtml"))
                        value = parent.EncodeHtml(details.responseFinalHtml);
                    else
                        value = parent.EncodePlain(details.responseFinalPlain);
                }

                // The default mailbox is found by walking up from the interaction through parentID
                // links. The first interaction with an email whose mailbox belongs to the details'
                // segment supplies the ID.
                if (CompareID.SameID(myqueuedetailsparam, "defaultMailboxID"))
                {
                    if (CompareID.EmptyID(details.interactionType)) return true;

                    Interaction interaction = null;
                    if (!context.tenant.interactions.LookForInteraction(details.interactionID, ref interaction, ierror, context)) return false;
                    // The loop ends when LookForInteraction leaves interaction null, for example
                    // at a root interaction whose parent cannot be found.
                    while (interaction != null)
                    {
                        // Get Mailbox of parent interaction
                        if (interaction.email != null)
                        {
                            string mailboxID = null;
                            Mailbox mailbox = null;
                            if (!interaction.email.GetMailbox(ref mailboxID, ierror, context))
                                return false;
                            // The mailbox is loaded only for a non-empty ID. Otherwise it stays
                            // null and this level of the chain is skipped.
                            if (CompareID.NotEmpty(mailboxID) && !context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context))
                                return false;

                            // For example, when a reply's own email has no mailbox but its parent
                            // email sits in mailbox M of the same segment, the result is M. A
                            // mailbox from another segment is passed over.
                            if (mailbox != null && CompareID.SameID(mailbox.segmentID, details.segmentID))
                            {
                                value = parent.EncodePlain(mailboxID);
                                return true;
                            }
                        }
                        // interaction is replaced by its parent, so the walk climbs one level per
                        // pass.
                        if (!context.tenant.interactions.LookForInteraction(interaction.parentID, ref interaction, ierror, context)) return false;
                    }

                    // See if Segment has a Mailbox that applies
                    if (CompareID.EmptyID(details.segmentID))
                        return true; // No more suggestions
                    // With no matching ancestor, the segment's own mailbox ID is used. An empty
                    // segmentID returns with the value still empty.
                    Segment segment = null;
                    if (!context.tenant.segments.LoadSegment(details.segmentID, ref segment, ierror, context)) return false;
                    value = parent.EncodePlain(segment.mailboxID);
                    return true;
                }
                // Names that matched no branch, and chain fields whose value is already set,
                // return true here.
                return true;
            }
            catch (System.Exception e)
            {
                // Exceptions are handed to ierror, and its result becomes the method's result.
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
