/*
 * Holds the template handlers that fill admin forms with mailboxes, filters, departments, skills
 * and access rights. Each class exposes a match test that looks at one named regex group, so the
 * FormMaker engine can pick the handler for a tag. A Repeat method collects a sorted list of IDs
 * and evaluates the tag body once per ID in a child FormMaker, storing the current ID in a block
 * local such as repeatMailboxID. A Value method resolves one entity through a Block source object,
 * then chooses a field by the param group, loading the entity only when the field needs it, and
 * encodes the result. Failures are passed back as false, and exceptions are handed to
 * ierror.ExceptionError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

using Sample;

using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects.FormMaker {
	/// <summary>
	/// Handles mailbox repeats in three list modes and single mailbox field values.
	/// </summary>
	public class AdminMailbox : IRepeat , IValue {
		/// <summary>
		/// Static, so every AdminMailbox instance shares this slot; it is passed by reference to
		/// each Context that Repeat builds. nameValue plays the same part for Value.
		/// </summary>
		static string nameRepeat;
		static string nameValue;

		/// <summary>
		/// Any non-empty mailboxesparam selects this handler. Repeat then acts only on "admin",
		/// "forward" or "segment". Any other value leaves the ID list empty, so the loop never runs
		/// and the result is empty output with success.
		/// </summary>
		public bool IsRepeatMatch(Match match) {
			return match.Groups["mailboxesparam"].Value.Length>0;
		}

		public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameRepeat);
			try {
				// The repeat prefix is lower-cased, and TrimOrDefault supplies "mailbox" as the
				// default. The prefix goes to every child FormMaker built in the loop below.
				string prefix=String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"mailbox");

				AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");

				StringTable<string> inputs=block.MakeValue<StringTable<string>>("inputs");
				StringTable<string> results=block.MakeValue<StringTable<string>>("results");

				// One list receives the IDs for every mode, and the same list object is passed to
				// each segment's MailboxesIDSorted call.
				List<string> mailboxIDsSorted=new List<string>();
				// In "admin" mode any one of three rights is enough: segment mailboxes, message
				// queue or customer info. Without them the list stays empty and nothing is
				// emitted.
				if(Compare.Comp(block.match.Groups["mailboxesparam"].Value,"admin")) {
					if(rightsAccess.Has(context.tenant.accessRights.rightTabSegmentsMailboxes.right) || rightsAccess.Has(context.tenant.accessRights.rightTabTopMessageQueue.right) || rightsAccess.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right)) {
						List<string> segmentIDsSorted=new List<string>();
						// The segments are walked in their sorted order. A failure in any lookup
						// stops the repeat and returns false.
						if(!context.tenant.segments.SegmentIDsSorted(ref segmentIDsSorted,ierror,context)) {
							return false;
						}
						foreach(string segmentID in segmentIDsSorted) {
							if(!context.tenant.mailboxes.MailboxesIDSorted(segmentID,ref mailboxIDsSorted,ierror,context)) {
								return false;
							}
						}
					}
				}

				// "forward" mode walks the same segments as "admin", but it is gated only by the
				// message queue right.
				if(Compare.Comp(block.match.Groups["mailboxesparam"].Value,"forward")) {
					if(rightsAccess.Has(context.tenant.accessRights.rightTabTopMessageQueue.right)) {
						List<string> segmentIDsSorted=new List<string>();
						if(!context.tenant.segments.SegmentIDsSorted(ref segmentIDsSorted,ierror,context)) {
							return false;
						}
						foreach(string segmentID in segmentIDsSorted) {
							if(!context.tenant.mailboxes.MailboxesIDSorted(segmentID,ref mailboxIDsSorted,ierror,context)) {
								return false;
							}
						}
					}
				}

				// "segment" mode lists the mailboxes of a single segment and also requires the
				// message queue right.
				if(Compare.Comp(block.match.Groups["mailboxesparam"].Value,"segment")) {
					if(rightsAccess.Has(context.tenant.accessRights.rightTabTopMessageQueue.right)) {
						string sid=block.match.Groups["Pid"].Value;
						// If no Pid is given in the tag, the segment comes from the block local
						// repeatSegmentID instead.
						if(CompareID.EmptyID(sid)) {
							sid=block.GetLocal<string>("repeatSegmentID");
						}
						else {
							// An explicit Pid is passed through ArticleList.ParameterString, which
							// writes the resolved value back into sid.
							ArticleList.ParameterString(sid,block,out sid);
						}
						if(!context.tenant.mailboxes.MailboxesIDSorted(sid,ref mailboxIDsSorted,ierror,context)) {
							return false;
						}
					}
				}

				// The end bound is read once before the loop starts. For example, 3 IDs give 3
				// evaluations of the body, with indexes 0, 1 and 2 and a total of 3.
				for(int iMailboxID=0,iMailboxIDEnd=mailboxIDsSorted.Count ; iMailboxID<iMailboxIDEnd ; ++iMailboxID) {
					// Each child FormMaker gets the prefix, its index and the total count, so
					// nested tags in the body are evaluated with this position.
					FormMaker formMaker=new FormMaker(parent,block,prefix,iMailboxID,iMailboxIDEnd);

					// The local is overwritten on each pass. The value-mailbox lookups inside the
					// body read the current ID from here, and after the loop the local still holds
					// the last ID.
					block.SetLocal("repeatMailboxID",mailboxIDsSorted[iMailboxID]);

					string repeatBody="";
					if(!formMaker.Evaluate(body,ref repeatBody,ierror,context)) {
						// When one body fails, the bodies already appended stay in repeatedBody,
						// and the method returns false.
						return false;
					}

					// The output is the plain concatenation of the evaluated bodies, in list
					// order.
					repeatedBody+=repeatBody;
				}

				return true;
			}
			catch(Exception exception) {
				// Any exception becomes the bool result of ExceptionError, so callers only ever
				// see success or failure.
				return ierror.ExceptionError(context,exception);
			}
		}

		public bool IsValueMatch(Match match) {
			return match.Groups["mailboxparam"].Value.Length>0;
		}

		/// <summary>
		/// Emits one field of one mailbox. A missing mailbox yields the branch's default text with
		/// success, and an unknown param yields an empty string.
		/// </summary>
		public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameValue);
			try {
				// The value is reset first, so every early return leaves a defined string behind.
				value="";

				Block.MailboxSource mailboxSource=new Block.MailboxSource("value-mailbox");
				// GetMailbox resolves which mailbox the tag refers to, using the match and the
				// block. The mailbox itself is loaded later, and only by the branches that read
				// its fields.
				if(!block.GetMailbox(match,mailboxSource,ierror,context)) {
					return false;
				}

				string param=match.Groups["mailboxparam"].Value;


				// The ID is encoded without loading the mailbox.
				if(Compare.Comp(param,"id")) {
					value=parent.EncodePlain(mailboxSource.GetID());
				}

				else if(Compare.Comp(param,"name") || Compare.Comp(param,"displayName")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					// When no mailbox is found, the result is success with the current value,
					// which is empty here. The branches below follow the same pattern.
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.displayName);
				}

				else if(Compare.Comp(param,"segmentID")) {
					// The segment ID comes from the mailboxes table by mailbox ID, without loading
					// the mailbox. The raw ID is written into value and then encoded in place.
					if(!context.tenant.mailboxes.GetMailboxSegmentID(mailboxSource.GetID(),ref value,ierror,context)) {
						return false;
					}
					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"segmentname")) {
					// Two lookups are needed: first mailbox to segment ID, then segment ID to
					// segment name.
					string SID=null;
					if(!context.tenant.mailboxes.GetMailboxSegmentID(mailboxSource.GetID(),ref SID,ierror,context)) {
						return false;
					}

					if(!context.tenant.segments.GetSegmentName(SID,ref value,ierror,context)) {
						return false;
					}
					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"isenabled")) {
					// Boolean fields start from the literal "false", so a missing mailbox still
					// produces valid boolean text. Encode, rather than EncodePlain, is used for
					// the non-string fields.
					value="false";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.enabled);
				}

				else if(Compare.Comp(param,"inProtocol")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.inProtocol);
				}

				else if(Compare.Comp(param,"inServer")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.inServer);
				}

				else if(Compare.Comp(param,"inPort")) {
					// For ports the default is an empty string, not a number, so a missing mailbox
					// produces no text.
					value="";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.inPort);
				}

				else if(Compare.Comp(param,"inEncrypt")) {
					value="false";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.inEncrypt);
				}

				else if(Compare.Comp(param,"inUsername")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.inUsername);
				}

				else if(Compare.Comp(param,"inPassword")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.inPassword);
				}

				else if(Compare.Comp(param,"outProtocol")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.outProtocol);
				}

				else if(Compare.Comp(param,"outServer")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.outServer);
				}

				else if(Compare.Comp(param,"outPort")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.outPort);
				}

				else if(Compare.Comp(param,"outEncrypt")) {
					value="false";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.outEncrypt);
				}

				else if(Compare.Comp(param,"outUsername")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.outUsername);
				}

				else if(Compare.Comp(param,"outPassword")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.outPassword);
				}

				else if(Compare.Comp(param,"ewsAppID")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.ewsAppID);
				}

				else if(Compare.Comp(param,"ewsSecret")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.ewsSecret);
				}

				else if(Compare.Comp(param,"ewsTenantID")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.ewsTenantID);
				}

				else if(Compare.Comp(param,"replyTo")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.replyTo);
				}

				else if(Compare.Comp(param,"topicID")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.topicID);
				}

				else if(Compare.Comp(param,"filterID")) {
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.EncodePlain(mailboxSource.mailbox.filterID);
				}

				else if(Compare.Comp(param,"userErrorCount")) {
					// The count defaults to "0" when no mailbox is found.
					value="0";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}
					value=parent.Encode(mailboxSource.mailbox.userErrorCount);
				}

				else if(Compare.Comp(param,"userErrors")) {
					// The default is an empty JSON array, so a missing mailbox still yields a
					// parsable list.
					value="[]";
					if(!mailboxSource.LoadMailbox(block,ierror,context)) {
						return false;
					}
					if(mailboxSource.mailbox==null) {
						return true;
					}

					List<Mailboxes.MailboxesUserErrorList> mailboxesUserErrorLists=new List<Mailboxes.MailboxesUserErrorList>();
					// The user-error procedure is called with the mailbox's string ID. A null
					// invocation means the call failed and the error is already reported, so false
					// is returned.
					using(SolriVan.Shared.Database.Invocation invocation=iServiceMailboxesUserErrorsGet.Invoke(context.connection,SolriVan.CompareID.StringID(mailboxSource.mailbox),ierror,context)) {
						if(invocation==null) {
							return false;
						}
						while(invocation.Read()) {
							Mailboxes.MailboxesUserErrorList mailboxesUserErrorList=new Mailboxes.MailboxesUserErrorList();
							// Column 0 must hold a DateTime, or the cast throws and the exception
							// handler reports it. ToUniversalTime treats a value of Unspecified
							// kind as local time, and "o" gives the ISO 8601 round-trip form
							// ending in Z.
							mailboxesUserErrorList.timeStamp=(DateTime)invocation.GetValue(0);
							mailboxesUserErrorList.timeUTC=mailboxesUserErrorList.timeStamp.ToUniversalTime().ToString("o");
							// Column 1 is the error message text. Rows are kept in the order the
							// procedure returns them.
							mailboxesUserErrorList.message=invocation.GetString(1);
							mailboxesUserErrorLists.Add(mailboxesUserErrorList);
						}
					}

					// The list is serialized to a JSON array by JavaScriptSerializer and then
					// passed through EncodeJson for the page.
					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(mailboxesUserErrorLists));
				}

				// Reached for every known param and also for unknown ones, which keep the empty
				// value set at the top.
				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}
	}


	/// <summary>
	/// Lists all filters for admin pages and emits single filter fields.
	/// </summary>
	public class AdminFilter : IRepeat ,IValue {
		static string nameRepeat;
		static string nameValue;

		public bool IsRepeatMatch(Match match) {
			// Unlike the mailbox handler, this repeat applies only when filtersparam equals
			// "admin".
			return Compare.Comp(match.Groups["filtersparam"].Value,"admin");
		}

		public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameRepeat);
			try {
				string prefix=String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"filter");

				Tenant tenant=block.GetLocal<Tenant>("tenant");
				string websiteID=block.GetLocal<string>("websiteID");
				Contact callingAgent=block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");

				SolriVan.Shared.Database.Connection connection=block.GetLocal<SolriVan.Shared.Database.Connection>("connection");

				// The filter list is built across every segment with no rights check. The same
				// list object is handed to FiltersIDSorted for each segment in turn.
				List<string> filterIDsSorted=new List<string>();
				List<string> segmentIDsSorted=new List<string>();
				if(!context.tenant.segments.SegmentIDsSorted(ref segmentIDsSorted,ierror,context)) {
					return false;
				}
				foreach(string segmentID in segmentIDsSorted) {
					if(!context.tenant.filters.FiltersIDSorted(segmentID,ref filterIDsSorted,ierror,context)) {
						return false;
					}
				}

				// Each pass exposes the current ID as repeatFilterID, which the nested filter
				// value tags read.
				for(int iFilterID=0,iFilterIDEnd=filterIDsSorted.Count ; iFilterID<iFilterIDEnd ; ++iFilterID) {
					FormMaker formMaker=new FormMaker(parent,block,prefix,iFilterID,iFilterIDEnd);

					block.SetLocal("repeatFilterID",filterIDsSorted[iFilterID]);

					string repeatBody="";
					if(!formMaker.Evaluate(body,ref repeatBody,ierror,context)) {
						return false;
					}

					repeatedBody+=repeatBody;
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}

		public bool IsValueMatch(Match match) {
			return match.Groups["filterparam"].Value.Length>0;
		}

		/// <summary>
		/// Follows the same pattern as the mailbox Value. The source resolves the filter, the param
		/// picks the field, and a missing filter returns success with the branch default.
		/// </summary>
		public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameValue);
			try {
				value="";

				Block.FilterSource filterSource=new Block.FilterSource("value-filter");
				if(!block.GetFilter(match,filterSource,ierror,context)) {
					return false;
				}

				string param=match.Groups["filterparam"].Value;

				if(Compare.Comp(param,"id")) {
					value=parent.EncodePlain(filterSource.GetID());
				}

				else if(Compare.Comp(param,"name")) {
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.EncodePlain(filterSource.filter.name);
				}

				else if(Compare.Comp(param,"segmentID")) {
					// The segment ID is read by filter ID without loading the filter, and it is
					// written raw before being encoded.
					if(!context.tenant.filters.GetFilterSegmentID(filterSource.GetID(),ref value,ierror,context)) {
						return false;
					}

					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"segmentname")) {
					string SID=null;
					if(!context.tenant.filters.GetFilterSegmentID(filterSource.GetID(),ref SID,ierror,context)) {
						return false;
					}

					if(!context.tenant.segments.GetSegmentName(SID,ref value,ierror,context)) {
						return false;
					}

					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"isgroup")) {
					// Every boolean flag below starts from "false", so a missing filter still
					// gives valid boolean text.
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.isGroup);
				}

				else if(Compare.Comp(param,"description")) {
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.EncodePlain(filterSource.filter.description);
				}

				else if(Compare.Comp(param,"expression")) {
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.EncodePlain(filterSource.filter.expression);
				}

				else if(Compare.Comp(param,"matchSubject")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchSubject);
				}

				else if(Compare.Comp(param,"matchBody")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchBody);
				}

				else if(Compare.Comp(param,"matchTo")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchTo);
				}

				else if(Compare.Comp(param,"matchFrom")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchFrom);
				}

				else if(Compare.Comp(param,"matchContactProperty")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchContactProperty);
				}

				else if(Compare.Comp(param,"matchAttachments")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.matchAttachments);
				}

				else if(Compare.Comp(param,"action")) {
					// The JSON literal "null" is the result when there is no filter, no action ID,
					// or no action found.
					value="null";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}

					Action action=null;
					// The action is loaded only when the filter has a non-empty action ID.
					// Otherwise action stays null and the branch returns the "null" literal.
					if(SolriVan.CompareID.NotEmpty(filterSource.filter.actionID)) {
						if(!context.tenant.actions.LoadAction(filterSource.filter.actionID,ref action,ierror,context)) {
							return false;
						}
					}

					if(action==null) {
						return true;
					}

					Action.ActionsAction wrap=null;
					// Wrap converts the action into ActionsAction, which is the shape that gets
					// serialized to JSON. A failed wrap returns false.
					if(!action.Wrap(ref wrap,ierror,context)) {
						return false;
					}
					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(wrap));
				}

				else if(Compare.Comp(param,"runAllChildren")) {
					value="false";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.Encode(filterSource.filter.runAllChildren);
				}

				else if(Compare.Comp(param,"childIDs")) {
					// The child IDs are serialized as they are stored on the filter; a missing
					// filter yields "[]".
					value="[]";
					if(!filterSource.LoadFilter(block,ierror,context)) {
						return false;
					}
					if(filterSource.filter==null) {
						return true;
					}
					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(filterSource.filter.childIDs));
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}
	}


	/// <summary>
	/// Lists departments and emits department fields, some of which are gated by the admin
	/// departments right.
	/// </summary>
	public class AdminDepartment : IRepeat ,IValue {
		static string nameRepeat;
		static string nameValue;

		public bool IsRepeatMatch(Match match) {
			return Compare.Comp(match.Groups["departmentsparam"].Value,"admin");
		}

		/// <summary>
		/// Iterates every department ID from DepartmentIDsSorted with no rights check, setting
		/// repeatDepartmentID on each pass.
		/// </summary>
		public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameRepeat);
			try {
				string prefix=String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"department");

				List<string> departmentIDsSorted=new List<string>();
				if(!context.tenant.departments.DepartmentIDsSorted(ref departmentIDsSorted,ierror,context)) {
					return false;
				}

				for(int iDepartmentID=0,iDepartmentIDEnd=departmentIDsSorted.Count ; iDepartmentID<iDepartmentIDEnd ; ++iDepartmentID) {
					FormMaker formMaker=new FormMaker(parent,block,prefix,iDepartmentID,iDepartmentIDEnd);

					block.SetLocal("repeatDepartmentID",departmentIDsSorted[iDepartmentID]);

					string repeatBody="";
					if(!formMaker.Evaluate(body,ref repeatBody,ierror,context)) {
						return false;
					}

					repeatedBody+=repeatBody;
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}

		public bool IsValueMatch(Match match) {
			return match.Groups["departmentparam"].Value.Length>0;
		}

		public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameValue);
			try {
				value="";

				Block.DepartmentSource departmentSource=new Block.DepartmentSource("value-department");
				if(!block.GetDepartment(match,departmentSource,ierror,context)) {
					return false;
				}

				string param=match.Groups["departmentparam"].Value;


				string repeatDepartmentID=block.GetLocal<string>("repeatDepartmentID");

				// The ID is emitted only when it is non-empty; otherwise value stays as the empty
				// string.
				if(Compare.Comp(param,"id")) {
					string id=departmentSource.GetDepartmentID();
					if(SolriVan.CompareID.NotEmpty(id)) {
						value=parent.EncodePlain(id);
					}
				}

				else if(Compare.Comp(param,"name")) {
					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}
					value=parent.EncodePlain(departmentSource.department.name);
				}

				else if(Compare.Comp(param,"description")) {
					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}
					value=parent.EncodePlain("");
				}

				else if(Compare.Comp(param,"segmentnames")) {
					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}

					// Without the admin departments right the result is success with an empty
					// value, so the names are simply hidden rather than reported as an error.
					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminDepartments.right)) {
						return true;
					}

					// The segment names are sorted and joined with ", ". For example, segments
					// named North and East would give "East, North".
					if(!context.tenant.segments.NamesSortedJoined(departmentSource.department.segmentIDs,", ",ref value,ierror,context)) {
						return false;
					}
					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"skillnames")) {
					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}

					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminDepartments.right)) {
						return true;
					}

					if(!context.tenant.skills.NamesSortedJoined(departmentSource.department.skillIDs,", ",ref value,ierror,context)) {
						return false;
					}
					value=parent.EncodePlain(value);
				}

				else if(Compare.Comp(param,"skills")) {
					// The list variants default to "[]" and return it unchanged when the
					// department is missing or the right is absent.
					value="[]";

					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}

					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminDepartments.right)) {
						return true;
					}

					// Only the Values of the department's skill collection are copied into a plain
					// list before serialization.
					List<string> skillIDs=new List<string>(departmentSource.department.skillIDs.Values);

					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(skillIDs));
				}

				else if(Compare.Comp(param,"segments")) {
					value="[]";

					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}

					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminDepartments.right)) {
						return true;
					}

					List<string> segmentIDs=new List<string>(departmentSource.department.segmentIDs.Values);

					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(segmentIDs));
				}

				else if(Compare.Comp(param,"deleteeffects")) {
					// For delete effects the default is "{}". Unlike the other gated fields, a
					// missing admin departments right returns false here, not success.
					value="{}";

					if(!departmentSource.LoadDepartment(block,ierror,context)) {
						return false;
					}
					if(departmentSource.department==null) {
						return true;
					}

					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminDepartments.right)) {
						return false;
					}

					// DepartmentsDeleteEffectResult.For fills the result for this department, and
					// the whole object is serialized to JSON.
					Departments.DepartmentsDeleteEffectResult departmentsDeleteEffectResult=new Departments.DepartmentsDeleteEffectResult();
					if(!departmentsDeleteEffectResult.For(departmentSource.department,ierror,context)) {
						return false;
					}

					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(departmentsDeleteEffectResult));
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}
	}


	/// <summary>
	/// Lists skills and emits skill fields.
	/// </summary>
	public class AdminSkill : IRepeat ,IValue {
		static string nameRepeat;
		static string nameValue;

		public bool IsRepeatMatch(Match match) {
			return Compare.Comp(match.Groups["skillsparam"].Value,"admin");
		}

		public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameRepeat);
			try {
				AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
				// Either the admin tools right or the message queue right lets the repeat run.
				// Without both, it returns success with no output.
				if(!rightsAccess.Has(context.tenant.accessRights.rightTabTopAdminTools.right) && !rightsAccess.Has(context.tenant.accessRights.rightTabTopMessageQueue.right)) {
					return true;
				}

				string prefix=String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"skill");

				// CheckRefresh is run on the skills collection before skillsByID is read, and a
				// failed refresh stops the repeat.
				if(!context.connection.CheckRefresh(ierror,context,context.tenant.skills)) {
					return false;
				}

				// The skills are iterated in the order of the skillsByID Items array, and each
				// skill's skillID is exposed as repeatSkillID.
				Skill[] skillsSorted=context.tenant.skills.skillsByID.Items;

				for(int iSkill=0,iSkillEnd=skillsSorted.Length ; iSkill<iSkillEnd ; ++iSkill) {
					FormMaker formMaker=new FormMaker(parent,block,prefix,iSkill,iSkillEnd);

					block.SetLocal("repeatSkillID",skillsSorted[iSkill].skillID);

					string repeatBody="";
					if(!formMaker.Evaluate(body,ref repeatBody,ierror,context)) {
						return false;
					}

					repeatedBody+=repeatBody;
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}



		public bool IsValueMatch(Match match) {
			return match.Groups["skillparam"].Value.Length>0;
		}

		public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameValue);
			try {
				value="";

				Block.SkillSource skillSource=new Block.SkillSource("value-skill");
				if(!block.GetSkill(match,skillSource,ierror,context)) {
					return false;
				}

				string param=match.Groups["skillparam"].Value;

				// When the source already holds a skill ID, it is emitted without loading the
				// skill. Otherwise the skill is loaded and its own ID is used.
				if(Compare.Comp(param,"id")) {
					if(skillSource.skillID!=null) {
						value=parent.EncodePlain(skillSource.skillID);
					}
					else {
						if(!skillSource.LoadSkill(block,ierror,context)) {
							return false;
						}
						if(skillSource.skill==null) {
							return true;
						}
						value=parent.EncodePlain(skillSource.skill.skillID);
					}
				}
				
				else if(Compare.Comp(param,"name")) {
					if(!skillSource.LoadSkill(block,ierror,context)) {
						return false;
					}
					if(skillSource.skill==null) {
						return true;
					}
					value=parent.EncodePlain(skillSource.skill.name);
				}

				else if(Compare.Comp(param,"intpropertyID")) {
					if(!skillSource.LoadSkill(block,ierror,context)) {
						return false;
					}
					if(skillSource.skill==null) {
						return true;
					}
					// The property ID comes from CompareID.GetID applied to the skill's property.
					value=parent.EncodePlain(SolriVan.CompareID.GetID(skillSource.skill.property));
				}

				else if(Compare.Comp(param,"propertyvalue")) {
					if(!skillSource.LoadSkill(block,ierror,context)) {
						return false;
					}
					if(skillSource.skill==null) {
						return true;
					}
					value=parent.EncodePlain(skillSource.skill.propertyValue);
				}

				else if(Compare.Comp(param,"deleteeffects")) {
					value="{}";

					if(!skillSource.LoadSkill(block,ierror,context)) {
						return false;
					}
					if(skillSource.skill==null) {
						return true;
					}

					// As with departments, a missing admin skills right makes delete effects
					// return false, with value still "{}".
					AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
					if(!rightsAccess.Has(context.tenant.accessRights.rightTabAdminSkills.right)) {
						return false;
					}

					Skills.SkillsDeleteEffectResult skillsDeleteEffectResult=new Skills.SkillsDeleteEffectResult();
					if(!skillsDeleteEffectResult.For(skillSource.skill,ierror,context)) {
						return false;
					}

					value=parent.EncodeJson(new JavaScriptSerializer().Serialize(skillsDeleteEffectResult));
				}

				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}
	}

	/// <summary>
	/// Emits the tenant's full list of access rights as JSON for admin tools pages.
	/// </summary>
	public class AdminAccessRights : IValue {
		static string nameValue;

		public bool IsValueMatch(Match match) {
			return match.Groups["accessrights"].Value.Length>0;
		}

		public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller) {
			Context context=new Context(caller,ref nameValue);
			try {
				// The default is an empty JSON array, which is also what a caller without the
				// admin tools right receives, together with success.
				value="[]";

				AccessRights.Right.List rightsAccess=block.MakeValue<AccessRights.Right.List>("accessRights");
				if(!rightsAccess.Has(context.tenant.accessRights.rightTabTopAdminTools.right)) {
					return true;
				}

				// Every right from rightsByID.Items is serialized in that array's order, with no
				// filtering by the caller's own rights.
				AccessRights.Right[] rightsSorted=context.tenant.accessRights.rightsByID.Items;

				value=parent.EncodeJson(new JavaScriptSerializer().Serialize(rightsSorted));
				return true;
			}
			catch(Exception exception) {
				return ierror.ExceptionError(context,exception);
			}
		}
	}
}
