/*
 * Edits a "create note" action step through nine free-form inputs: contact ID, parent interaction
 * ID, subject, topic ID, HTML body, note text, property group, result name and a public/private
 * checkbox. Page_Load creates the inputs, and Page_Render lays them out with hints on the $input
 * and $result syntax. SaveData copies each input into an ActionsActionNote field of the same name,
 * and LoadData copies the fields back. No lists are fetched from the proxy.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using Sample;
using SampleProxy.iService;
using MatchList = System.Collections.Generic.List<System.Collections.Generic.Dictionary <string,object>>;

namespace SolriVan.iService.WebApp.PageObject.Admin {
	public class ActionStepNote : PageObjectDynamic {

		public ActionStep			container;

		public TextBox				contactID;
		public TextArea				bodyHtml;
		public TextArea				note;
		public TextBox				subject;
		public TextBox				topicID;
		public TextBox				resultName;
		public CheckBox				isPublic;
		public TextBox				groupName;
		public TextBox				parentID;

		public ActionStepNote(string ID,PageCommon Page,ActionStep container) : base(ID,Page)
		{
			this.container = container;
		}

		public override void Page_Load ()
		{
			base.Page_Load();
			contactID		= new TextBox   (ID+"ContactID",this,"","contact-id");
			bodyHtml   		= new TextArea  (ID+"BodyHtml",this,"","body htmleditor");
			note    		= new TextArea  (ID+"Note",this,"","note");
			subject			= new TextBox	(ID+"Subject",this,"","subject");
			topicID			= new TextBox	(ID+"TopicID",this,"","topic-id");
			resultName		= new TextBox	(ID+"ResultName",this,"","result-name");
			// The checkbox starts checked, so a new note defaults to public.
			isPublic		= new CheckBox	(ID+"IsPublic",this,true,"Public Note (Unchecked for Private)");
			groupName		= new TextBox	(ID+"GroupName",this,"","group-name");
			parentID		= new TextBox	(ID+"ParentID",this,"","parent-id");
		}

		public void Page_LoadComplete ()
		{
			IsVisible();
			base.Page_LoadComplete();
		}

		public void Page_Render ()
		{
			if (!IsVisible()) return;
			StringBuilder	sb = new StringBuilder();
			AppendLine   (sb,"<div class=\"action-step-note\">");
			FormatLine   (sb,"    <h4>Create Note</h4>");
			FormatLine	 (sb,"    {0}<br />",isPublic.Html(true));
			FormatLine	 (sb,"    Contact ID: {0}<br />",contactID.Html(true));
			FormatLine	 (sb,"    Parent Interaction ID: {0}<br />",parentID.Html(true));
			// The placeholders are in reverse order: {1} is the subject and {0} the topic ID, so
			// the subject box renders first.
			FormatLine	 (sb,"    Subject: {1} &nbsp; &nbsp; Topic ID: {0}<br />",topicID.Html(true),subject.Html(true));
			// The body uses HtmlEditor rather than Html, which pairs with the "htmleditor" CSS
			// class given to bodyHtml in Page_Load.
			FormatLine	 (sb,"    Body: <br />{0}<br />Note:<br />{1}<br />",bodyHtml.HtmlEditor(true),note.Html(true));
			FormatLine	 (sb,"    Property Group: {0} *Specified with $input ... -group'xxx'$<br />",groupName.Html(true));
			// The result name is what later steps reference through $result -id'name'$.
			FormatLine	 (sb,"    Result Name: {0}  *Can be referenced in other steps as $result -id'name'$<br />",resultName.Html(true));
			AppendLine   (sb,"</div>");
			WriteHtml(ref sb);
		}

		public ActionsActionStep SaveData ()
		{
			ActionsActionStep	  step = new ActionsActionStep();
			step.note				   = new ActionsActionNote();
			// Every value is copied as entered, with no check for empty strings.
			step.note.isPublic		   = isPublic.Get();
			step.note.bodyHtml		   = bodyHtml.Get();
			step.note.contactID		   = contactID.Get();
			step.note.note			   = note.Get();
			step.note.resultName	    = resultName.Get();
			step.note.subject		   = subject.Get();
			step.note.topicID		   = topicID.Get();
			step.note.groupName		   = groupName.Get();
			step.note.parentID	  	   = parentID.Get();
			return(step);
		}

		public void LoadData (ActionsActionNote step)
		{
			isPublic.Set	 (step.isPublic);
			bodyHtml.Set	 (step.bodyHtml);
			contactID.Set	 (step.contactID);
			note.Set	     (step.note);
			resultName.Set   (step.resultName);
			subject.Set		 (step.subject);
			topicID.Set		 (step.topicID);
			groupName.Set	 (step.groupName);
			parentID.Set  	 (step.parentID);
		}

	} // class end

} // namespace end
