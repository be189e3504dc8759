/*
 * Accepts WebSocket upgrade requests and runs each connection's handling on a pool thread. The
 * handler resolves the tenant from the request's host, then opens the master and tenant database
 * connections in turn. When no chatGuid is given but an sid cookie is, it checks that a session
 * row exists with a non-empty first column. Any failed step ends the task early. The static
 * tenants table, keyed by tenant and then by contact or interaction, is shared by all requests.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.WebSockets;
using SolriVan.Shared.iService.Objects;
using Sample;

namespace SolriVan.Shared.iService
{
    public class WebsocketHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Per-tenant registry of open handlers; one contact or interaction can hold several
        /// handlers in its list.
        /// </summary>
        public class TenantSockets
        {
            public class AgentSocket
            {
                public string contactID;
                public List<WebsocketHttpHandler> sockets = new List<WebsocketHttpHandler>();
            }
            public class ChatSocket
            {
                public string interactionID;
                public List<WebsocketHttpHandler> sockets = new List<WebsocketHttpHandler>();
            }

            public string tenantID;
            /// <summary>
            /// Key: ContactID
            /// </summary>
            public StringTable<AgentSocket> agents = new StringTable<AgentSocket>();
            /// <summary>
            /// Key: InteractionID
            /// </summary>
            public StringTable<ChatSocket> chats = new StringTable<ChatSocket>();
        }
        /// <summary>
        /// Static, so it is process-wide and shared by every handler and request thread.
        /// </summary>
        public static StringTable<TenantSockets> tenants = new StringTable<TenantSockets>();

        public System.Net.WebSockets.WebSocket socket;

        #region IHttpHandler members

        bool IHttpHandler.IsReusable
        {
            // False makes ASP.NET create a new handler per request, so the socket field belongs to
            // one connection.
            get { return false; }
        }
        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            // Requests that are not WebSocket upgrades get no response from this handler.
            if (context.IsWebSocketRequest)
                context.AcceptWebSocketRequest(HandleWebSocket);
        }

        static string nameHandleWebSocket;
        public Task HandleWebSocket(AspNetWebSocketContext request)
        {
            // Read the request here: a closure holding an AspNetWebSocketContext does not load on Mono.
            var requestUri = request.RequestUri; var headers = request.Headers;
            var cookies = request.CookieCollection; var chatGuid = request.QueryString["chatGuid"];
            // Completing this task ends the WebSocket session, so each early return below closes
            // the connection.
            return Task.Run(() =>
            {
                // A root context with no caller, as this task starts its own call chain.
                var context = new Context(default(Context), ref nameHandleWebSocket);
                var ierror = new UserErrorImpl(Report.CreateReport(context));
                var domainName = Sample.Proxy.RequestHost(requestUri, headers);

                // Null when the request carries no sid cookie.
                var systemIdentifier = cookies["sid"]?.Value;
                var website = new Master();
                var connection = default(SolriVan.Shared.Database.Connection);
                if (!website.GetConnection(ref connection, ierror, context))
                    return;
                // Both connections are disposed when their using blocks exit, including on the
                // early returns.
                using (connection)
                {
                    // Updates Cache and checks for deleted-ness.
                    if (!website.CheckRefresh(connection, true, ierror, context))
                        return;
                    // Looked up by the host derived from the request URI and headers; a null
                    // result, checked next, ends handling.
                    var tenant = website.tenantsByDomain[domainName];
                    if(tenant == null)
                    {
                        return;
                    }
                    var tenantConnection = default(SolriVan.Shared.Database.Connection);
                    if(!tenant.GetConnection(ref tenantConnection, ierror, context))
                    {
                        return;
                    }
                    using (tenantConnection)
                    {
                        // It is possible to get websocket connections that don't represent a real question.
                        if (!CompareID.NotEmpty(chatGuid))
                        {
                            if (CompareID.NotEmpty(systemIdentifier))
                            {
                                using (var session = SolriVan.Shared.iService.Database.Procedures.iServiceSessionsGet.Invoke(context.connection, systemIdentifier, ierror, context))
                                {
                                    if (session == null)
                                    {
                                        return;
                                    }
                                    if (!session.Read())
                                    {
                                        return;
                                    }
                                    // An empty first column in the session row ends handling, as
                                    // does a null reader or a reader with no row.
                                    if (CompareID.EmptyID(session.GetString(0)))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                var streamClose = cookies.Count;
            });
        }
        #endregion
    }
}
