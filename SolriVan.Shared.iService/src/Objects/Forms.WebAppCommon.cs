/*
 * Registers the web application's common built-in forms by calling BuiltInFormFromAssembly once
 * per form. Each call passes a form name, a one-line description and the dotted name of a resource
 * that holds the form's content. The method belongs to the partial Forms class, keeps no state of
 * its own and makes its calls in a fixed order from top to bottom. The entries cover shared page
 * chrome, Angular partials and directive views, agent operations, standalone pages, and dashboard
 * and portal pages.
 */
using System;

namespace SolriVan.Shared.iService.Objects
{
    public partial class Forms
    {
        /// <summary>
        /// Build Built In Forms for Web Application Common Form Types
        /// </summary>
        public static void BuiltInWebAppCommon()
        {
            // The first argument is the name the form is registered under and the third is a
            // resource path made of the namespace prefix, the folder chain under
            // src/Objects/BuiltInForms and the file name, joined with dots. A rename of the file
            // or its folder has to be mirrored in that third string.
            BuiltInFormFromAssembly("common-head", "Common <head> block for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-head.html");
            BuiltInFormFromAssembly("common-header", "Top navigation and logo for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-header.html");
            BuiltInFormFromAssembly("common-menu", "Side navigation for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-menu.html");
            BuiltInFormFromAssembly("common-settings-menu", "Right Side navigation for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-settings-menu.html");
            BuiltInFormFromAssembly("common-interaction", "HTML for interaction view and actions.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-interaction.html");
            BuiltInFormFromAssembly("common-login", "Login form for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-login.html");            
            BuiltInFormFromAssembly("common-agentchat", "Agent chat component for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-agentchat.html");
            BuiltInFormFromAssembly("interaction-properties", "Angular partials for interaction property display.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.interaction-properties.html");
            BuiltInFormFromAssembly("history-display", "Built in app interaction history table.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.history-display.html");
            BuiltInFormFromAssembly("stockresponse-picker", "Common stock response picker html.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.stockresponse-picker.html");
            BuiltInFormFromAssembly("common-partials", "Angular partials for common usage directives.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-partials.html");
            BuiltInFormFromAssembly("common-broadcast-message", "Broadcast message display section.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-broadcast-message.html");
            BuiltInFormFromAssembly("common-footer", "Footer/copyright for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-footer.html");
            // The resource name here ends at the file stem with no extension, so edits to it
            // cannot assume the .html suffix used by most other entries.
            BuiltInFormFromAssembly("common-openid-js", "JS for Open ID.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-openid-js");
            // This pair and the one below point at two resources, one with minimized and one with
            // non minimized includes, per their descriptions.
            BuiltInFormFromAssembly("common-javascript", "JS includes for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-javascript.html");
            BuiltInFormFromAssembly("common-javascript-dev", "JS includes (non minimized) for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-javascript-dev.html");
            // These two entries register the same resources as the two above under names prefixed
            // with ngappbuiltin-, so each of those resources backs two form names. Changing
            // common-javascript.html or common-javascript-dev.html affects both pairs.
            BuiltInFormFromAssembly("ngappbuiltin-common-javascript", "JS includes for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-javascript.html");
            BuiltInFormFromAssembly("ngappbuiltin-common-javascript-dev", "JS includes (non minimized) for web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.common-javascript-dev.html");
            BuiltInFormFromAssembly("threaded-interaction", "Template for interaction display inside search results or customer history (see the iserviceThreadedInteraction directive).", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.threaded-interaction.html");
            BuiltInFormFromAssembly("contact-history", "Contact history directive view.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.contact-history.html");
            BuiltInFormFromAssembly("contact-details", "Contact details directive view.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.contact-details.html");
            BuiltInFormFromAssembly("contact-inline-operation", "View for the directive that's a panel hosted inside customer search result rows that contains common contact operations (Agent Email, Create Ticker, Create Note).", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.contact-inline-operation.html");
            // This resource ends in .js rather than .html, so the suffix of the third argument
            // follows the real file type and is not a fixed .html tail.
            BuiltInFormFromAssembly("iservice-base-js", "Base Angular module for iService, generally holding server generated constants.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.iservice-base-js.js");
            BuiltInFormFromAssembly("agent-operation", "Agent operations common parts of agent email, notes and tickets.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.agent-operation.html");
            BuiltInFormFromAssembly("variables-and-stock-responses", "Variables and Stock Responses panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.variables-and-stock-responses.html");
            BuiltInFormFromAssembly("standard-interaction-answer", "Standard interaction answering form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.standard-interaction-answer.html");
            BuiltInFormFromAssembly("single-chat-details", "Single Chat Detail.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.single-chat-details.html");
            BuiltInFormFromAssembly("agent-operation-email", "Agent email form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.agent-operation-email.html");
            BuiltInFormFromAssembly("agent-operation-create-note", "Agent create note form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.agent-operation-create-note.html");
            BuiltInFormFromAssembly("agent-operation-create-ticket", "Agent create ticket form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.agent-operation-create-ticket.html");
            BuiltInFormFromAssembly("files-upload", "Common, system wide files upload and display widget.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.files-upload.html");
            BuiltInFormFromAssembly("interaction-property", "Interaction property directive view.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.interaction-property.html");
            BuiltInFormFromAssembly("interaction-property-field", "Interaction property field directive view.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.interaction-property-field.html");
            BuiltInFormFromAssembly("interaction-properties-display", "Displays summarized view of an interaction properties inside results tables.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.interaction-properties-display.html");
            BuiltInFormFromAssembly("interaction-field-display", "Displays summarized view of an interaction properties inside results tables.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.interaction-field-display.html");
            // The registered name single-properties-display and the resource file
            // single-property-display.html differ. Form names are therefore independent of file
            // stems, so find this form by its first argument, not by the file name.
            BuiltInFormFromAssembly("single-properties-display", "Displays single property in search table for each interaction.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.single-property-display.html");
            BuiltInFormFromAssembly("notification", "Displays notifications.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.notification.html");
            BuiltInFormFromAssembly("search-parameters", "Common view for search parameters form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.search-parameters.html");
            // From here on, some resources come from folders other than common, such as
            // forward_external and unsubscribe. The middle segment of the path changes while the
            // namespace prefix stays the same.
            BuiltInFormFromAssembly("forward-external", "Forward External answer page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.forward_external.forward-external.html");
            // The form name ends in .css while the resource ends in .css.html, so a form name may
            // carry a dot and an extension of its own.
            BuiltInFormFromAssembly("forward-external.css", "Forward External answer page css", "SolriVan.Shared.iService.src.Objects.BuiltInForms.forward_external.forward-external.css.html");
            // The unsubscribe page is the only entry loaded from the unsubscribe folder.
            BuiltInFormFromAssembly("unsubscribe", "Unsubscribe Page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.unsubscribe.unsubscribe.html");
            // reset-password returns to the common folder even though it sits among entries from
            // other folders.
            BuiltInFormFromAssembly("reset-password", "Agent reset password page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.reset-password.html");
            // These two forms split a custom agent form into the content placed inside <body> and
            // the content placed inside <head>, per their descriptions, and both load from the
            // agentapp_form folder.
            BuiltInFormFromAssembly("agentapp-form-body", "HTML for inside <body> tag of a custom form shown to an agent.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.agentapp_form.agentapp-form-body.html");
            BuiltInFormFromAssembly("agentapp-form-head", "HTML for inside <head> tag of a custom form shown to an agent.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.agentapp_form.agentapp-form-head.html");
            
            // The remaining entries come from the assigned_messages, dashboard and message_portal
            // folders, plus one more from common at the end.
            BuiltInFormFromAssembly("assigned-messages-count", "HTML for assigned messages count", "SolriVan.Shared.iService.src.Objects.BuiltInForms.assigned_messages.assigned-messages.html");
            // This entry and the next four load from the dashboard folder and are described as
            // dashboard forms and pages for interactions, answers, support, bugs and enhancements.
            BuiltInFormFromAssembly("my-interaction-form", "HTML for My interaction dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.my-interaction-form.html");
            BuiltInFormFromAssembly("my-answers-form", "HTML for My Answer Dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.my-answers-form.html");
            BuiltInFormFromAssembly("support-form", "HTML for Support form dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.support-form.html");
            BuiltInFormFromAssembly("submit-bug", "Submit Bug page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.submit-bug.html");
            BuiltInFormFromAssembly("submit-enhancement", "Submit Enhancement page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.submit-enhancement.html");
            // The page named dashboard lives in the same dashboard folder as the dashboard forms
            // registered just above it.
            BuiltInFormFromAssembly("dashboard", "Dashboard page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.dashboard.dashboard.html");
            BuiltInFormFromAssembly("message-portal", "Message Portal page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.message_portal.message-portal.html");
            // customerportal-tabs is described as the Message Portal KB page and shares the
            // message_portal folder with message-portal.
            BuiltInFormFromAssembly("customerportal-tabs", "Message Portal KB page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.message_portal.customerportal-tabs.html");
            // forgot-password sits after the portal entries but loads from the common folder, like
            // reset-password. No call here uses the result of another, so a new entry can be
            // placed anywhere in the list.
            BuiltInFormFromAssembly("forgot-password", "Agent forgot password page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.common.forgot-password.html");
        }
    }
}
