using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.AccessRights;
using System;

namespace SolriVan.Shared.iService
{
    public class CheckAccess
    {
        /// <summary>
        /// None is a rejection (none of the following implies accessibility/authority of any kind). Customers may
        /// only see their own Interactions. Agents can access most/all Interactions that scope says are within
        /// their control.
        /// </summary>
        public enum AccessLevel
        {
            None,
            Customer,
            Agent
        }

        public static bool Rights(AccessRights.Right.List accessRights, params SystemRight[] needAll)
        {
            foreach (var right in needAll)
            {
                if (!accessRights.Has(right.right))
                    return false;
            }
            return true;
        }

        static string nameToInteraction;
        /// <summary>
        /// Sets ref level to the access level the caller has to the Interaction.
        /// </summary>
        public static bool ToInteraction(Objects.FormMaker.Block scope, Interaction interaction, ref AccessLevel level, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameToInteraction);
            try
            {
                var tenant = scope.GetLocal<Tenant>("tenant");
                var agent = scope.GetLocal<Contact>("callingAgent");
                var accessibleSegmentIDs = scope.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                var accessRights = scope.MakeValue<AccessRights.Right.List>("accessRights");
                var connection = scope.GetLocal<SolriVan.Shared.Database.Connection>("connection");

                level = CheckAccess.AccessLevel.None;

                var ac = interaction.composition;
                var isAnswer = ac != null && ac.findAnswer != null;
                if (isAnswer)
                {
                    // Not a permission to see any answers.
                    if (!accessRights.Has(tenant.accessRights.rightTabTopFindAnswers.right))
                        return true;

                    // Not in an accessible segment ID?
                    if (!accessibleSegmentIDs.Has(interaction.segmentID))
                        return true;

                    // Agents can see any answer.
                    if (accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right) ||
                        accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
                    {
                        level = AccessLevel.Agent;
                        return true;
                    }

                    // Customers can see only public answers.
                    if (!ac.findAnswer.isPublic)
                        return true;

                    // Customers can only see public answers in a public topic tree.
                    var visibility = Topic.Visibility.DELETED;
                    if (!context.tenant.topics.GetTopicTreeVisibility(interaction.topicID, ref visibility, ierror, context))
                        return false;

                    if (visibility != Topic.Visibility.PUBLIC)
                        return true;

                    // Only level that will give user any access is here.
                    level = AccessLevel.Customer;
                    return true;
                }

                var isCustomerWithoutAccess = (interaction.Customer == agent);
                if (isCustomerWithoutAccess)
                {
                    // Note: a Customer Agent may use the same Customer object & login as themselves as an Agent
                    // by virtue of using the same email address, verified via email conversation, for both.

                    if (accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right) ||
                        accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
                    {
                        level = AccessLevel.Agent;
                        return true;
                    }

                    // We prevent seeing PrivateNotes, as they are not destinted for the customer.
                    if (interaction.email != null && interaction.status == tenant.statuses.statusPrivateNote)
                        return true;

                    // We prevent seeing any Draft responses, as they are not destined for the customer.
                    if (ac != null && ac.response != null && !ac.response.wasToCustomer)
                        return true;

                    if (interaction.email != null)
                    {
                        level = AccessLevel.Customer;
                        return true;
                    }
                    if (ac != null && ac.question != null)
                    {
                        level = AccessLevel.Customer;
                        return true;
                    }
                    if (interaction.chat != null)
                    {
                        level = AccessLevel.Customer;
                        return true;
                    }
                    if (ac != null)
                    {
                        if (interaction.status == tenant.statuses.statusSent ||
                            interaction.status == tenant.statuses.statusSentWaitingReply ||
                            interaction.status == tenant.statuses.statusPublicNote)
                        {
                            level = AccessLevel.Customer;
                            return true;
                        }
                    }

                    // Return true; the level (None) is an explicit rejection.  false would be appropriate only
                    // if we ever needed to throw an exception.
                    return true;
                }

                if (!accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right) &&
                    !accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
                    return true;  // Null access

                // Anything assigned to the agent is always accessible by the agent.
                if (CompareID.SameID(interaction.assignedToID, agent.contactID))
                {
                    level = AccessLevel.Agent;
                    return true;
                }

                // Unsent: accessible if the parent interaction is assigned to the agent.
                if (interaction.status == context.tenant.statuses.statusUnsent)
                {
                    var parent = default(Interaction);
                    if (!context.tenant.interactions.LookForInteraction(interaction.parentID, ref parent, ierror, context))
                        return false;

                    if (parent == null)
                        return true;

                    if (CompareID.SameID(parent.assignedToID, agent.contactID))
                    {
                        level = AccessLevel.Agent;
                        return true;
                    }
                }

                if (!accessibleSegmentIDs.Has(interaction.segmentID))
                    return true;

                level = AccessLevel.Agent;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            return true;
        }

        static string nameToAgentEmail;
        /// <summary>
        /// Sets ref canAccess when the calling agent may access agent email.
        /// </summary>
        public static bool ToAgentEmail(Contact callingAgent, AccessRights.Right.List accessRights, Sample.StringSet accessibleSegmentIDs, ref bool canAccess, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameToAgentEmail);
            try
            {
                canAccess = false;

                // Must be agent
                if (callingAgent == null || callingAgent.agentInfo == null)
                    return ierror.UserError(context, "Must be an agent.");

                // Must have access permission.
                if (!accessRights.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right) && !accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right))
                    return ierror.UserError(context, "Must have either Message Queue or Customer Info access right.");

                canAccess = true;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameToStockResponse;
        public static bool ToStockResponse(StockResponse stockResponse, Contact callingAgent, AccessRights.Right.List accessRights, Sample.StringSet accessibleSegmentIDs, ref bool canAccess, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameToStockResponse);
            try
            {
                canAccess = false;

                // Your Personal Responses can always be accessed.
                if (!Compare.Empty(stockResponse.contactID))
                {
                    if (callingAgent != null && CompareID.SameID(callingAgent.contactID, stockResponse.contactID))
                    {
                        canAccess = true;
                        return true;
                    }

                    // Administration access to the Agent may allow you to see other personal responses.
                    if (accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right))
                    {
                        canAccess = true;
                        return true;
                    }

                    return true;
                }

                // Access to Stock Response implies access to the public (within segments) ones.
                if (!accessRights.Has(context.tenant.accessRights.rightTabSegmentsStockResponses.right) &&
                    !accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right) &&
                    !accessRights.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right) &&
                    !accessRights.Has(context.tenant.accessRights.rightChatAnswer.right))
                    return true;

                if (!accessibleSegmentIDs.Has(stockResponse.segmentID))
                    return true;

                canAccess = true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            return true;
        }
    }
}
