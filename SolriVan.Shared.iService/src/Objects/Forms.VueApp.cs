/*
 * Registers the built-in forms of the Vue agent application, one call per form, each pairing a
 * form name and a short description with the name of an embedded resource in this assembly.
 * BuiltInVueApp takes no input, returns nothing and makes its calls in a fixed sequence, and what
 * happens to each form after that rests with BuiltInFormFromAssembly. The resource strings follow
 * the .NET manifest-resource naming pattern, so each one encodes the file's folder path under
 * BuiltInForms/vue with dots in place of slashes. Names, descriptions and resource strings are
 * plain literals that the compiler never checks against each other or against the embedded files.
 */
namespace SolriVan.Shared.iService.Objects
{
	public partial class Forms
	{
		/// <summary>
		/// Static, so it runs without a Forms instance, and BuiltInFormFromAssembly is called
		/// unqualified, so it must be a static member reachable from Forms. Every call passes, in
		/// order, the form name, a human-readable description and the resource name; all three are
		/// strings, so swapping two of them still compiles.
		/// </summary>
		public static void BuiltInVueApp()
		{
			// vueapp 
			BuiltInFormFromAssembly("vueapp", "Main agent application form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.app.html");
			// The only .js resource in the list; it is registered through the same call as the
			// HTML templates.
			BuiltInFormFromAssembly("vueapp-static-js", "JS for agent application that use iService variables.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.static.js");
            BuiltInFormFromAssembly("vueapp-sample", "Empty Vue form that includes utility functions..", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.sample.html");
			// Form names gain a group word such as templates, but the file names do not:
			// vueapp-templates-common maps to plain vue.common.html in the top vue folder.
			BuiltInFormFromAssembly("vueapp-templates-common", "All templates for common components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.common.html");
			BuiltInFormFromAssembly("vueapp-templates-menus", "Components for agent app menus.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.menus.html");
            // The login, forgot-password and reset-password panels sit directly in the vue folder,
            // like app.html, with file names that match their form names after the vueapp- prefix.
            BuiltInFormFromAssembly("vueapp-login", "Login panel components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.login.html");

			BuiltInFormFromAssembly("vueapp-forgot-password", "Forgot Password panel components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forgot-password.html");
            BuiltInFormFromAssembly("vueapp-reset-password", "Reset Password panel components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.reset-password.html");

            BuiltInFormFromAssembly("vueapp-templates-tables", "All templates table display components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.tables.html");
			BuiltInFormFromAssembly("vueapp-interaction", "All templates for interaction components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.interaction.html");
			// One of two names here without the vueapp- prefix (common-agent-chat is the other).
			// Its file is interactions-print.html, plural, while the name is singular, so copy
			// each string exactly rather than derive one from the other.
			BuiltInFormFromAssembly("interaction-print", "Interaction Print components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.interactions-print.html");
            // Admin panels live one folder deeper. vue.admin.admin.html is the file admin.html
            // inside the admin folder, so the repeated segment is a folder followed by a file
            // name.
            BuiltInFormFromAssembly("vueapp-templates-admin", "All templates for admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.admin.html");
			BuiltInFormFromAssembly("vueapp-admin-agents", "All Agents admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.agents.html");
			BuiltInFormFromAssembly("vueapp-admin-departments", "All Departments admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.departments.html");
			BuiltInFormFromAssembly("vueapp-admin-lists", "All Lists admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.lists.html");
			BuiltInFormFromAssembly("vueapp-admin-openid", "Open Id admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.openid.html");
			BuiltInFormFromAssembly("vueapp-admin-servicelevels", "Service Level admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.servicelevels.html");
			BuiltInFormFromAssembly("vueapp-admin-skills", "Skills admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.skills.html");
			BuiltInFormFromAssembly("vueapp-admin-usertypes", "User Types admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.usertypes.html");
			BuiltInFormFromAssembly("vueapp-admin-smtpout", "SMTP out admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.smtpout.html");
			BuiltInFormFromAssembly("vueapp-admin-mailinglists", "Mailing Lists admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.mailinglists.html");
            // Form names and file names diverge in this block: vueapp-admin-mailingcriteria maps
            // to mailing-criteria.html, vueapp-admin-mailings to mass-mailings.html and
            // vueapp-admin-massmessages to mailing-messages.html, so neither string can be rebuilt
            // from the other.
            BuiltInFormFromAssembly("vueapp-admin-mailingcriteria", "Mailing Criteria admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.mailing-criteria.html");
            BuiltInFormFromAssembly("vueapp-admin-mailings", "Mass Mailings admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.mass-mailings.html");
			BuiltInFormFromAssembly("vueapp-admin-masscampaign", "Mass Campaign admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.masscampaign.html");
			BuiltInFormFromAssembly("vueapp-admin-massmessages", "Mass Messages admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.mailing-messages.html");
			BuiltInFormFromAssembly("vueapp-admin-websites", "Websites admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.websites.html");
			BuiltInFormFromAssembly("vueapp-admin-alerts", "Websites admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.alerts.html");
            BuiltInFormFromAssembly("vueapp-admin-segment", "Segment admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment.html");
            // The segment forms use vueapp-segment- instead of vueapp-admin- in their names, yet
            // their files still sit in the admin folder. For example, segment-mailbox.html
            // resolves under vue.admin.
            BuiltInFormFromAssembly("vueapp-segment-mailboxes", "Segment Mailbox admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-mailbox.html");
			BuiltInFormFromAssembly("vueapp-segment-intproperties", "Segment Interaction Properties admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-intproperty.html");
			BuiltInFormFromAssembly("vueapp-segment-contactproperties", "Segment Contact Properties admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-contactproperty.html");
			BuiltInFormFromAssembly("vueapp-segment-stock-responses", "Segment Stock Responses admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-stock-responses.html");
            BuiltInFormFromAssembly("vueapp-segment-topics", "Segment Topics admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-topics.html");
			BuiltInFormFromAssembly("vueapp-segment-filters", "Segment Filters admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-filter.html");
			BuiltInFormFromAssembly("vueapp-segment-notifications", "Segment Notifications admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.segment-notifications.html");
            // Both customization forms read from the admin folder. The customer portal one uses
            // the file customer-portal-ui-customize.html, whose words are ordered differently from
            // its form name.
            BuiltInFormFromAssembly("vueapp-admin-customize", "Vueapp customization settings.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.customize.html");
			BuiltInFormFromAssembly("vueapp-admin-customize-customer-portal", "Vueapp customer portal ui customization settings.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.customer-portal-ui-customize.html");
			BuiltInFormFromAssembly("vueapp-admin-monitor", "Server monitor panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.admin.monitor.html");
            // default.default.html follows the same folder-then-file pattern as admin.admin.html:
            // the file default.html in the default folder. The dashboard forms below share that
            // folder.
            BuiltInFormFromAssembly("vueapp-templates-default", "All templates for default page components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.default.default.html");
			BuiltInFormFromAssembly("vueapp-dashboard", "Dashboard that is the default page of the app.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.default.dashboard.html");
			BuiltInFormFromAssembly("vueapp-dashboard-get-support", "Get Support component of the dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.default.dashboard-get-support.html");
			BuiltInFormFromAssembly("vueapp-dashboard-recent-interactions", "Recent interactions component of the dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.default.dashboard-recent-interactions.html");
			BuiltInFormFromAssembly("vueapp-dashboard-my-answers", "Recent answers component of the dashboard", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.default.dashboard-my-answers.html");
            // Folder segments from here on use underscores (forward_external, credit_memo,
            // agent_email, customer_info, quote_board, chats, forms, preview_dialer), while file
            // names keep hyphens. Each resource string must match the embedded name character for
            // character.
            BuiltInFormFromAssembly("vueapp-forward-external", "Forward External Page", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forward_external.forward-external.html");
            // The page's CSS is embedded as an .html file and registered exactly like the other
            // templates, under its own form name.
            BuiltInFormFromAssembly("vueapp-forward-external-css", "Forward External Page css", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forward_external.forward-external-css.html");
            // messagequeue.messagequeue.html is again folder then file: messagequeue.html in the
            // messagequeue folder. The inbox, search and manage forms that follow share that
            // folder.
            BuiltInFormFromAssembly("vueapp-templates-messagequeue", "All templates for message queue page components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.messagequeue.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-myinbox", "All templates for message queue my message inbox components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.myinbox.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-mypending", "All templates for message queue my pending inbox components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.mypending.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-myapprove", "All templates for message queue my messages to approve inbox components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.myapprove.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-search", "Interaction search template.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.messagequeue-search.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-manage-messages", "Manage messages components templates.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.manage-messages.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-manage-chats", "Manage chats components templates.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.manage-chats.html");
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-manage-kbarticles", "Manage KB Articles components templates.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.manage-kb-articles.html");
			// Keeps the messagequeue naming, but its file lives in the quote_board folder next to
			// the quote board forms further down. Moving the file means changing only this
			// resource string, not the form name.
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-manage-open-quotes", "Manage Open Quotes components templates.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.quote_board.manage-open-quotes.html");
			// Registered under a messagequeue name and read from loggedinagents.html in the
			// messagequeue folder. The description text is passed through unchanged like every
			// other description.
			BuiltInFormFromAssembly("vueapp-templates-messagequeue-manage-chatagents", "All Departments admin components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.messagequeue.loggedinagents.html");
            // Each feature group starts with its container template (credit-memo.html,
            // agent-email.html below), followed by that feature's page and admin panel from the
            // same folder.
            BuiltInFormFromAssembly("vueapp-templates-credit-memo", "All templates for credit memo components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.credit_memo.credit-memo.html");
			BuiltInFormFromAssembly("vueapp-credit-memo-answer", "Credit Memo Approve page template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.credit_memo.credit-memo-answer.html");
			BuiltInFormFromAssembly("vueapp-credit-memo-admin", "Credit Memo admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.credit_memo.credit-memo-admin.html");
            // The agent email forms all come from the agent_email folder. The admin panel here is
            // named vueapp-admin-manage-agent-email but reads agent-email-admin.html.
            BuiltInFormFromAssembly("vueapp-templates-agent-email", "All templates for agent email components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.agent_email.agent-email.html");
			BuiltInFormFromAssembly("vueapp-quick-agent-email", "Quick agent email component html.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.agent_email.quick-agent-email.html");
			BuiltInFormFromAssembly("vueapp-admin-manage-agent-email", "Agent Email admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.agent_email.agent-email-admin.html");



			// The customer_info folder supplies this whole group, including
			// my-stock-responses.html, which is registered under the singular name
			// vueapp-templates-my-stock-response.
			BuiltInFormFromAssembly("vueapp-templates-contact-details", "Customer details page template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.contact-details.html");
			BuiltInFormFromAssembly("vueapp-templates-custinfo", "All customer info pages templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.customer-info.html");
			BuiltInFormFromAssembly("vueapp-templates-custinfo-search", "Customer info search page template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.customer-search.html");
			BuiltInFormFromAssembly("vueapp-templates-custinfo-summary", "Customer summary pages templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.customer-summary.html");
			// Subscriptions reuses the summary description text, but points at its own file,
			// customer-subscriptions.html.
			BuiltInFormFromAssembly("vueapp-templates-custinfo-subscriptions", "Customer summary pages templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.customer-subscriptions.html");
			BuiltInFormFromAssembly("vueapp-templates-custinfo-contact", "All Contact info pages templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.customer-info-contact.html");
			BuiltInFormFromAssembly("vueapp-templates-my-stock-response", "All Contact info pages templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_info.my-stock-responses.html");

			// The quote board container comes first, then the open, admin and pending views, all
			// read from quote_board. manage-open-quotes.html from the same folder was registered
			// earlier under a messagequeue name.
			BuiltInFormFromAssembly("vueapp-templates-quote-board", "All html for quote board components.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.quote_board.quote-board.html");
			BuiltInFormFromAssembly("vueapp-quote-board-myopen", "Message queue my quotes component.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.quote_board.my-open-quotes.html");
			BuiltInFormFromAssembly("vueapp-quote-board-admin", "Quote Admin admin panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.quote_board.quote-admin.html");
			BuiltInFormFromAssembly("vueapp-quote-board-pending", "Quote pending view panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.quote_board.quote-board-pending.html");

            // The chat forms read from the chats folder. common-agent-chat carries no vueapp-
            // prefix, so a search by that prefix would miss it.
            BuiltInFormFromAssembly("vueapp-templates-chat", "All HTML templates for chats", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.chats.chat.html");
			BuiltInFormFromAssembly("common-agent-chat", "Common agent chat panel.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.chats.common-agent-chat.html");
            BuiltInFormFromAssembly("vueapp-chat2", "Vue chat 2 form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.chats.chat2.html");

            // forms.forms.html is the file forms.html inside the forms folder. The step, custom
            // and built-in form templates that follow share that folder, and each form name
            // differs from its file name.
            BuiltInFormFromAssembly("vueapp-templates-admin-forms", "All Admin Forms HTML templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forms.forms.html");
            BuiltInFormFromAssembly("vueapp-admin-step-forms", "All step Forms HTML templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forms.step-forms.html");
            BuiltInFormFromAssembly("vueapp-admin-forms", "Admin custom forms template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forms.admin-forms.html");
            BuiltInFormFromAssembly("vueapp-admin-forms-built-in", "Admin builtin forms template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.forms.form-builtin.html");

            // The preview dialer file previewdialer.html is read from the preview_dialer folder,
            // so its folder name and its file name differ only by the underscore.
            BuiltInFormFromAssembly("vueapp-previewdialer", "Preview Dialer templates", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.preview_dialer.previewdialer.html");

			// customer portal
			BuiltInFormFromAssembly("vueapp-customerportal-treeview", "Customer Portal treeview template", "SolriVan.Shared.iService.src.Objects.BuiltInForms.vue.customer_portal.customer-portal-treeview.html");
        }
	}
}
