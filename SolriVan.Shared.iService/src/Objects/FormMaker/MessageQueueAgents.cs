/*
 * Expands a template repeat block once for each agent contact, taking the agents from either an
 * interaction or a topic named by the block's match. IsRepeatMatch claims a block whose
 * reassignagentsparam group equals "interaction" or "topic". Repeat resolves that source, loads
 * the agent array, then stores each agent in the block local "repeatReassignAgent". It evaluates
 * the body once per agent with a child FormMaker and appends the output. A failing lookup or
 * evaluation stops the expansion with false, and exceptions go to ierror.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker
{
    using SolriVan.Shared.Database;
    using System.Text.RegularExpressions;

    //
    // Repeat on list of agents
    //
    public class MessageQueueAgents : IRepeat
    {
        private static string nameRepeat = "MessageQueueAgents.Repeat";

        /// <summary>
        /// This method and Repeat test the same two values with Compare.Comp, so any block this
        /// accepts reaches one of Repeat's two branches.
        /// </summary>
        public bool IsRepeatMatch(Match match)         // IN:  repeat definition
        {
            if (Compare.Comp(match.Groups["reassignagentsparam"].Value, "interaction"))
                return true;
            if (Compare.Comp(match.Groups["reassignagentsparam"].Value, "topic"))
                return true;
            return false;
        }
        public bool Repeat(                            // false: s.a.
            FormMaker parent,                          // IN:  outer processor
            Block block,                               // IN:  template block
            string body,                               // IN:  template match
            ref string repeatedBody,                   // IN:  output, to append to
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                // The prefix names the per-row variables of the child FormMaker. It is lower-cased
                // and passed through String.TrimOrDefault with "agent" as the default.
                string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "agent");
                // notMe is true whenever the notme group captured any text, and it is handed
                // unchanged to both agent lookups.
                bool notMe = block.match.Groups["notme"].Value.Length > 0;
                string reassignagentsparam = block.match.Groups["reassignagentsparam"].Value;
                // Get list of agents to show
                Contact[] agents = null;
                if (Compare.Comp(reassignagentsparam, "interaction"))
                {
                    Block.InteractionSource source = new Block.InteractionSource("repeat-agents");
                    if (!block.GetInteraction(block.match, source, ierror, context))
                        return false;
                    string interactionID = source.GetInteractionID();
                    // An empty interaction ID skips the lookup and leaves agents null, so the loop
                    // runs zero times and Repeat returns true with nothing appended.
                    if (CompareID.NotEmpty(interactionID) &&
                        !Agents.AgentsGetForInteraction(interactionID, notMe, block, ref agents, ierror, context))
                            return false;
                }
                else if (Compare.Comp(reassignagentsparam, "topic"))
                {
                    Block.TopicSource source = new Block.TopicSource("repeat-agents");
                    if (!block.GetTopic(block.match, source, ierror, context))
                        return false;
                    if (CompareID.NotEmpty(source.GetTopicID()) && !Agents.AgentsGetForTopic(source.topicID, notMe, block, ref agents, ierror, context))
                            return false;
                }

                // Iterate over contacts
                for (int i = 0, ic = agents != null ? agents.Length : 0; i < ic; i++)
                {
                    FormMaker subParent = new FormMaker(parent, block, prefix, i, ic);
                    // The local is overwritten on every pass, so each evaluation of the body sees
                    // only the current agent.
                    block.SetLocal<Contact>("repeatReassignAgent", agents[i]);
                    string appendBody = "";
                    // A failed evaluation returns false at once, and repeatedBody keeps the rows
                    // already appended.
                    if (!subParent.Evaluate(body, ref appendBody, ierror, context)) return false;
                    repeatedBody += appendBody;
                }
                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
