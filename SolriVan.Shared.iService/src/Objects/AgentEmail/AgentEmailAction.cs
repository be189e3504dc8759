/*
 * Lists the actions an agent email can take, from NONE, the default zero value, to ASK_A_QUESTION.
 */
using System.Data.SqlClient;

#pragma warning disable 162

namespace SolriVan.Shared.iService.Objects.AgentEmail
    {
    public enum AgentEmailAction
        {
        NONE,
        SEND_EMAIL,
        SEND_SECURE,
        NOTE_PUBLIC,
        NOTE_PRIVATE,
        TICKET,
        ASK_A_QUESTION,
        }
    }
