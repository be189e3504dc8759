#pragma warning disable 1591
namespace Sample
{
	using System;
	using System.Web;
	using System.Text.RegularExpressions;

	// Object-less structure to collect a bunch of helper regular expressions.
	public static class Regex
	{
		// Regex to parse for named groups in regex
		public static System.Text.RegularExpressions.Regex regexLabel = new System.Text.RegularExpressions.Regex(@"\(\?[<][^>]+[>]");

		// Class that helps with completely guaranteeing the syntax of Portal Macros
		public class VariableRegex
		{
			/// <summary>
			/// One entry per macro keyword the regex accepts, in the same order their fragments
			/// appear in the compiled pattern; each entry's patternHtml is filled in by the
			/// constructors below.
			/// </summary>
			public Variable[] variables;
			/// <summary>
			/// Compiled once per instance from the full pattern, named groups included, so a match
			/// exposes groups like id or customhtml by name.
			/// </summary>
			public System.Text.RegularExpressions.Regex regex;

			/// <summary>
			/// Wraps an already complete pattern, as actionInputResult does, so it can be handled
			/// through the same variables array as the assembled regexes.
			/// </summary>
			public VariableRegex(string name, string pattern, RegexOptions options)
			{
				// An invalid pattern throws here. Every instance is built in a static field
				// initializer, so that would surface as a TypeInitializationException on first use
				// of the outer class.
				regex = new System.Text.RegularExpressions.Regex(pattern, options);
				// Single-element array. The Variable gets only a name and a display copy; its
				// before, open, parts and close stay null because nothing is assembled from
				// pieces.
				this.variables = new Variable[] { new Variable(name, pattern) };
			}

			/// <summary>
			/// Assembles the pattern as open + for each variable (before + variable.open + every
			/// part + variable.close) + close. For loginNameRegex this gives
			/// [$](?&lt;loginname&gt;loginname)( +((?&lt;customhtml&gt;-customhtml)|(-id
			/// *'(?&lt;id&gt;[^']+)')))*[$].
			/// </summary>
			public VariableRegex(string open, Variable[] variables, string close, RegexOptions options)
			{
				// Keeps the caller's array itself, and the loop below writes patternHtml into
				// those same Variable objects.
				this.variables = variables;
				// The outer open starts the pattern. In blockRegex and valueRegex it is [$]( and
				// the matching ) sits in the close )[$], so all variables become alternatives
				// inside one group between two dollar signs.
				string pattern = Pointer.KeepNotNull(open);
				// Variables are appended in array order, so the array order is the order of the
				// alternatives in the regex; at a given position the first alternative that
				// matches is taken.
				foreach (Variable variable in variables)
				{
					// Plain assignment, not +=, so each variable's display copy restarts from the
					// outer open. The outer open is HTML-encoded but not passed through
					// regexLabel, unlike the other pieces.
					variable.patternHtml = HttpUtility.HtmlEncode(Pointer.KeepNotNull(open));
					// Appended without a null guard; C# string concatenation treats null as empty,
					// so the null before of single-variable regexes adds nothing. In blockRegex
					// the first before is empty and the rest are |, which is what turns the
					// keywords into alternatives. before never enters patternHtml, so each display
					// reads as a macro on its own.
					pattern += variable.before;
					// The variable's opening usually holds the keyword and opens the repeated
					// option group, for example (?<loginname>loginname)( +( leaves two groups open
					// for close to finish.
					pattern += Pointer.KeepNotNull(variable.open);
					// regexLabel turns each (?<name> into a bare (, so (?<loginname>loginname)( +(
					// is shown as (loginname)( +(.
					variable.patternHtml += HttpUtility.HtmlEncode(regexLabel.Replace(Pointer.KeepNotNull(variable.open), "("));
					// Separator placed before the variable's close in the display: it stays empty
					// when the variable has no parts, and is <br /> after at least one part, so
					// close goes on its own line only then.
					string patternHtml = "";
					// Parts are passed through Pointer.KeepNotNull because some variables, such as
					// else and endif in blockRegex, pass null parts.
					foreach (string patternItem in Pointer.KeepNotNull(variable.parts))
					{
						patternHtml = "<br />";
						// Parts are joined with nothing between them; the alternation bars are
						// inside the part strings themselves, since every part after the first
						// begins with |.
						pattern += patternItem;
						// Each option goes on its own display line indented by four non-breaking
						// spaces. For example (?<customhtml>-customhtml) becomes <br
						// />&nbsp;&nbsp;&nbsp;&nbsp;(-customhtml), with every named-group label in
						// the part stripped, not just the first.
						variable.patternHtml += patternHtml + "&nbsp;&nbsp;&nbsp;&nbsp;" + HttpUtility.HtmlEncode(regexLabel.Replace(patternItem, "("));
					}
					// The variable's close finishes the groups its open started: )) closes the
					// option alternation and the repeat group, and * lets the options appear any
					// number of times, including none.
					pattern += Pointer.KeepNotNull(variable.close);
					// Continuing the loginname example, the display so far is [$](loginname)( +(
					// then the two indented part lines, then <br />))*. For a variable without
					// parts, the close follows the open directly.
					variable.patternHtml += patternHtml + HttpUtility.HtmlEncode(regexLabel.Replace(Pointer.KeepNotNull(variable.close), "("));
					variable.patternHtml += HttpUtility.HtmlEncode(regexLabel.Replace(Pointer.KeepNotNull(close), "("));
				}
				pattern += Pointer.KeepNotNull(close);
				// The options come from the caller unchanged; all assembled fields here pass
				// IgnoreCase, so $IF -More$ matches as well as $if -more$, and linkRegex is the
				// only one without Singleline.
				regex = new System.Text.RegularExpressions.Regex(pattern, options);
			}

			/// <summary>
			/// One macro keyword: the fragments from which VariableRegex assembles its pattern,
			/// plus the HTML display copy of that fragment.
			/// </summary>
			public class Variable
			{
				/// <summary>
				/// Key chosen by the caller, for example if or endrepeat; it is only stored here
				/// and is not used when the pattern is assembled.
				/// </summary>
				public string name;
				/// <summary>
				/// Text inserted ahead of this variable in the combined pattern, an empty string or
				/// | in the multi-keyword regexes and null elsewhere; it is never shown in
				/// patternHtml.
				/// </summary>
				public string before;
				/// <summary>
				/// Start of the variable's pattern. In blockRegex, ((?&lt;if&gt;if)( +( leaves
				/// three groups open, and the close ))*) closes the alternation, the repeat group
				/// and the outer wrapper.
				/// </summary>
				public string open;
				/// <summary>
				/// Option alternatives concatenated in order; null is allowed for keywords without
				/// options, such as else, endif and endrepeat.
				/// </summary>
				public string[] parts;
				/// <summary>
				/// Closes what open left open, for example ))* for two open groups or ))*) for
				/// three; it may be null when open is self-contained, such as (?&lt;else&gt;else).
				/// </summary>
				public string close;
				/// <summary>
				/// HTML-encoded, label-free rendering of the pattern. It is set by the two-argument
				/// constructor, or by the assembling VariableRegex constructor, which overwrites
				/// it.
				/// </summary>
				public string patternHtml;

				/// <summary>
				/// For a variable whose whole pattern is already one string; no fragments are
				/// stored, so only name and patternHtml are set.
				/// </summary>
				public Variable(string name, string pattern)
				{
					this.name = name;
					// regexLabel is a field of the outer class declared above every VariableRegex
					// field; static initializers run in textual order, so it is already built when
					// these fields are constructed, and moving it below them would leave it null
					// here. Every (?<name> in the pattern becomes (, then the result is
					// HTML-encoded.
					this.patternHtml = HttpUtility.HtmlEncode(regexLabel.Replace(pattern, "("));
				}

				/// <summary>
				/// Stores the fragments only; patternHtml stays null until this object is passed to
				/// the assembling VariableRegex constructor, which writes it.
				/// </summary>
				public Variable(string name, string before, string open, string[] parts, string close)
				{
					this.name = name;
					this.before = before;
					// The parts array is kept as given, so a null array stays null here and is
					// handled when the pattern is assembled.
					this.parts = parts;
					this.open = open;
					this.close = close;
				}
			}
		}

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $loginname$ extended syntax
		public static VariableRegex loginNameRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"loginname",
					null,
					@"(?<loginname>loginname)( +(",
					new string[] { @"(?<customhtml>-customhtml)", @"|(-id *'(?<id>[^']+)')" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $loginpassword$ extended syntax
		public static VariableRegex loginPasswordRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"loginpassword",
					null,
					@"(?<loginpassword>loginpassword)( +(",
					new string[] { @"(?<customhtml>-customhtml)", @"|(-id *'(?<id>[^']+)')" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $input$ extended syntax
		public static VariableRegex inputRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"input",
					null,
					@"input( +(",
					new string[] {
						@"(-id *'(?<id>[^']+)')",
						@"|(?<customhtml>-customhtml)",
						@"|(-confirm *'(?<confirmid>[^']+)')",
						@"|(?<required>-required)",
						@"|(?<textarea>-textarea)",
						@"|(-group *'(?<group>[^']+)')",
						@"|(-contactProperty *(?<cpid>\d+) *('(?<cpname>[^']+)'))",
						@"|(-interactionProperty *(?<intid>\d+) *('(?<intname>[^']+)'))",
						@"|(?<password>-password)",
						@"|(?<firstname>-firstname)",
						@"|(?<lastname>-lastname)",
						@"|(?<email>-email *(\((?<emailparam>(self))\))?)",
						@"|(-description *'(?<descriptionid>[^']+)')",
						@"|(?<topics>-topics *(\((?<topicparam>[^\)]+)\))?)",
						@"|(-addtolist *(?<addtolistid>\d+) *('(?<addtolistname>[^']+)'))",
						@"|(-addtocampaign *(?<addtocampaignid>\d+) *('(?<addtocampaignname>[^']+)'))",
						@"|(-myaccount *(\((?<myaccountparam>(list|campaign|article))\)))"
					},
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $fileupload$ extended syntax
		public static VariableRegex fileUploadRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"fileupload",
					null,
					@"fileupload( +(",
					new string[] { @"(-nameprefix *'(?<nameprefix>[^']+)')",  @"|(-group *'(?<group>[^']+)')" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $link$ extended syntax
		public static VariableRegex linkRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"link",
					null,
					@"link((?<img>img)|(?<a>a))? +(?<name>\w+)( +(",
					new string[] { @"(-url *'(?<url>[^']+)')", @"|(?<def>-def)", @"|(-value *'(?<value>[^']+)')", @"|(-text *'(?<text>[^']+)')" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $if...$...$else$...$endif$ extended syntax
		public static VariableRegex blockRegex = new VariableRegex(
			@"[$](",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"if",
					@"",
					@"((?<if>if)( +(",
					new string[] {
						@"(?<more>-more)",
						@"|(?<checked>-checked)",
						@"|(?<myaccountlists>-myaccountlists)",
						@"|(?<myaccountcampaigns>-myaccountcampaigns)",
						@"|(?<myaccountarticles>-myaccountarticles)",
						@"|(?<ispostback>-ispostback)",
						@"|(?<submitsuccess>-submitsuccess)",
						@"|(?<beforeaction>-beforeaction)",
						@"|(?<lasteval>-lasteval)",
						@"|(?<loggedin>-loggedin)",
						@"|(?<iftopictree>-topictree *(\((?<iftopictreeparam>(findanswer))\)))",
						@"|(-openid *(\((?<openid>(any|google|azure))\)))",
						@"|(-fieldregex *'(?<fieldregexid>[^']+)' *=? *'(?<fieldregex>[^']*)')",
						@"|(-articlelist *(\((?<ifarticlelistparam>(topic|search))\)))|(-Ptopic *'(?<Ptopic>[^']+)')|(-Psearchid *'(?<Psearchid>[^']+)')|(-Ppagenum *'(?<Ppagenum>[^']+)')|(-Pperpage *'(?<Pperpage>[^']+)')|(-Psort *'(?<Psort>[^']+)')|(-Precursive *'(?<Precursive>[^']+)')",
						@"|(?<article>-article)|(-Pid *'(?<Pid>[^']+)')",
						@"|(-(?<interactionsourceparam>(question|answer|interaction)) *(\((?<interactionparam>(attachments))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-chat *(\((?<ifchatparam>(available))\)))|(-Ptopic *'(?<Ptopic>[^']+)')",
						@"|(?<ifdomainuser>-domainuser)"
					},
					@"))*)"
				),
				new VariableRegex.Variable(
					"else",
					@"|",
					@"(?<else>else)",
					null,
					null
				),
				new VariableRegex.Variable(
					"endif",
					@"|",
					@"(?<endif>endif)",
					null,
					null
				),
				new VariableRegex.Variable(
					"repeat",
					@"|",
					@"((?<repeat>repeat)( +(",
					new string[] {
						@"(-prefix *'(?<repeatprefix>[^']+)')",
						@"|(?<myaccountlists>-myaccountlists)",
						@"|(?<myaccountcampaigns>-myaccountcampaigns)",
						@"|(?<myaccountarticles>-myaccountarticles)",
						@"|(-diag *(\((?<diagparam>(regex|builtinforms|inputs))\)))",
						@"|(-topics *(\((?<topicsparam>(findanswer|admin|deleted|mqsupervise))\)))",
						@"|(?<topictree>-topictree *(\((?<topictreeparam>(findanswer))\)))",
						@"|(?<articlelist>-articlelist *(\((?<articlelistparam>(all|topic|search))\)))|(-Ptopic *'(?<Ptopic>[^']+)')|(-Psearchid *'(?<Psearchid>[^']+)')|(-Ppagenum *'(?<Ppagenum>[^']+)')|(-Pperpage *'(?<Pperpage>[^']+)')|(-Psort *'(?<Psort>[^']+)')|(-Precursive *'(?<Precursive>[^']+)')",
						@"|(?<messagesearch>-messagesearch)|(-Ppagenum *'(?<Ppagenum>[^']+)')|(-Pperpage *'(?<Pperpage>[^']+)')|(-Psort *'(?<Psort>[^']+)')|(-Pfields *'(?<Pfields>[^']+)')",
						@"|(?<contactsearch>-contactsearch)|(-Pfields *'(?<Pfields>[^']+)')",
						@"|(-history *(\((?<historyparam>(threads|children|mythreads|mychildren|myaccount))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-inbox *(\((?<inboxparam>(myqueue|pending|approve))\)))",
						@"|(-messagesearchfields *(\((?<messagesearchfields>(properties|statuses|types))\)))",
						@"|(-contactsearchfields *(\((?<contactsearchfields>(properties))\)))",
						@"|(-(?<interactionsourceparam>(question|answer|interaction)) *(\((?<interactionparam>(attachments))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(?<alertitems>-alertitems)",
						@"|(-alerts *(\((?<alertsparam>(admin))\)))",
						@"|(-segments *(\((?<segmentsparam>(admin))\)))",
						@"|(-forms *(\((?<formsparam>(admin))\)))",
						@"|(-websites *(\((?<websitesparam>(admin))\)))",
						@"|(-agents *(\((?<agentsparam>(admin|chat))\)))",
						@"|(-servicelevels *(\((?<servicelevelsparam>(admin))\)))",
						@"|(-intproperties *(\((?<intpropertiesparam>(admin))\)))",
						@"|(-contactproperties *(\((?<contactpropertiesparam>(admin))\)))",
						@"|(-mailboxes *(\((?<mailboxesparam>(admin|segment|forward))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-filters *(\((?<filtersparam>(admin))\)))",
						@"|(-departments *(\((?<departmentsparam>(admin))\)))",
						@"|(-skills *(\((?<skillsparam>(admin))\)))",
						@"|(-autoresponses *(\((?<autoresponsesparam>(admin|externalnotify))\)))",
						@"|(-usertypes *(\((?<usertypesparam>(admin))\)))",
						@"|(-supervise *(\((?<superviseparam>(chat))\)))",
						@"|(-stockresponses *(\((?<stockresponsesparam>(segment|agent))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-lists *(\((?<listsparam>(admin))\)))",
						@"|(-masslists *(\((?<masslistsparam>(admin))\)))",
						@"|(-massmessages *(\((?<massmessagesparam>(admin))\)))",
						@"|(-massmailings *(\((?<massmailingsparam>(admin))\)))",
						@"|(-masscriterias *(\((?<masscriteriasparam>(admin))\)))",
						@"|(-masscampaigns *(\((?<masscampaignsparam>(admin))\)))",
						@"|(-userchat *(\((?<userchatparam>(lines))\)))|(-Pguid *'(?<Pguid>[^']+)')|(-Pid *'(?<Pid>[^']+)')",
						@"|(-reassignagents *(\((?<reassignagentsparam>(chat|interaction|topic))\)))|(-Pid *'(?<Pid>[^']+)')|(?<notme>-notme)",
						@"|(-configuration *(\((?<configurationparam>(website|name))\)))|(-Pname *'(?<Pname>[^']+)')|(-Papp *'(?<Papp>[^']+)')"
					},
					@"))*)"
				),
				new VariableRegex.Variable(
					"endrepeat",
					@"|",
					@"(?<endrepeat>endrepeat)",
					null,
					null
				),
				new VariableRegex.Variable(
					"include",
					@"|",
					@"((?<include>include)( +(",
					new string[] { @"(-formID *'(?<includeid>[^']+)')", @"|(-indent *'(?<indentparam>[^']+)')", @"|(-placeholder *'(?<placeholderparam>[^']+)')", @"|(-blob *'(?<blobparam>[^']+)')" },
					@"))*)"
				),
				new VariableRegex.Variable(
					"stock",
					@"|",
					@"((?<stock>stock)( +(",
					new string[] { @"(-id *'(?<stockid>[^']+)')", @"|(-name *'(?<stockname>[^']+)')", @"|(-indent *'(?<indentparam>[^']+)')" },
					@"))*)"
				)
			},
			@")[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $value$ extended syntax
		public static VariableRegex valueRegex = new VariableRegex(
			@"[$](",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"value",
					@"",
					@"((?<value>value)( +(",
					new string[] {
						@"(?<formid>-formid)",
						@"|(?<rootpath>-rootpath)",
						@"|(?<version>-version)|(?<urlencode>-urlencode)",
						@"|(-repeat *(\((?<repeatparam>(prefix|index|count))\)))",
						@"|(-loggedin *(\((?<loggedinparam>(name|contactid|sessionid|accessibleSegments|isAvailable|numChats|broadcastHtml|numcanget|numcanapprove))\)))",
						@"|(-myaccount *(\((?<myaccountparam>(details))\)))",
						@"|(-myaccountlist *(\((?<myaccountlistparam>(id|name|description|isOnList))\)))",
						@"|(-myaccountcampaign *(\((?<myaccountcampaignparam>(id|name|description|isOnList))\)))",
						@"|(-myaccountarticle *(\((?<myaccountarticleparam>(id|subject|topic))\)))",
						@"|(-topic *(\((?<topicparam>(id|parentid|name|messagecount|segmentid|segmentname|visibility|selectoptionprefix|opencount|approvecount|answerproperties|questionproperties|caseproperties|findanswerproperties|skills|skillnames|properties|propertynames|autoResponseID|neverAutoResponse|agentNotifyID|neverAgentNotify|serviceLevelID|filterID))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-articlelist *(\((?<articlelistparam>(id|subject|date|topicid|topicname|rating|viewcount|public))\)))",
						@"|(-article *(\((?<articleparam>(id|subject|date|question|answer|public|segmentid|segmentname|topicid|topicname|viewcount|rating|myrating|creatorname|url|isSubscribed|attachments|properties))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-attachment *(\((?<attachmentparam>(id|name|ownerid))\)))",
						@"|(-messagesearch *(\((?<messagesearchparam>(resultcount))\)))|(-Pfields *'(?<Pfields>[^']+)')",
						@"|(-contactsearch *(\((?<contactsearchparam>(resultcount))\)))|(-Pfields *'(?<Pfields>[^']+)')",
						@"|(-(messagesearchfield|contactsearchfield) *(\((?<messagesearchfieldparam>(value|name))\)))",
						@"|(-diagregex *(\((?<diagregexparam>(name|pattern))\)))",
						@"|(-diaginput *(\((?<diaginputparam>(name|value))\)))",
						@"|(-tenant *(\((?<tenantparam>(id|name))\)))",
						@"|(?<today>-today)",
						@"|(?<now>-now)",
						@"|(-customer *(\((?<customerparam>(id|name|company|phone|address|firstname|lastname|email|password|membership|emailaddresses|myaccountproperties|custinfoproperties|propertysummary|subscriptions|logins))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-(?<interactionsourceparam>(question|answer|interaction)) *(\((?<interactionparam>(id|ref|type|tags|status|parentID|threadID|headerFrom|headerTo|mailbox|fromemail|toaddress|cc|bcc|date|datetime|time|createtime|resolvetime|answertime|customerID|customername|topicID|topicname|segmentID|segmentname|subject|subjectbare|body|bodyhtml|bodyplain|quotedbody|note|rating|viewcount|assignedToID|operatorname|assignedtoname|resolvedbyname|resolvedByID|modifiedbyname|approvedbyname|attachments|statusaudit|answerproperties|questionproperties|caseproperties|inboxproperties))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-(?<propsourceparam>(customer|question|answer|interaction|case)) *(\((property *((?<propid>\d+)|('(?<propname>[^']+)'))?)\)))|(?<propshowempty>-showempty)|(?<propreadonly>-readonly)|(?<propnodescription>-nodescription)|(?<proptextonly>-textonly)|(-Pid *'(?<Pid>[^']+)')",
						@"|(-passwordreset *(\((?<passwordresetparam>(url|guid|ipaddress))\)))",
						@"|(-alert *(\((?<alertparam>(name|count))\)))",
						@"|(-alertitem *(\((?<alertitemparam>(id|agent|name|email|subject|time|date))\)))",
						@"|(-alertadmin *(\((?<alertadminparam>(id|name|frequencyMinutes|enabled|ageMinutes|topicIDs|action))\)))",
						@"|(-forwardexternal *(\((?<forwardexternalparam>(url|id|guid|agentname|agentemail|agentcomments))\)))",
						@"|(-notifyresponse *(\((?<notifyresponseparam>(id|body|bodyatstart))\)))",
						@"|(-segment *(\((?<segmentparam>(id|name|description|parentID|isstandard|ishidden|selectoptionprefix|responseIDAck|responseIDCreate|responseIDNotify|responseIDArticle|mailboxID|servicelevelID|getall))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-servicelevel *(\((?<servicelevelparam>(id|name|minutes|intPropertyID|intPropertyValue|contactPropertyID|contactPropertyValue|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-agent *(\((?<agentparam>(id|firstname|lastname|fullname|email|displayname|usertypeID|domainuser|allskills|allsegments|isloggedin|isavailable|doemptyinbox|doreceivenotify|departments|departmentnames|skills|skillnames|segments|segmentnames|canchat|lastactivity|timeout|settings|agentsnum|agentschat|agentsmax|agentsmaxchat))\)))",
						@"|(-intproperty *(\((?<intpropertyparam>(id|name|shared|isrequired|isdate|isdatetime|isinteger|isnumber|purpose|allowmultiple|hasdescription|ismultiline|iseditable|isviewable|segmentID|type|typedescription|segmentname|typelist|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-contactproperty *(\((?<contactpropertyparam>(id|name|shared|isdate|isdatetime|isinteger|isnumber|purpose|allowmultiple|hasdescription|ismultiline|iseditable|isviewable|defaultvalue|segmentID|type|typedescription|segmentname|typelist|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-mailbox *(\((?<mailboxparam>(id|name|segmentID|segmentname|isenabled|displayName|replyTo|topicID|filterID|inProtocol|inServer|inPort|inEncrypt|inUsername|inPassword|outProtocol|outServer|outPort|outEncrypt|outUsername|outPassword|ewsAppID|ewsSecret|ewsTenantID|userErrorCount|userErrors))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-filter *(\((?<filterparam>(id|name|segmentID|segmentname|isgroup|description|expression|matchSubject|matchBody|matchTo|matchFrom|matchContactProperty|matchAttachments|action|runAllChildren|childIDs))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-department *(\((?<departmentparam>(id|name|description|segments|segmentnames|skills|skillnames|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-skill *(\((?<skillparam>(id|name|intpropertyID|propertyvalue|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-stockresponse *(\((?<stockresponseparam>(id|name|description|bodyhtml|bodypreview|contactID|segmentID|segmentname))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-autoresponse *(\((?<autoresponseparam>(id|name|description|subject|bodyhtml|usenoreply|lists|isforwardexternal|segmentID|segmentname|issecurenotification|deleteeffects))\)))",
						@"|(-usertype *(\((?<usertypeparam>(id|name|rightIDs|count))\)))",
						@"|(-form *(\((?<formparam>(id|name|description|redirectUrl|body|isRegistration|modifierName|modifyTime|actions|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-website *(\((?<websiteparam>(id|name|style|alsoUseDefaultCSS|rootUrl|spamPolicyUrl|domains|domainsnames|segmentIDs|segmentnames|passwordResetMailboxID|passwordResetNotificationID|placeholders))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-list *(\((?<listparam>(id|name|description|values|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-masslist *(\((?<masslistparam>(id|name|description|segmentnames|segmentIDs|shown|subcount|unsubcount|lastmail|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-massmessage *(\((?<massmessageparam>(id|name|description|topicID|subject|includeref|bodyplain|bodyhtml|lastmail|deleteeffects))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-massmailing *(\((?<massmailingparam>(id|name|description|topicID|listID|messageID|mailboxID|lastmail))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-masscriteria *(\((?<masscriteriaparam>(id|name|description|segmentnames|segmentIDs|fields))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-masscampaign *(\((?<masscampaignparam>(id|name|description|segmentnames|segmentIDs|shown|events|subcount|unsubcount))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(?<accessrights>-accessrights)",
						@"|(?<smtpout>-smtpout)",
						@"|(-supervisechat *(\((?<supervisechatparam>(elapsedWaitMs|elapsedChatMs))\)))",
						@"|(-userchat *(\((?<userchatparam>(id|topicID|isAnswered|linehtml|subjectlinehtml|questionlinehtml|linedate|linetime|linedatetime|linedatetimeiso|linename|lineisagent|linemessagehtml|subject|questionhtml|linemessageplain))\)))|(-Pguid *'(?<Pguid>[^']+)')|(-Pid *'(?<Pid>[^']+)')",
						@"|(-myqueuedetails *(\((?<myqueuedetailsparam>(id|type|status|threadID|threadtype|threadproperties|subject|date|dateResolved|assignedToName|resolvedByName|questionText|questionHtml|attachments|properties|customerID|customername|customeraddresses|customerlogins|fromaddress|composeraddress|reCC|topicID|topicname|segmentID|segmentname|responseID|subjectprefix|responsesubject|responseHtml|responseFinalHtml|responseFinalPlain|responsenote|responseproperties|responseattachments|defaultMailboxID|caseopencount))\)))|(-Pid *'(?<Pid>[^']+)')",
						@"|(-openid *(\((?<openid>(googleclientid|azureclientid|azuretenantid))\)))",
						@"|(-configuration *(\((?<configurationparam>(name|websiteID|json))\)))|(-Pname *'(?<Pname>[^']+)')|(-Papp *'(?<Papp>[^']+)')",
						@"|(?<js>-Pjs)",
						@"|(?<brace>-Pbrace)",
						@"|(?<nolimit>-Pnolimit)",
						@"|(?<isoutc>-isoutc)"
					},
					@"))*)"
				),
				new VariableRegex.Variable(
					"result",
					@"|",
					@"((?<result>result)( +(",
					new string[] { @"(-id *'(?<resultname>[^']+)')" },
					@"))*)"
				),
				new VariableRegex.Variable(
					"json",
					@"|",
					@"((?<json>json)( +(",
					new string[] { @"(?<loginloggedin>-loginloggedin)", @"|(?<processstatus>-processstatus)" },
					@"))*)"
				)
			},
			@")[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of Portal Macros
		// Special for $header$ extended syntax
		public static VariableRegex headerClientRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"header",
					null,
					@"header( +(",
					new string[] { @"(-filetype *(\((?<filetypeparam>(css|js|json))\)))", @"|(?<frame>-allowframe(?<frameorigin>same|all))" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// Class to detect the syntax of actions
		public static System.Text.RegularExpressions.Regex actionRegex = new System.Text.RegularExpressions.Regex(
			@"[$](((?<action>action)( +((-if *'(?<ifregexid>[^']+)' *=? *'(?<ifregex>[^']*)')))*)|(?<endaction>endaction)|((?<step>step) *(\((?<stepparam>("
			+ @"captchaverify"
			+ @"|agentemail"
			+ @"|changetopic"
			+ @"|mysubscriptions"
			+ @"|findcreatecontact"
			+ @"|filter"
			+ @"|forwardexternal"
			+ @"|interactionpropertyset"
			+ @"|interactionresolve"
			+ @"|interactionsetparent"
			+ @"|note"
			+ @"|selectagents"
			+ @"|sendautoresponse"
			+ @"|ticket"
			+ @"|findanswersubscribe"
			+ @"|findanswerrate"
			+ @"|roundrobin"
			+ @"|chattoggleavailability"
			+ @"|chatcreate"
			+ @"|chatgetnext"
			+ @"|chatkeepalive"
			+ @"|chatsend"
			+ @"|chatend"
			+ @"|chatforward"
			+ @"|logout"
			+ @"|messagequeuegetnext"
			+ @"|messagequeuegetapprove"
			+ @"|interactionhistoryproperties"
			+ @"|AdminForms"
			+ @"|MessageQueueSaveResolve"
			+ @"|AdminSkills"
			+ @"|AdminWebsites"
			+ @"|AdminOpenID"
			+ @"|MessageQueueUnqueue"
			+ @"|MessageQueueQAReject"
			+ @"|MessageQueueChangeTopic"
			+ @"|MessageQueueMarkSpam"
			+ @"|MessageQueueSaveDraft"
			+ @"|MessageQueueAssign"
			+ @"|MessageQueueChangeSegment"
			+ @"|MessageQueueForwardExternal"
			+ @"|MessageQueueSaveNote"
			+ @"|MessageQueueSend"
			+ @"|CustomerInfoDetails"
			+ @"|MyAccountDetails"
			+ @"|register"
			+ @"|LoginOpenID"
			+ @"|CustomerInfoSubscriptions"
			+ @"|passwordresetsend"
			+ @"|passwordresetconfirm"
			+ @"|AdminStockResponses"
			+ @"|AdminUsertypes"
			+ @"|configurationsave"
			+ @"|processes"
			+ @"|AdminFilters"
			+ @"|AdminAlerts"
			+ @"|customerstatusset"
			+ @"|interactiondelete"
			+ @"|AdminDepartments"
			+ @"|AdminSegments"
			+ @"|AdminMailboxes"
			+ @"|AdminTopics"
			+ @"|AdminAutoresponses"
			+ @"|AdminAgents"
			+ @"|AdminMassLists"
			+ @"|AdminMassCampaigns"
			+ @"|AdminMassCriterias"
			+ @"|AdminMassMailings"
			+ @"|AdminMassMessages"
			+ @"|AdminSubscriptions"
			+ @"|AdminLists"
			+ @"|Mailingsend"
			+ @"|AdminServiceLevels"
			+ @"|AdminInteractionProperties"
			+ @"|AdminContactProperties"
			+ @"|findanswercreate"
			+ @"|findanswermodify"
			+ @"|findanswersendnotification"
			+ @"|findanswerdelete"
			+ @"|findanswerfeedback"
			+ @"|AdminSmtpOut"
			+ @"))\)))|(?<endstep>endstep))[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of errormessage in actions
		public static VariableRegex errorMessageRegex = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"errormessage",
					null,
					@"errormessage( +(",
					new string[] { @"(?<js>-Pjs)", @"|(?<details>-details)" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of input tags in actions
		public static VariableRegex actionInputForm = new VariableRegex(
			@"[$]",
			new VariableRegex.Variable[]
			{
				new VariableRegex.Variable(
					"form",
					null,
					@"form( +(",
					new string[] { @"(-id *('|&#39;)(?<id>[^'&]+)('|&#39;))", @"|(?<js>-Pjs)", @"|(?<cleanid>-cleanID)", @"|(?<url>-Purl)", @"|(?<path>-Ppath)", @"|(?<html>-(isHtml|Phtml))" },
					@"))*"
				)
			},
			@"[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// VariableRegex for detecting the syntax of hidden result in actions
		public static VariableRegex actionInputResult = new VariableRegex(
			@"result",
			@"[$]result( +((-id *('|&#39;)(?<id>[^'&]+)('|&#39;))))*[$]",
			RegexOptions.IgnoreCase | RegexOptions.Singleline
		);

		// Class to detect the TimeZone Portal Macro
		public static System.Text.RegularExpressions.Regex timeZoneRegex = new System.Text.RegularExpressions.Regex(
			@"(?<sign>[\+\-]?)(?<hours>\d\d):(?<minutes>\d\d)"
		);

	}
}
