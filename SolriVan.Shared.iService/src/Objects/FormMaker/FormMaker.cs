/*
 * Renders a template into HTML, JSON or plain text through a fixed series of regex passes, and
 * checks what the user posted. Block markers are first swapped for guids and built into a tree.
 * The tree is then walked to keep or cut $if$ branches, expand repeats, and insert includes, stock
 * replies and configuration blobs, after which header, value, $input$ and action statements are
 * resolved over the result. Handlers for $if$, $repeat$ and value statements are found once by
 * reflection and kept in static lists. Per-render data such as renderData, propertyGroups and the
 * posted inputs lives as named values on rootBlock. Evaluate must run before Validate, which reads
 * the inputs Evaluate recorded, and PropertyGroup turns posted fields into contact and interaction
 * property values, logins, a password and subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Website;
using SolriVan.Shared.iService.Objects.MyAccount;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
using Sample;
using Pointer = Sample.Pointer;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    /// <summary>
    /// Each instance renders one template body. Evaluate stores ierror and context in fields, and
    /// the block, header, value, input and action passes then share blockStack, blockInputs,
    /// valuerMatch and the two error flags. Data that several instances must see, such as
    /// renderData and the posted inputs, lives as named values on rootBlock instead of in fields.
    /// Includes and stock replies run a fresh child instance, built with the second constructor
    /// over the current block.
    /// </summary>
    public class FormMaker
    {
        #region Data and constructor and static constructor

        //
        // To add input statements, add the flag parsing to InputFlagCheckSetup() and the handling for each kind of $input$
        // to InputEvaluatorSetup().  To allow a flag to be combined with a kind of $input$, add it to
        // allowedInputCombinations[kind] in the static constructor; InputFlagCheck enforces these combinations.
        //
        // The internal data structure may need to be extended to carry information from the setup.
        // This is used in InputEvaluatorMakePropertyValues and InputEvaluatorMakeHtml.
        //

        static Sample.StringTable<Sample.StringSet> allowedInputCombinations = new Sample.StringTable<Sample.StringSet>();  //which flags each kind of $input$ can be combined with.
        /// <summary>
        /// Filled once by the static constructor and shared by every instance. BlockEvaluator runs
        /// the first repeater whose IsRepeatMatch accepts the statement, and any later matching
        /// repeater is ignored.
        /// </summary>
        static List<IRepeat> repeaters = new List<IRepeat>();
        /// <summary>
        /// Every ifer whose IsIfMatch accepts an $if$ statement is tried in list order until one
        /// sets the result to true.
        /// </summary>
        static List<IIf> ifers = new List<IIf>();
        /// <summary>
        /// ValueEvaluator uses the first valuer whose IsValueMatch accepts the statement. A
        /// statement that no valuer accepts is replaced with empty text.
        /// </summary>
        static List<IValue> valuers = new List<IValue>();

        /// <summary>
        /// One record per $input$, login name or login password statement found by InputEvaluator.
        /// guid is the placeholder left in the html until InputEvaluatorMakeHtml swaps it for a
        /// control. id is the final form field id, used as the key into the posted inputs table and
        /// into renderData.inputForFieldID.
        /// </summary>
        public class Input
        {
            public Match match;
            public string guid;
            /// <summary>
            /// Type flags copied from the property definition in InputEvaluatorSetup. Validate
            /// reads them to check the posted text, and InputEvaluatorMakeHtml reads isDate to
            /// choose a date picker.
            /// </summary>
            public bool isDate;
            public bool isDatetime;
            public bool isInteger;
            public bool isNumber;
            public string id;
            /// <summary>
            /// Id computed for this input before InputEvaluatorFindIDs stores it. When a later
            /// input arrives with an equal id, the duplicate -id setup error is raised; otherwise
            /// this earlier input is moved to a new id.
            /// </summary>
            public string userGivenID;
            /// <summary>
            /// Key into renderData.choices; when it is set, the input renders as a dropdown. It
            /// stays null when no choice list applies, and the email branch resets it to null when
            /// the list it built is empty.
            /// </summary>
            public string choicelistName;
            /// <summary>
            /// Preset value that InputEvaluatorMakeHtml uses only when inputs has no entry for this
            /// id. The myaccount branch fills it with the posted value or with yes or no.
            /// </summary>
            public string value = "";
        };

        /// <summary>
        /// Collects, for one -group name, which form fields feed which contact properties,
        /// interaction properties, logins, password and list or campaign subscriptions.
        /// InputEvaluatorSetup fills the structure and InputEvaluatorMakePropertyValues attaches
        /// the field ids. The public readers resolve those ids against inputs when they are called,
        /// so they see whatever posted values that table holds at that moment.
        /// </summary>
        public class PropertyGroup
        {
            public class PropertyValue
            {
                /// <summary>
                /// Form field id whose posted text becomes the value. descriptionFormFieldID names
                /// the describing input's field and stays null when no input describes this one.
                /// </summary>
                public string valueFormFieldID;
                public string descriptionFormFieldID;
            };

            /// <summary>
            /// Settings shared by every input in the group that targets the same property id.
            /// values gets one entry for each primary input, while confirming and describing inputs
            /// add none.
            /// </summary>
            public class Property
            {
                public string propertyID;
                public bool allowMultiple;
                public bool isDate;
                public bool isDatetime;
                public bool isInteger;
                public bool isNumber;
                public bool hasDescriptions;
                public List<PropertyValue> values = new List<PropertyValue>();
            }

            /// <summary>
            /// One checkbox that can add the contact to a list or campaign. isChecked is computed
            /// from the posted value when the input is set up.
            /// </summary>
            public class Subscription
            {
                public string listID;
                public string formFieldID;
                public bool isChecked;
            }

            //output:
            public string groupName;
            //inputs
            public Sample.StringTable<string> inputs;     //formFieldID -> value
            public StringTable<string> confirms = new StringTable<string>();
            /// <summary>
            /// Keys are the numeric property ids from -contactProperty, -firstname and -lastname,
            /// plus the fixed keys login and password used by -email and -password inputs.
            /// </summary>
            public StringTable<Property> contactProperties = new StringTable<Property>(); //propertyID -> PropertyValue
            /// <summary>
            /// Filled from -addtolist inputs with one entry per checkbox, including boxes that were
            /// not ticked, so isChecked must be read before acting on an entry.
            /// </summary>
            public List<Subscription> mailingListAdds = new List<Subscription>();
            /// <summary>
            /// Filled the same way from -addtocampaign inputs.
            /// </summary>
            public List<Subscription> campaignAdds = new List<Subscription>();
            /// <summary>
            /// Keyed by interaction property id. InteractionProperties later splits these entries
            /// by whether their definition is a case property.
            /// </summary>
            public StringTable<Property> interactionProperties = new StringTable<Property>(); //propertyID -> PropertyValue

            /// <summary>
            /// Name passed to Context by InteractionProperties, following the pattern that the
            /// methods here use when they open a Context.
            /// </summary>
            private static string nameInteractionProperties = "SolriVan.Shared.Objects.FormMaker.FormMaker.PropertyGroup.InteractionProperties";

            /// <summary>
            /// inputs is kept by reference, so the reader methods see values that are added to that
            /// table after the group is built.
            /// </summary>
            public PropertyGroup(StringTable<string> inputs)
            {
                this.inputs = inputs;
            }

            /// <summary>
            /// Builds SetProperty records for the numeric contact property ids. GetProperties
            /// converts each posted value according to the property's type flags.
            /// </summary>
            public List<Properties.SetProperty> ContactProperties()
            {
                return GetProperties(contactProperties);
            }

            public List<Properties.PropertyLogin> ContactLogins()
            {
                // Returns null rather than an empty list when the group has no -email input, so
                // callers must test for null before iterating. With two email inputs, two logins
                // of type Email are returned in the order of login.values.
                List<Properties.PropertyLogin> logins = null;
                Property login = contactProperties["login"];
                if (login != null)
                {
                    logins = new List<Properties.PropertyLogin>();
                    foreach (PropertyValue value in login.values)
                    {
                        Properties.PropertyLogin email = new Properties.PropertyLogin();
                        email.name = inputs[value.valueFormFieldID];
                        email.type = "Email";
                        logins.Add(email);
                    }
                }
                return logins;
            }

            public string ContactPassword()
            {
                // Returns null when the group has no -password input. Confirming password inputs
                // add no values, so the first value belongs to the primary field.
                Property password = contactProperties["password"];
                if (password != null)
                {
                    // Only the first password value is used.
                    foreach (PropertyValue value in password.values)
                        return inputs[value.valueFormFieldID];
                }
                return null;
            }

            /// <summary>
            /// Adds to the caller's list only the interaction properties whose definition's IsCase
            /// result equals includeCase. Calling once with true and once with false therefore
            /// splits the group's properties into two sets. Properties whose id has no definition
            /// are left out of both. On a lookup failure it returns false, and the list may already
            /// hold some entries.
            /// </summary>
            public bool InteractionProperties(List<Properties.SetProperty> properties, bool includeCase, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameInteractionProperties);
                try
                {
                    List<Properties.SetProperty> temp = GetProperties(interactionProperties);
                    // Definitions are refreshed before any GetDefinition call, so the case check
                    // reads current data. A failed refresh returns before anything is added.
                    if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
                        return false;
                    foreach (Properties.SetProperty property in temp)
                    {
                        InteractionPropertyDefinition definition = null;
                        if (!context.tenant.interactionPropertyDefinitions.GetDefinition(property.propertyID, ref definition, ierror, context))
                            return false;
                        if (definition != null)
                            if (definition.IsCase() == includeCase)
                                properties.Add(property);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }

            //
            // Private helper methods
            //

            private List<Properties.SetProperty> GetProperties(StringTable<Property> source)
            {
                // Builds one SetProperty per numeric property id, with one PropertyValue for each
                // non-empty posted field. Each type flag rewrites value into a normalised form and
                // fills the matching typed field, so consumers can read either the text or the
                // typed value.
                List<Properties.SetProperty> properties = new List<Properties.SetProperty>();

                foreach (Property property in source.Values)
                {
                    // Non-numeric ids such as "login" and "password" are left out here; they are
                    // read through ContactLogins and ContactPassword.
                    if (IntStringID.Validate(property.propertyID))
                    {
                        Properties.SetProperty setProperty = new Properties.SetProperty();
                        setProperty.propertyID = property.propertyID;

                        foreach (PropertyValue value in property.values)
                        {
                            Properties.PropertyValue setValue = new Properties.PropertyValue();
                            setValue.value = inputs[value.valueFormFieldID];
                            // Empty values are skipped, but the property itself is still returned,
                            // possibly with no values.
                            if ((setValue.value != null) && (setValue.value.Length >= 1))
                            {
                                if (property.isDate)
                                {
                                    try
                                    {
                                        // Parsing uses the current culture. valueDateUtc keeps the
                                        // round-trip form of the parsed value.
                                        DateTime dt = DateTime.Parse(setValue.value);
                                        setValue.valueDateUtc = dt.ToString("o");
                                        // A date is stored as yyyy-MM-dd. If parsing fails, the
                                        // raw text is kept.
                                        setValue.value = CompareID.ToUtcDate(setValue.valueDateUtc).Value.ToString("yyyy-MM-dd");
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (property.isDatetime)
                                {
                                    try
                                    {
                                        DateTime dt = DateTime.Parse(setValue.value);
                                        // The parsed time is converted to UTC, and its round-trip
                                        // string replaces the text value, so both fields end up
                                        // holding the same string.
                                        setValue.valueDatetimeUtc = dt.ToUniversalTime().ToString("o");
                                        setValue.value = setValue.valueDatetimeUtc;
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (property.isInteger)
                                {
                                    int temp = 0;
                                    // Text that does not parse becomes 0, so "abc" is stored as
                                    // "0". The same applies to numbers.
                                    int.TryParse(setValue.value, out temp);
                                    setValue.valueInt = temp;
                                    setValue.value = temp.ToString();
                                }

                                if (property.isNumber)
                                {
                                    // decimal.TryParse leaves temp at zero on failure. A value
                                    // such as 1.50 keeps its two decimals when it is turned back
                                    // into text, because decimal preserves scale.
                                    decimal temp = new Decimal(0.0);
                                    decimal.TryParse(setValue.value, out temp);
                                    setValue.valueNumber = temp;
                                    setValue.value = temp.ToString();
                                }

                                if (property.hasDescriptions)
                                {
                                    // A description is read only when the definition allows
                                    // descriptions and a describing input was linked to this
                                    // value.
                                    if (value.descriptionFormFieldID != null)
                                        setValue.description = inputs[value.descriptionFormFieldID];
                                }

                                setProperty.values.Add(setValue);
                            }
                        }
                        // Added even when every posted field was empty, so the consumer receives
                        // the property id with an empty values list.
                        properties.Add(setProperty);
                    }
                }
                return properties;
            }
        };

        /// <summary>
        /// Html escapes text with HtmlEncode, Json with JavaScriptStringEncode, and Plain leaves it
        /// as is. Html and Json also rewrite the dollar sign.
        /// </summary>
        public enum OutputEncoding
        {
            Html, Json, Plain
        }

        public class FoundVariables
        {
            public bool foundForwardExternal;
        }

        /// <summary>
        /// Render-wide data created once as renderData on the outermost rootBlock. Every pass reads
        /// it, and includes and stock replies look it up from their own block.
        /// </summary>
        public class FormRenderData
        {
            public string allowFrameOrigin;
            public List<Input> inputVars = new List<Input>();
            /// <summary>
            /// Maps a confirming input to the input it confirms. InputEvaluatorFindRelationships
            /// fills it, and Validate and InputEvaluatorMakePropertyValues read it.
            /// </summary>
            public Hashtable<Input, Input> inputConfirmedBy = new Hashtable<Input, Input>();
            /// <summary>
            /// Lists are cached under names such as additionaldetail followed by a list id, so
            /// several inputs can share one list.
            /// </summary>
            public StringTable<List<KeyValuePair<string, string>>> choices = new StringTable<List<KeyValuePair<string, string>>>(); //maps choicelistName to choices available
            /// <summary>
            /// Maps a final field id to its input. GetNonConflictingID and InputEvaluatorFindIDs
            /// use it to detect taken ids, and confirm and describe lookups use it to resolve ids
            /// to inputs.
            /// </summary>
            public StringTable<Input> inputForFieldID = new StringTable<Input>();
            /// <summary>
            /// Ids of forms currently being rendered. An id is added before an include is evaluated
            /// and removed afterwards, which stops a form from including itself.
            /// </summary>
            public StringSet includedFormIDs = new StringSet();
            public StringSet includedStockIDs = new StringSet();
            /// <summary>
            /// Headers added by HeaderEvaluator. The static Evaluate folds them by name, so a later
            /// header with the same name replaces an earlier one.
            /// </summary>
            public List<Forms.FormsHeader> headers = new List<Forms.FormsHeader>();
        };

        /// <summary>
        /// Keys are the main kinds produced by InputFlagCheckSetup, and each set lists the other
        /// flags that may appear with that kind. For example, -email with -textarea fails, because
        /// textarea is listed only for contactProperty and interactionProperty. InputEvaluatorSetup
        /// passes InputFlagCheck only kinds that have a key here.
        /// </summary>
        static FormMaker()
        {
            allowedInputCombinations["contactProperty"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "textarea", "group", "description" });
            allowedInputCombinations["interactionProperty"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "textarea", "group", "description" });
            allowedInputCombinations["email"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "group" });
            allowedInputCombinations["firstname"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "group" });
            allowedInputCombinations["lastname"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "group" });
            allowedInputCombinations["password"] = new Sample.StringSet(new string[] { "id", "customhtml", "confirm", "required", "group" });
            allowedInputCombinations["addtolist"] = new Sample.StringSet(new string[] { "id", "customhtml", "group" });
            allowedInputCombinations["addtocampaign"] = new Sample.StringSet(new string[] { "id", "customhtml", "group" });
            allowedInputCombinations["topics"] = new Sample.StringSet(new string[] { "id", "customhtml", "group" });
            allowedInputCombinations["myaccount"] = new Sample.StringSet(new string[] { "id", "customhtml" });

            // Every type in this assembly that implements IIf, IRepeat or IValue is created once
            // here, so each one needs a public parameterless constructor. GetTypes() has no fixed
            // order, so when two handlers match the same statement, which one runs first is not
            // fixed either.
            foreach (object i in (from t in Assembly.GetExecutingAssembly().GetTypes() where ((t.GetInterfaces().Contains(typeof(IIf))) || (t.GetInterfaces().Contains(typeof(IRepeat))) || (t.GetInterfaces().Contains(typeof(IValue)))) select Activator.CreateInstance(t)).ToList())
            {
                // A type that implements more than one of the interfaces is added to each matching
                // list as the same instance.
                if (i is IIf)
                    ifers.Add(i as IIf);
                if (i is IValue)
                    valuers.Add(i as IValue);
                if (i is IRepeat)
                    repeaters.Add(i as IRepeat);
            }
        }



        //
        // setupError is used to unwind the calls quickly with true return value and minimal processing in cases where the
        // problem is not in the form maker, but in the form itself (bad $if$ or $input$ combinations etc.).
        //
        private bool setupError = false;
        /// <summary>
        /// Set when a value handler fails inside ValueEvaluator. That method runs as a regex
        /// callback and cannot return false directly.
        /// </summary>
        private bool internalError = false;

        /// <summary>
        /// Sets setupError before reporting and passes back whatever UserError returns, so callers
        /// that return this value may return false even for a form problem. InputEvaluator checks
        /// setupError to tell the two cases apart.
        /// </summary>
        private bool SetupError(Context context, string messageFormat, params object[] messageParams)
        {
            setupError = true;

            return ierror.UserError(context, messageFormat, messageParams);
        }

        /// <summary>
        /// Scope that holds renderData, propertyGroups, messageSearches, subscriptions and inputs
        /// for this render. Children built for includes and stock replies use the enclosing Block
        /// here instead of a new one.
        /// </summary>
        public Block rootBlock;
        /// <summary>
        /// Stack of open $if$, $repeat$, action and step blocks while the first block pass runs.
        /// The top entry becomes the parent of each new marker and receives the $else$ and end
        /// markers.
        /// </summary>
        private List<Block> blockStack = new List<Block>();
        /// <summary>
        /// Null only for the outermost instance, which is the only one that resolves links and
        /// error message statements.
        /// </summary>
        private FormMaker parent;

        private IError ierror;
        /// <summary>
        /// Set by Evaluate. SetupError uses ierror, and InputFlagCheck and InputEvaluatorFindIDs
        /// pass context, so an instance must run Evaluate before its input steps.
        /// </summary>
        private Context context;

        /// <summary>
        /// Encoding chosen by the caller or by header statements. The Encoding property returns it
        /// unless the statement being evaluated asks for js.
        /// </summary>
        public OutputEncoding _encoding;
        /// <summary>
        /// The outermost instance keeps -1, and a child receives the iteration number that goes
        /// into its input prefix.
        /// </summary>
        public int iterationNum = -1;
        public int iterationCount;               //how many iterations the current repeat pass has (needed for correct input ids, which in turn are needed for confirmation matching).
        public string inputPrefix = "";           //inherit from parent
        /// <summary>
        /// Holds only this instance's inputs. renderData.inputVars collects the inputs of every
        /// FormMaker that reaches the same renderData value.
        /// </summary>
        private List<Input> blockInputs = new List<Input>();       //just the inputs for this block

        /// <summary>
        /// Constructor for the outermost render. It creates a root Block under containingScope and
        /// registers the render-wide values that later passes read by name.
        /// </summary>
        public FormMaker(Block containingScope)
        {
            rootBlock = new Block(containingScope);
            rootBlock.MakeValue<FormRenderData>("renderData");
            rootBlock.MakeValue<StringTable<PropertyGroup>>("propertyGroups");
            rootBlock.MakeValue<StringTable<MessageSearch.MessageSearchResult>>("messageSearches");
            rootBlock.MakeValue<FormSubscription>("subscriptions");
        }

        /// <summary>
        /// Child constructor. It copies the parent's encoding as it stands at this point and uses
        /// the given block as its root. ierror and context are not copied here; Evaluate sets them.
        /// </summary>
        public FormMaker(FormMaker parent, Block rootBlock, string repeatPrefix, int iterationNum, int iterationCount)
        {
            this.parent = parent;
            this.iterationCount = iterationCount;
            this.iterationNum = iterationNum;
            _encoding = parent._encoding;
            this.rootBlock = rootBlock;
            // Example: parent prefix "" with repeatPrefix "row" on iteration 2 of 3 gives "row2".
            // A single pass (iteration 0 of 1) adds no digit, so includes and stock replies keep
            // their parent's input ids unchanged.
            this.inputPrefix = parent.inputPrefix + repeatPrefix + ((iterationNum == 0) && (iterationCount == 1) ? "" : iterationNum.ToString());
        }

        #endregion
        #region FormMaking

        private static string nameEvaluateArguments = "SolriVan.Shared.Objects.FormMaker.FormMaker.EvaluateArguments";
        /// <summary>
        /// Renders body as HTML, using a header list that is then discarded, and returns only the
        /// text.
        /// </summary>
        public static bool Evaluate(string body, ref string result, Block scope, IError ierror, Context caller)
        {
            return Evaluate(body, true, ref result, new List<Forms.FormsHeader>(), scope, ierror, caller);
        }
        /// <summary>
        /// Same as Evaluate, but with Plain encoding, so values are inserted without HTML escaping.
        /// </summary>
        public static bool EvaluatePlain(string body, ref string result, Block scope, IError ierror, Context caller)
        {
            return Evaluate(body, false, ref result, new List<Forms.FormsHeader>(), scope, ierror, caller);
        }
        /// <summary>
        /// Runs a top-level render, then turns the collected header statements into the caller's
        /// header list. Headers are folded by name, so the last one wins; for example, two css
        /// statements give a single Content-Type. Framing is denied unless the template set the
        /// frame origin to same or all.
        /// </summary>
        public static bool Evaluate(string body, bool isHtml, ref string result, List<Forms.FormsHeader> headers, Block scope, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameEvaluateArguments);
            try
            {
                FormMaker fm = new FormMaker(scope);
                // Header statements inside body can still switch this encoding to Json later in
                // the render.
                fm._encoding = isHtml ? OutputEncoding.Html : OutputEncoding.Plain;

                if (!fm.Evaluate(body, ref result, ierror, context))
                    return false;

                //convert embedded <form$headers$> to actual headers
                StringTable<string> realHeaders = new StringTable<string>();
                // renderData is read from the instance's own rootBlock, where the constructor
                // created it.
                FormRenderData renderData = fm.rootBlock.GetLocal<FormRenderData>("renderData");
                foreach (Forms.FormsHeader header in renderData.headers)
                    realHeaders[String.NotNull(header.name)] = String.NotNull(header.value);

                //default is that framing is denied
                if (CompareID.SameID(renderData.allowFrameOrigin, "same")) //allow framing from same domain
                    realHeaders["X-Frame-Options"] = "SAMEORIGIN";
                else if (!CompareID.SameID(renderData.allowFrameOrigin, "all")) //"all" allows everywhere
                    realHeaders["X-Frame-Options"] = "DENY";

                //convert to real FormsHeader objects
                foreach (var name in realHeaders.Keys)
                {
                    Forms.FormsHeader header = new Forms.FormsHeader();
                    header.name = name;
                    header.value = realHeaders[name];
                    // Entries are appended, so headers already in the caller's list stay in front
                    // of the new ones.
                    headers.Add(header);
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameEvaluate = "SolriVan.Shared.Objects.FormMaker.FormMaker.Evaluate";
        /// <summary>
        /// Runs the passes in a fixed order. Blocks go first, so statements inside a discarded
        /// branch are removed before any value or input is evaluated. Headers go before values, so
        /// a js or json header already selects Json escaping when values are encoded. Actions and
        /// links come last because they read posted inputs and the finished text.
        /// </summary>
        public bool Evaluate(string body, ref string html, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameEvaluate);
            try
            {
                this.ierror = ierror;
                // Stored in fields for the regex callbacks, which cannot take these as arguments.
                this.context = context;

                html = Pointer.KeepNotNull(body);

                //mark all block statements with guids and build the block tree, then evaluate the blocks
                html = Sample.Regex.blockRegex.regex.Replace(html, new MatchEvaluator(BlockEvaluator));
                if (!BlockEvaluator(ref html, ierror, context))
                    return false;

                //header statements set the content type and framing policy
                html = Sample.Regex.headerClientRegex.regex.Replace(html, new MatchEvaluator(HeaderEvaluator));

                //now we do all the variable replacement
                html = Sample.Regex.valueRegex.regex.Replace(html, new MatchEvaluator(ValueEvaluator));
                if (internalError)
                    return false;

                // ValueEvaluator cannot return false from a MatchEvaluator. It sets internalError
                // instead, which is checked once the whole pass is done.
                if (!InputEvaluator(ref html, ierror, context))
                    return false;
      
                // File upload statements are deleted, because FileUploadEvaluator returns empty
                // text.
                html = Sample.Regex.fileUploadRegex.regex.Replace(html, new MatchEvaluator(FileUploadEvaluator));

                //now we do all the "action" statements, which must be true post-processing so are done last.
                StringTable<string> inputs = rootBlock.MakeValue<StringTable<string>>("inputs");
                // Actions run after inputs so that they read the posted values in "inputs".
                if (!EvaluateDollarForm(html, inputs, ref html, ierror, context))
                    return false;

                //only the outermost form maker resolves links and error messages
                if (parent == null)
                {
                    // Runs over the whole text, including content inserted by children, which skip
                    // this step.
                    if (!Links.LinkEvaluator(this, rootBlock, ref html, ierror, context))
                        return false;

                    html = Sample.Regex.errorMessageRegex.regex.Replace(html, new MatchEvaluator(ErrorEvaluator));
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// This is a regex callback. It gives every block marker a guid and builds the block tree
        /// through blockStack. Unmatched or mismatched $else$ and $end...$ markers return "", which
        /// makes them disappear from the output.
        /// </summary>
        private string BlockEvaluator(Match match)
        {
            // The marker kind is decided by which named group matched. Include or stock is tested
            // first, then the block openers, then $else$ and the end markers.
            bool isIf = match.Groups["if"].Value.Length > 0;
            bool isRepeat = match.Groups["repeat"].Value.Length > 0;
            bool isElse = match.Groups["else"].Value.Length > 0;
            bool isAction = match.Groups["action"].Value.Length > 0;
            bool isStep = match.Groups["step"].Value.Length > 0;
            bool isEndIf = match.Groups["endif"].Value.Length > 0;
            bool isEndRepeat = match.Groups["endrepeat"].Value.Length > 0;
            bool isEnd = isEndIf || isEndRepeat;
            bool isInclude = match.Groups["include"].Value.Length > 0;
            bool isStock = match.Groups["stock"].Value.Length > 0;

            // The marker's text is replaced by a fresh guid, and the block records that guid so it
            // can find its place in the text later.
            string guid = Magic.GetMagicGuid();
            if (isInclude || isStock)
            {
                // Includes and stock replies have no end marker, so they are recorded as leaves
                // and are not pushed on blockStack.
                Block child = new Block(blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : rootBlock);
                child.guidBegin = guid;
                child.match = match;
                // Once the open block has seen its $else$, new children go to childrenElse, so
                // each branch later evaluates only its own nested blocks.
                if (child.parent.guidElse == null)
                    child.parent.children.Add(child);
                else
                    child.parent.childrenElse.Add(child);
            }
            else if (isIf || isRepeat || isAction || isStep)
            {
                Block child = new Block(blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : rootBlock);
                child.guidBegin = guid;
                child.match = match;
                if (child.parent.guidElse == null)
                    child.parent.children.Add(child);
                else
                    child.parent.childrenElse.Add(child);
                // Pushed so that later markers nest inside it until a matching end marker pops it.
                blockStack.Add(child);
            }
            else if (isElse)
            {
                Block closestAbove = blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : null;
                // A second $else$ in the same block, or one with no open block, is dropped.
                if ((closestAbove == null) || (closestAbove.guidElse != null))
                    return "";
                // Markers that follow now go to childrenElse of this same block.
                closestAbove.guidElse = guid;
            }
            else if (isEnd)
            {
                Block closestAbove = blockStack.Count > 0 ? blockStack[blockStack.Count - 1] : null;
                if ((closestAbove == null) || (closestAbove.guidEnd != null))
                    return "";
                // An $endif$ that would close a $repeat$, or an $endrepeat$ that would close an
                // $if$, is dropped and leaves the block open.
                if ((isEndIf && closestAbove.match != null && closestAbove.match.Groups["repeat"].Value.Length > 0) ||
                    (isEndRepeat && closestAbove.match != null && closestAbove.match.Groups["if"].Value.Length > 0))
                    return "";
                // Action and step blocks can be closed by either end marker, since the only closes
                // refused are an $endif$ over a $repeat$ and an $endrepeat$ over an $if$. Blocks
                // still open when the text ends keep a null guidEnd, which RemoveFrom,
                // BetweenGuids and ReplaceFrom treat as the end of the text.
                closestAbove.guidEnd = guid;
                blockStack.RemoveAt(blockStack.Count - 1);
            }

            // Returning the guid puts it into the text in place of the marker.
            return guid;
        }
        private static string nameBlockEvaluator = "SolriVan.Shared.Objects.FormMaker.FormMaker.BlockEvaluator";
        private bool BlockEvaluator(ref string html, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameBlockEvaluator);
            try
            {
                // Only top-level blocks start here. Nested blocks are evaluated only through the
                // branch that is kept, so blocks inside a discarded branch never run.
                foreach (Block child in rootBlock.children)
                    if (!BlockEvaluator(ref html, child, ierror, context)) //evaluates the block and its children, removing their guids from the html
                        return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        private static string nameBlockEvaluatorBlock = "SolriVan.Shared.Objects.FormMaker.FormMaker.BlockEvaluator(Block)";
        /// <summary>
        /// Evaluates one block, then the children of the branch it keeps. Each kind edits html in
        /// place: $if$ cuts one branch, $repeat$ swaps its body for the repeater output, and
        /// includes and stock replies replace their single guid with rendered content.
        /// </summary>
        private bool BlockEvaluator(ref string html, Block block, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameBlockEvaluatorBlock);
            try
            {
                bool isIf = block.match.Groups["if"].Value.Length > 0;
                bool isRepeat = block.match.Groups["repeat"].Value.Length > 0;
                bool isInclude = block.match.Groups["include"].Value.Length > 0;
                bool isStock = block.match.Groups["stock"].Value.Length > 0;

                if (isIf)
                {
                    // result is the combined answer. found separates the case where no ifer knew
                    // the statement from the case where every matching ifer returned false.
                    bool result = false;
                    bool found = false;
                    // Ifers are OR-ed: every matching ifer is tried until one returns true. found
                    // records whether any ifer recognised the statement at all.
                    foreach (IIf i in ifers)
                    {
                        if (i.IsIfMatch(block.match))
                        {
                            found = true;
                            if (!i.If(this, block, ref result, ierror, context))
                                return false;
                            if (result)
                                break;
                        }
                    }
                    if (!found)
                        return SetupError(context, "No valid option specified in $if$: {0}", block.match.Value);

                    if (result) //eliminate "else" body, keep "if" body
                    {
                        if (block.guidElse != null) //there is an else clause, so delete it entirely
                        {
                            // Removes everything from the else marker through the end marker,
                            // including both markers.
                            html = RemoveFrom(block.guidElse, block.guidEnd, html);
                            html = RemoveGuid(block.guidBegin, html);
                        }
                        else //no else clause, so we need to delete the $if$$endif$
                        {
                            html = RemoveGuid(block.guidBegin, html);
                            html = RemoveGuid(block.guidEnd, html);
                        }
                        // Children are evaluated after the parent's markers are gone. Each child
                        // finds its own guids, which are still present in the kept branch.
                        foreach (Block child in block.children)
                            if (!BlockEvaluator(ref html, child, ierror, context))
                                return false;
                    }
                    else //eliminate "if" body, keep "else" body
                    {
                        if (block.guidElse != null) //there is an else clause, so delete...
                        {
                            // RemoveFrom cuts from the begin marker through the else marker, so
                            // the else body stays and only the end marker is left to remove.
                            html = RemoveFrom(block.guidBegin, block.guidElse, html); //...the if body, but not the else body
                            html = RemoveGuid(block.guidEnd, html);

                            foreach (Block child in block.childrenElse)
                                if (!BlockEvaluator(ref html, child, ierror, context))
                                    return false;
                        }
                        else
                        {
                            // With a null guidEnd, a false $if$ that was never closed cuts
                            // everything from its marker to the end of the text.
                            html = RemoveFrom(block.guidBegin, block.guidEnd, html); //we have no $else$, so remove the whole block contents
                        }
                    }
                }
                else if (isRepeat)
                {
                    // If no repeater matches, newMiddle stays "" and the repeat body is removed
                    // entirely.
                    string middle = BetweenGuids(block.guidBegin, block.guidEnd, html);
                    string newMiddle = "";

                    // Unlike ifers, only the first matching repeater runs. Nested blocks in the
                    // body are not walked here; the repeater receives the block and the body text
                    // with their guids still in it.
                    foreach (var repeater in repeaters)
                    {
                        if (repeater.IsRepeatMatch(block.match))
                        {
                            if (!repeater.Repeat(this, block, middle, ref newMiddle, ierror, context))
                                return false;
                            break;
                        }
                    }

                    // Both markers are dropped together with the old body. With a null guidEnd,
                    // everything after the begin marker is replaced.
                    html = ReplaceFrom(block.guidBegin, block.guidEnd, newMiddle, html);
                }
                else if (isInclude)
                {
                    // Text inserted after every line break of the rendered content.
                    string indentParam = block.match.Groups["indentparam"].Value;

                    string includeID = block.match.Groups["includeid"].Value;
                    string placeholder = block.match.Groups["placeholderparam"].Value;
                    string blob = block.match.Groups["blobparam"].Value;
                    string websiteID = block.GetLocal<string>("websiteID");

                    // An explicit include id takes priority. The placeholder is resolved to a form
                    // id through the current website only when the include id is empty.
                    if (CompareID.NotEmpty(placeholder) || CompareID.NotEmpty(includeID))
                    {
                        if (Compare.Empty(includeID))
                            if (!GetPlaceholderFormID(block, placeholder, ref includeID, ierror, context))
                                return false;

                        FormRenderData renderData = block.GetLocal<FormRenderData>("renderData");
                        string includeContent = "";
                        // While a form is being included, its id stays in includedFormIDs, so a
                        // form that includes itself directly or indirectly renders "" at the inner
                        // level. The id is removed afterwards, so the same form can still be
                        // included more than once side by side.
                        if (!renderData.includedFormIDs.Has(includeID))
                        {
                            Tenant tenant = block.GetLocal<Tenant>("tenant");
                            Contact contact = block.GetLocal<Contact>("callingAgent");
                            AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                            Connection connection = block.GetLocal<Connection>("connection");

                            renderData.includedFormIDs.Add(includeID);

                            Form include = null;
                            // The form is looked up on the tenant. When no form is found,
                            // includeContent stays empty and the include renders as empty text.
                            if (!context.tenant.forms.LookForForm(includeID, true, ref include, ierror, context))
                                return false;
                            // The child has this instance as its parent, so it skips the link and
                            // error passes. Those passes run once over the whole output in the
                            // outermost instance.
                            if ((include != null) && !new FormMaker(this, block, "", 0, 1).Evaluate(Pointer.KeepNotNull(include.body), ref includeContent, ierror, context))
                                return false;
                            // The indent is added after each line break, not at the start. With
                            // indent "  ", "a\r\nb" becomes "a\r\n  b"; the first line takes its
                            // indent from where the marker sits.
                            includeContent = includeContent.Replace("\r\n", "\r\n" + indentParam);

                            renderData.includedFormIDs.Remove(includeID);
                        }
                        // Includes have no end marker, so only the begin guid is replaced. Because
                        // this happens during the block pass, the parent's later header, value and
                        // input passes also run over the inserted content.
                        html = html.Replace(block.guidBegin, includeContent);
                    }
                    else if (CompareID.NotEmpty(blob))
                    {
                        // Blob text is inserted during the block pass, so block markers inside it
                        // are not processed, while the later header, value and input passes still
                        // run over it.
                        string result = "";
                        // Configuration rows are looked up by blob name. Each row gives an id, an
                        // optional website id and the content.
                        using (Invocation invocation = Procedures.iServiceConfigurationForName.Invoke(context.connection, blob, "blob", ierror, context))
                        {
                            // A null invocation is treated as a failure and stops the render.
                            if (invocation == null)
                                return false;
                            while (invocation.Read())
                            {
                                string guid = invocation.GetString(0);
                                string websiteGuid = invocation.GetNullableString(1);
                                string blobContent = invocation.GetString(2);

                                // The first row is used as a fallback. Any row whose website
                                // matches websiteID replaces it, so the last matching row wins.
                                if (Compare.Empty(result) || CompareID.SameID(websiteID, websiteGuid))
                                    result = blobContent;
                            }
                        }
                        try
                        {
                            // The blob content must be a JSON string literal. Numbers, objects,
                            // arrays or bad JSON all render as "".
                            object obj = (new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<object>(result));
                            if (obj is string)
                                result = (string)obj;
                            else
                                result = "";
                        }
                        catch //any type-confusion or invalid formatting results in empty blob content getting returned, just in case.
                        {
                            result = "";
                        }
                        html = html.Replace(block.guidBegin, result);
                    }
                }
                else if (isStock)
                {
                    string indentParam = block.match.Groups["indentparam"].Value;

                    string stockID = block.match.Groups["stockid"].Value;
                    string stockName = block.match.Groups["stockname"].Value;

                    string includeContent = "";

                    FormRenderData renderData = block.GetLocal<FormRenderData>("renderData");

                    Objects.StockResponse stock = null;
                    // GetStockResponse leaves stock null when nothing is found or access is
                    // denied, and both cases render as empty text.
                    if (!GetStockResponse(block, stockID, stockName, ref stock, ierror, context))
                        return false;
                    // Stock replies use the same recursion guard as includes, keyed by
                    // stockResponseID. A stock reply with no id or an empty body renders "".
                    if ((stock != null) && (stock.stockResponseID != null) && !renderData.includedStockIDs.Has(stock.stockResponseID) && !Compare.Empty(stock.bodyHtml))
                    {
                        renderData.includedStockIDs.Add(stock.stockResponseID);
                        // Rendered by a child with no input prefix, the same way as an include.
                        if (!new FormMaker(this, block, "", 0, 1).Evaluate(Pointer.KeepNotNull(stock.bodyHtml), ref includeContent, ierror, context))
                            return false;
                        includeContent = includeContent.Replace("\r\n", "\r\n" + indentParam);
                        renderData.includedStockIDs.Remove(stock.stockResponseID);
                    }
                    // The guid is replaced even when nothing was rendered, so a stock marker does
                    // not stay in the output.
                    html = html.Replace(block.guidBegin, includeContent);
                }
                else
                    return SetupError(context, "Invalid block marker: {0}", block.match.Value);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameGetStockResponse = "SolriVan.Shared.Objects.FormMaker.FormMaker.GetStockResponse";
        /// <summary>
        /// Resolves a stock reply from an explicit id or by name, then checks access. A name search
        /// looks first at replies owned by the calling agent, then at replies in segments the
        /// caller can reach. In each search, the first matching candidate in _responseIDs order
        /// ends the search.
        /// </summary>
        private bool GetStockResponse(Block block, string stockID, string stockName, ref Objects.StockResponse stock, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetStockResponse);
            try
            {
                string websiteID = block.GetLocal<string>("websiteID");
                Contact contact = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

                // Lookup by name: first the calling agent's own replies, then replies in segments
                // the caller can access. An explicit stockID skips both searches.
                if (Compare.Empty(stockID) && (contact != null))
                {
                    if (!context.tenant.stockResponses.Refresh(ierror, context))
                        return false;
                    foreach (string candidateStockID in context.tenant.stockResponses._responseIDs.Values)
                    {
                        string candidateName = null;
                        string candidateOwnerID = null;
                        if (!context.tenant.stockResponses.GetStockResponseName(candidateStockID, ref candidateName, ierror, context))
                            return false;
                        if (!context.tenant.stockResponses.GetStockResponseOwnerID(candidateStockID, ref candidateOwnerID, ierror, context))
                            return false;
                        if (CompareID.SameID(contact.contactID, candidateOwnerID) && Compare.Comp(stockName, candidateName))
                        {
                            stockID = candidateStockID;
                            break;
                        }
                    }
                }
                if (Compare.Empty(stockID))
                {
                    if (!context.tenant.stockResponses.Refresh(ierror, context))
                        return false;
                    foreach (string candidateStockID in context.tenant.stockResponses._responseIDs.Values)
                    {
                        string candidateName = null;
                        string candidateSegmentID = null;
                        if (!context.tenant.stockResponses.GetStockResponseName(candidateStockID, ref candidateName, ierror, context))
                            return false;
                        if (!context.tenant.stockResponses.GetStockResponseSegmentID(candidateStockID, ref candidateSegmentID, ierror, context))
                            return false;
                        if (CompareID.NotEmpty(candidateSegmentID) && accessibleSegmentIDs.Has(candidateSegmentID) && Compare.Comp(stockName, candidateName))
                        {
                            stockID = candidateStockID;
                            break;
                        }
                    }
                }
                if (!context.tenant.stockResponses.LookForStockResponse(stockID, ref stock, ierror, context))
                    return false;
                if (stock == null)
                    return true;
                bool okay = false;
                // Access is checked even when the id was given directly. A reply the caller may
                // not see becomes null and renders "".
                if (!CheckAccess.ToStockResponse(stock, contact, accessRights, accessibleSegmentIDs, ref okay, ierror, context))
                    return false;
                if (okay)
                    return true;
                stock = null;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameGetPlaceholderFormID = "SolriVan.Shared.Objects.FormMaker.FormMaker.GetPlaceholderFormID";
        /// <summary>
        /// Maps a website placeholder name to a form id by loading the website for the block's
        /// websiteID. includeFormID ends up holding whatever the website's GetPlaceholder sets.
        /// </summary>
        private bool GetPlaceholderFormID(Block block, string placeholder, ref string includeFormID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetPlaceholderFormID);
            try
            {
                string websiteID = block.GetLocal<string>("websiteID");
                Connection connection = block.GetLocal<Connection>("connection");
                Website website = null;
                if (!context.tenant.websites.LoadWebsite(websiteID, ref website, ierror, context))
                    return false;
                if (!website.GetPlaceholder(placeholder, ref includeFormID, ierror, context))
                    return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Removes every occurrence of the guid. A null or empty guid leaves the text unchanged,
        /// which covers blocks that have no else or end marker.
        /// </summary>
        private string RemoveGuid(string guid, string html)
        {
            if ((guid != null) && (guid.Length > 0))
                html = html.Replace(guid, "");
            return html;
        }

        /// <summary>
        /// If startGuid is missing, html is returned unchanged. A null endGuid cuts to the end of
        /// the text. If the end comes before the start, nothing is removed. Otherwise both markers
        /// are removed together with the text between them.
        /// </summary>
        private string RemoveFrom(string startGuid, string endGuid, string html)
        {
            // Guids are unique in the text, so the first occurrence is the marker. Example:
            // A[s]B[e]C with start [s] and end [e] gives AC.
            int indexOfStart = html.IndexOf(startGuid);
            if (indexOfStart == -1)
                return html;

            if (endGuid == null)
                return html.Remove(indexOfStart);

            int indexOfEnd = html.IndexOf(endGuid);
            if (indexOfEnd < indexOfStart)
                return html;

            return html.Remove(indexOfStart, indexOfEnd - indexOfStart + endGuid.Length);
        }

        /// <summary>
        /// Returns only the text strictly between the markers, or "" when they are missing or out
        /// of order.
        /// </summary>
        private string BetweenGuids(string startGuid, string endGuid, string html)
        {
            // Example: A[s]B[e]C gives B, and with a null end marker it gives B[e]C.
            int indexOfStart = html.IndexOf(startGuid);
            if (indexOfStart == -1)
                return "";
            indexOfStart += startGuid.Length;

            if (endGuid == null)
                return html.Substring(indexOfStart);

            int indexOfEnd = html.IndexOf(endGuid);
            if (indexOfEnd < indexOfStart)
                return "";

            return html.Substring(indexOfStart, indexOfEnd - indexOfStart);
        }

        private string ReplaceFrom(string startGuid, string endGuid, string replacement, string html)
        {
            int indexOfStart = html.IndexOf(startGuid);
            if (indexOfStart == -1)
                return html;
            if (endGuid == null)
                return html.Remove(indexOfStart) + replacement;

            int indexOfEnd = html.IndexOf(endGuid);
            if (indexOfEnd < indexOfStart)
                return html;

            // Both markers are dropped along with the old body. Example: "A[b]X[e]C" with
            // replacement "Y" becomes "AYC".
            return html.Substring(0, indexOfStart) + replacement + html.Substring(indexOfEnd + endGuid.Length);
        }

        /// <summary>
        /// Header statements are deleted from the output. js and json switch this instance to Json
        /// escaping for every later pass and add a Content-Type, while css only adds a
        /// Content-Type. When several statements set frame, the last one wins.
        /// </summary>
        private string HeaderEvaluator(Match match)
        {
            string filetype = String.NotNull(match.Groups["filetypeparam"].Value);
            bool frame = CompareID.NotEmpty(match.Groups["frame"].Value);
            string frameorigin = String.NotNull(match.Groups["frameorigin"].Value);
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            if (Compare.Comp(filetype, "js"))
            {
                _encoding = OutputEncoding.Json;
                renderData.headers.Add(new Forms.FormsHeader("Content-Type", "text/javascript"));
            }
            else if (Compare.Comp(filetype, "json"))
            {
                _encoding = OutputEncoding.Json;
                renderData.headers.Add(new Forms.FormsHeader("Content-Type", "application/json"));
            }
            else if (Compare.Comp(filetype, "css"))
                renderData.headers.Add(new Forms.FormsHeader("Content-Type", "text/css"));

            // Only "same" and "all" have meaning; Evaluate treats any other value as deny.
            if (frame)
                renderData.allowFrameOrigin = frameorigin;

            return "";
        }

        #endregion
        #region Encoding

        /// <summary>
        /// Digits and the minus sign need no escaping, so the number is not passed through
        /// EncodePlain.
        /// </summary>
        public string Encode(int value)
        {
            return value.ToString();
        }
        /// <summary>
        /// Lower case gives true or false, which match JavaScript and JSON literals. The text is
        /// not escaped.
        /// </summary>
        public string Encode(bool value)
        {
            return value.ToString().ToLower();
        }

        /// <summary>
        /// Without isoutc, the time uses the default DateTime format of the current culture. The
        /// result is escaped for the output mode.
        /// </summary>
        public string Encode(DateTime time)
        {
            // valuerMatch belongs to the statement being evaluated; its isoutc flag forces
            // ISO-8601 UTC output whatever format is passed.
            if ((valuerMatch != null) && (valuerMatch.Groups["isoutc"].Value.Length > 0))
                return EncodePlain(time.ToUniversalTime().ToString("o"));
            else
                return EncodePlain(time.ToString());
        }

        /// <summary>
        /// The format argument is ignored when the statement carries isoutc.
        /// </summary>
        public string Encode(DateTime time, string format)
        {
            if ((valuerMatch != null) && (valuerMatch.Groups["isoutc"].Value.Length > 0))
                return EncodePlain(time.ToUniversalTime().ToString("o"));
            else
                return EncodePlain(time.ToString(format));
        }

        /// <summary>
        /// A statement with the js flag gets Json escaping even inside an Html form. Outside a
        /// value call valuerMatch is null, so _encoding applies.
        /// </summary>
        public OutputEncoding Encoding
        {
            get
            {
                if ((valuerMatch != null) && (valuerMatch.Groups["js"].Value.Length > 0))
                    return OutputEncoding.Json;
                else
                    return _encoding;
            }
        }

        /// <summary>
        /// True only while a value statement that carries the brace flag is being evaluated.
        /// </summary>
        public bool EncodeBraces
        {
            get
            {
                return ((valuerMatch != null) && (valuerMatch.Groups["brace"].Value.Length > 0));
            }
        }

        /// <summary>
        /// Length limiting is on by default, including outside a value call.
        /// </summary>
        public bool LimitLength
        {
            get
            {
                if ((valuerMatch != null) && (valuerMatch.Groups["nolimit"].Value.Length > 0))
                    return false;
                return true;
            }
        }

        public string EncodePlain(string raw)
        {
            raw = String.NotNull(raw);

            // Text is cut to 500000 characters before encoding, unless the statement carries
            // nolimit. EncodeHtml always truncates.
            if ((raw.Length > 500000) && LimitLength)
                raw = raw.Substring(0, 500000);

            OutputEncoding encoding = Encoding;
            if (encoding == OutputEncoding.Json)
                return System.Web.HttpUtility.JavaScriptStringEncode(raw).Replace("$", "\\u0024");
            else if (encoding == OutputEncoding.Html)
                return HttpUtility.HtmlEncode(raw).Replace("$", "&#36;");
            else
                return raw;
        }

        /// <summary>
        /// For markup whose tags must survive in Html mode. Json mode still escapes it into a
        /// JavaScript string. Unlike EncodePlain, the 500000 character cut here is not affected by
        /// nolimit.
        /// </summary>
        public string EncodeHtml(string html)
        {
            html = String.NotNull(html);

            if (html.Length > 500000)
                html = html.Substring(0, 500000);

            OutputEncoding encoding = Encoding;
            if (encoding == OutputEncoding.Json)
            {
                html = HttpUtility.JavaScriptStringEncode(html).Replace("$", "\\u0024");
                return html;
            }
            else if (encoding == OutputEncoding.Html)
            {
                // In Html mode the markup is passed through unencoded; only "$" is escaped.
                html = html.Replace("$", "&#36;");
                return html;
            }
            else
                return html;
        }

        /// <summary>
        /// For text that is already JSON. Json mode keeps it as is apart from the dollar sign,
        /// while Html mode escapes it for display.
        /// </summary>
        public string EncodeJson(string json)
        {
            json = String.NotNull(json);

            OutputEncoding encoding = Encoding;
            if (encoding == OutputEncoding.Json)
                return json.Replace("$", "\\u0024");
            else if (encoding == OutputEncoding.Html)
                return HttpUtility.HtmlEncode(json).Replace("$", "&#36;");
            else
                return json;
        }

        /// <summary>
        /// Example in Json mode with errors a and b: a bracketed list with each quoted, escaped
        /// item on its own line, indented by two spaces and separated by commas. With no errors,
        /// Json mode gives the two brackets on separate lines and Html mode gives empty text. In
        /// Plain mode, each error is followed by a line break and is not escaped.
        /// </summary>
        public string EncodePlain(List<string> errors)
        {
            errors = Pointer.KeepNotNull(errors);

            OutputEncoding encoding = Encoding;
            if (encoding == OutputEncoding.Json)
            {
                string results = "[";
                for (int i = 0, iend = errors.Count; i < iend; i++)
                {
                    results += "\r\n  \"" + EncodePlain(errors[i]) + "\"";
                    if (i < iend - 1)
                        results += ",";
                }
                results += "\r\n]";
                return results;
            }
            else if (encoding == OutputEncoding.Plain)
            {
                string allTogether = "";
                foreach (string error in errors)
                    allTogether += error + "\r\n";
                return allTogether;
            }
            else
            {
                if (errors.Count < 1)
                    return "";
                string all = "<div>";
                foreach (string error in errors)
                    all += ("<div>" + EncodePlain(error) + "</div>");
                all += "</div>";
                return all;
            }
        }

        /// <summary>
        /// Same layouts as the list form of EncodePlain, but each entry is treated as JSON text
        /// instead of a plain string.
        /// </summary>
        public string EncodeJson(List<string> errors)
        {
            errors = Pointer.KeepNotNull(errors);

            OutputEncoding encoding = Encoding;
            if (encoding == OutputEncoding.Json)
            {
                string results = "[";
                for (int i = 0, iend = errors.Count; i < iend; i++)
                {
                    // In Json mode each item is inserted as is, so every entry must already be
                    // valid JSON.
                    results += "\r\n  " + errors[i] + "";
                    if (i < iend - 1)
                        results += ",";
                }
                results += "\r\n]";
                return results;
            }
            else if (encoding == OutputEncoding.Plain)
            {
                string allTogether = "";
                foreach (string error in errors)
                    allTogether += EncodeJson(error) + "\r\n";
                return allTogether;
            }
            else
            {
                if (errors.Count < 1)
                    return "";
                string all = "<div>";
                foreach (string error in errors)
                    all += ("<div>" + EncodeJson(error) + "</div>");
                all += "</div>";
                return all;
            }
        }

        /// <summary>
        /// Rewrites the dollar sign and braces only inside double-quoted strings, so JSON structure
        /// outside strings is untouched. Example: with replacements X, L and R, the text
        /// {"a":"${b}"} becomes {"a":"XLbR"}.
        /// </summary>
        public string EscapeJsonSpecial(string json, string dollarReplace, string leftReplace, string rightReplace)
        {
            StringBuilder sb = new StringBuilder();
            bool inString = false;

            for (int i = 0; i < json.Length; i++)
            {
                char c = json[i];
                // Only the contents of quoted strings are rewritten. A quote counts as closing
                // unless the previous character is a backslash.
                if ((!inString) && (c == '"'))
                    inString = true;
                else if (inString && (c == '\"') && (json[i - 1] != '\\'))
                    inString = false;

                if (!inString)
                    sb.Append(c);
                else if (c == '$')
                    sb.Append(dollarReplace);
                else if (c == '{')
                    sb.Append(leftReplace);
                else if (c == '}')
                    sb.Append(rightReplace);
                else
                    sb.Append(c);
            }

            return sb.ToString();
        }

        #endregion
        #region Input

        /// <summary>
        /// Regex callback for the value pass. A failing handler sets internalError and its
        /// statement becomes empty text, while the pass continues with the remaining statements.
        /// Evaluate checks the flag after the pass.
        /// </summary>
        private string ValueEvaluator(Match match)
        {
            foreach (IValue valuer in valuers)
            {
                if (valuer.IsValueMatch(match))
                {
                    // valuerMatch is set only for the duration of the call, so the Encode* members
                    // pick up this statement's js, brace, isoutc and nolimit flags.
                    valuerMatch = match;
                    string value = null;
                    if (!valuer.Value(this, rootBlock, match, ref value, ierror, context))
                        internalError = true;
                    // Cleared so that later Encode calls made outside a value statement fall back
                    // to _encoding and the default length limit.
                    valuerMatch = null;
                    return Pointer.KeepNotNull(value);
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces action input statements with posted values looked up by id. The encoding flags
        /// are tested in the order html, url, js, path, so a statement with both html and url is
        /// HTML-encoded. Example: with cleanid, the posted text A-b 1 becomes Ab1; with path, a b/c
        /// becomes abc, because space and slash are not kept. The default branch uses _encoding,
        /// since valuerMatch is null during this pass.
        /// </summary>
        public bool EvaluateDollarForm(string text, StringTable<string> inputs, ref string result, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameEvaluateDollarForm);
            try
            {
                result = Sample.Regex.actionInputForm.regex.Replace(String.NotNull(text), delegate (Match match)
                {
                    // Ids are trimmed and lower-cased, the same way input ids are built, so action
                    // lookups match posted keys.
                    string id = match.Groups["id"].Value.Trim().ToLower();
                    bool isHtml = CompareID.NotEmpty(match.Groups["html"].Value);
                    bool isPath = CompareID.NotEmpty(match.Groups["path"].Value);
                    bool isURL = CompareID.NotEmpty(match.Groups["url"].Value);
                    bool isJS = CompareID.NotEmpty(match.Groups["js"].Value);
                    bool cleanID = CompareID.NotEmpty(match.Groups["cleanid"].Value);

                    // A missing input renders as empty text.
                    string text2 = inputs != null ? String.NotNull(inputs[id]) : "";
                    if (cleanID)
                        text2 = System.Text.RegularExpressions.Regex.Replace(text2, "[^a-zA-Z0-9]", "");  //keep only letters and digits.

                    if (isHtml)
                        return HttpUtility.HtmlEncode(text2);
                    else if (isURL)
                        return HttpUtility.UrlEncode(text2);
                    else if (isJS)
                        return HttpUtility.JavaScriptStringEncode(text2);
                    else if (isPath) //keep only characters that are allowed in a url path segment
                    {
                        StringBuilder path = new StringBuilder();
                        foreach (char c in text2)
                            if (char.IsLetterOrDigit(c) || ("-._~!$&'()*+,;=:@".IndexOf(c) >= 0))
                                path.Append(c);
                        return path.ToString();
                    }
                    else //basic plaintext, encoded for the output format
                        return EncodePlain(text2);
                });
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        private static string nameEvaluateDollarForm = "SolriVan.Shared.Objects.FormMaker.FormMaker.EvaluateDollarForm";

        private string ActionInputEvaluator(Match match)
        {
            StringTable<string> inputs = rootBlock.MakeValue<StringTable<string>>("inputs");

            string id = match.Groups["id"].Value;
            if (!inputs.ContainsKey(id))
                return "";
            return Pointer.KeepNotNull(inputs[id]);
        }

        /// <summary>
        /// Set by ValueEvaluator and ErrorEvaluator to the statement being encoded. The Encode
        /// members read its js, brace, isoutc and nolimit groups from it.
        /// </summary>
        private Match valuerMatch;

        /// <summary>
        /// Splits trailing digits off an id: "name12" gives ("name", 12), and "abc" gives ("abc",
        /// 0). A very long digit run wraps around, because int arithmetic is unchecked by default.
        /// </summary>
        private void SplitID(string id, out string prefix, out int suffix)
        {
            suffix = 0;
            prefix = id;
            string digitsAfterAll = "";
            while (prefix.Length > 0)
            {
                char last = prefix[prefix.Length - 1];
                if ((last >= '0') && (last <= '9'))
                {
                    digitsAfterAll = last + digitsAfterAll;
                    prefix = prefix.Substring(0, prefix.Length - 1);
                    continue;
                }
                break;
            }
            foreach (char c in digitsAfterAll)
            {
                suffix *= 10;
                suffix += (c - '0');
            }
        }

        /// <summary>
        /// Keeps only ASCII letters and digits and lower-cases them. Example: Email Address!
        /// becomes emailaddress.
        /// </summary>
        private string CleanID(string id)
        {
            string result = "";
            foreach (char c in id)
                if (((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')) || ((c >= '0') && (c <= '9')))
                    result += c;
            return result.ToLower();
        }

        /// <summary>
        /// Example: if "email" is taken this tries "email1", then "email2"; "field9" continues with
        /// "field10". After 1000 conflicts the original id is returned.
        /// </summary>
        private string GetNonConflictingID(string startID)
        {
            // Taken ids are found through renderData.inputForFieldID, so the search covers every
            // input recorded for this render so far.
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            // The start id is cleaned first, so the returned id contains only lower-case letters
            // and digits.
            startID = CleanID(startID);
            if (renderData.inputForFieldID[startID] == null)
                return startID;
            string prefix;
            int digitsAfterAll;
            SplitID(startID, out prefix, out digitsAfterAll);
            for (int i = 0; i < 1000; i++) //we modify digitsAfterAll as we keep trying, guaranteeing progress
            {
                digitsAfterAll++;
                string newID = prefix + digitsAfterAll;
                if (renderData.inputForFieldID[newID] == null)
                    return newID;
            }

            return startID; //if all 1000 tries conflict, just error-out later on
        }

        private static string nameChoiceListContactPropertyValues = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListContactPropertyValues";
        /// <summary>
        /// Builds the choice list for a contact property's values from its value detail type.
        /// </summary>
        private bool ChoiceListContactPropertyValues(ref string listName, ContactPropertyDefinitions.Definition definition, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListContactPropertyValues);
            try
            {
                return ChoiceListAdditionalDetail(ref listName, definition.valueDetailTypeID, ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListContactPropertyDescription = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListContactPropertyDescription";
        /// <summary>
        /// Builds the choice list for a contact property's descriptions from its description detail
        /// type.
        /// </summary>
        private bool ChoiceListContactPropertyDescription(ref string listName, ContactPropertyDefinitions.Definition definition, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListContactPropertyDescription);
            try
            {
                return ChoiceListAdditionalDetail(ref listName, definition.descriptionDetailTypeID, ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListInteractionPropertyValues = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListInteractionPropertyValues";
        /// <summary>
        /// Loads the detail and builds the list from it, the same steps the string overload of
        /// ChoiceListAdditionalDetail takes.
        /// </summary>
        private bool ChoiceListInteractionPropertyValues(ref string listName, string detailID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListInteractionPropertyValues);
            try
            {
                AdditionalDetail detail = null;
                if (!context.tenant.lists.LoadDetail(detailID, ref detail, ierror, context))
                    return false;
                return ChoiceListAdditionalDetail(ref listName, detail, ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListInteractionPropertyDescription = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListInteractionPropertyDescription";
        private bool ChoiceListInteractionPropertyDescription(ref string listName, InteractionPropertyDefinition definition, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListInteractionPropertyDescription);
            try
            {
                return ChoiceListAdditionalDetail(ref listName, definition.descriptionDetailTypeID, ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListAdditionalDetailID = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListAdditionalDetail";
        /// <summary>
        /// Loads the additional detail by id and hands it to the overload that builds the list.
        /// </summary>
        private bool ChoiceListAdditionalDetail(ref string listName, string detailID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListAdditionalDetailID);
            try
            {
                Connection connection = rootBlock.GetLocal<Connection>("connection");
                Tenant tenant = rootBlock.GetLocal<Tenant>("tenant");
                AdditionalDetail detail = null;
                if (!context.tenant.lists.LoadDetail(detailID, ref detail, ierror, context))
                    return false;
                return ChoiceListAdditionalDetail(ref listName, detail, ierror, context);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListAdditionalDetail = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListAdditionalDetail";
        /// <summary>
        /// A null detail returns true without touching listName, so the input keeps a null
        /// choicelistName and renders as a text control. Each choice uses the same text as key and
        /// label, in ItemsSorted order.
        /// </summary>
        private bool ChoiceListAdditionalDetail(ref string listName, AdditionalDetail detail, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListAdditionalDetail);
            try
            {
                if (detail == null)
                    return true;

                Connection connection = rootBlock.GetLocal<Connection>("connection");
                FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

                // Choice lists are cached per list id in renderData.choices, so each one is built
                // once per render and shared by all inputs that use it.
                listName = "additionaldetail" + detail.listID;
                // The cache key uses the detail's listID, so two detail types that share a list id
                // also share one choice list.
                if (renderData.choices[listName] != null)
                    return true;

                List<KeyValuePair<string, string>> choices = new List<KeyValuePair<string, string>>();
                renderData.choices[listName] = choices;
                foreach (string value in detail.values.ItemsSorted())
                {
                    KeyValuePair<string, string> keyvalue = new KeyValuePair<string, string>(value, value);
                    choices.Add(keyvalue);
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListEmailsSelf = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListEmailsSelf";
        /// <summary>
        /// Lists the calling agent's email logins as choices for the self email parameter. With no
        /// calling agent, it returns true and leaves listName unchanged.
        /// </summary>
        private bool ChoiceListEmailsSelf(ref string listName, Contact callingAgent, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListEmailsSelf);
            try
            {
                if (callingAgent == null)
                    return true;

                Connection connection = rootBlock.GetLocal<Connection>("connection");
                FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

                // The agent is refreshed before its logins are read.
                if (!connection.CheckRefresh(ierror, context, callingAgent))
                    return false;

                // Cached per agent because the list holds that contact's own logins.
                listName = "emailsself" + callingAgent.contactID;
                if (renderData.choices[listName] != null)
                    return true;

                List<KeyValuePair<string, string>> choices = new List<KeyValuePair<string, string>>();
                renderData.choices[listName] = choices;

                foreach (Contact.Login login in callingAgent.logins.Values)
                {
                    if (!CompareID.DiffID(login.type, "Email") || !CompareID.DiffID(login.type, "Bounced"))
                    {
                        KeyValuePair<string, string> keyvalue = new KeyValuePair<string, string>(login.name, login.name);
                        choices.Add(keyvalue);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameChoiceListTopicsAskAQuestion = "SolriVan.Shared.Objects.FormMaker.FormMaker.ChoiceListTopicsAskAQuestion";
        /// <summary>
        /// Lists the ask-a-question topics for the current website. The list is cached per calling
        /// agent, or under anonymous when there is no agent.
        /// </summary>
        private bool ChoiceListTopicsAskAQuestion(ref string listName, Contact callingAgent, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChoiceListTopicsAskAQuestion);
            try
            {
                FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

                listName = "topicsaskaquestion" + (callingAgent != null ? callingAgent.contactID : "anonymous");
                if (renderData.choices[listName] != null)
                    return true;

                Connection connection = rootBlock.GetLocal<Connection>("connection");
                string websiteID = rootBlock.GetLocal<string>("websiteID");

                List<KeyValuePair<string, string>> choices = new List<KeyValuePair<string, string>>();
                renderData.choices[listName] = choices;

                Topics.TopicsGetAllResult ask = new Topics.TopicsGetAllResult();
                if (!context.tenant.topics.TopicsAskAQuestion(websiteID, ask, ierror, context))
                    return false;

                StringTable<string> prefixes = new StringTable<string>();
                foreach (var topic in ask.topics)
                {
                    string parentPrefix = prefixes[topic.parentID];
                    // Each level adds ". . " in front of its parent's prefix: a root topic gets
                    // "", a child ". . ", and a grandchild ". . . . ". This relies on parents
                    // being listed before their children; a topic whose parent has not appeared
                    // yet is shown as a root.
                    string prefix = parentPrefix != null ? ". . " + parentPrefix : "";
                    prefixes[topic.topicID] = prefix;
                    // The key is the topic id and the label is the indented name, so the posted
                    // value is the topic id.
                    KeyValuePair<string, string> keyvalue = new KeyValuePair<string, string>(topic.topicID, prefix + topic.name);
                    choices.Add(keyvalue);
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Turns the statement's named groups into flag names. confirmid, descriptionid, cpid,
        /// intid and the list and campaign ids map to the shorter names used as keys in
        /// allowedInputCombinations. Example: -email -required gives email and required.
        /// </summary>
        private StringSet InputFlagCheckSetup(Match match)
        {
            StringSet set = new StringSet();

            if (match.Groups["id"].Value.Length > 0)
                set.Add("id");
            if (match.Groups["customhtml"].Value.Length > 0)
                set.Add("customhtml");
            if (match.Groups["confirmid"].Value.Length > 0)
                set.Add("confirm");
            if (match.Groups["required"].Value.Length > 0)
                set.Add("required");
            if (match.Groups["textarea"].Value.Length > 0)
                set.Add("textarea");
            if (match.Groups["group"].Value.Length > 0)
                set.Add("group");
            if (match.Groups["cpid"].Value.Length > 0)
                set.Add("contactProperty");
            if (match.Groups["intid"].Value.Length > 0)
                set.Add("interactionProperty");
            if (match.Groups["password"].Value.Length > 0)
                set.Add("password");
            if (match.Groups["email"].Value.Length > 0)
                set.Add("email");
            if (match.Groups["firstname"].Value.Length > 0)
                set.Add("firstname");
            if (match.Groups["lastname"].Value.Length > 0)
                set.Add("lastname");
            if (match.Groups["descriptionid"].Value.Length > 0)
                set.Add("description");
            if (match.Groups["topics"].Value.Length > 0)
                set.Add("topics");
            if (match.Groups["addtolistid"].Value.Length > 0)
                set.Add("addtolist");
            if (match.Groups["addtocampaignid"].Value.Length > 0)
                set.Add("addtocampaign");
            if (match.Groups["myaccountparam"].Value.Length > 0)
                set.Add("myaccount");

            return set;
        }

        /// <summary>
        /// The main flag itself is always allowed. Any other flag not listed for that kind raises a
        /// setup error.
        /// </summary>
        private bool InputFlagCheck(string mainFlag, StringSet flags)
        {
            // Example: main flag contactProperty with the flags contactProperty, required and
            // email fails on email, because email is not in that kind's set. The message then says
            // -contactProperty and -email can't both be used. The first disallowed flag in set
            // order is the one reported.
            Sample.StringSet allowed = allowedInputCombinations[mainFlag];
            foreach (string flag in flags.Values)
                if (!allowed.Has(flag) && !Compare.Comp(flag, mainFlag))
                {
                    SetupError(context, "$input$ can't specify both -{0} and -{1}.", mainFlag, flag);
                    return false;
                }
            return true;
        }

        private static string nameInputEvaluator = "SolriVan.Shared.Objects.FormMaker.FormMaker.InputEvaluator";
        /// <summary>
        /// Finds every input, login name and login password statement and swaps each one for a
        /// guid. It then runs five steps in order: assign ids, set up properties and choice lists,
        /// link confirmations and descriptions, create property values, and render controls. Each
        /// step relies on maps filled by the steps before it.
        /// </summary>
        private bool InputEvaluator(ref string html, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInputEvaluator);
            try
            {
                //we must replace all $input$ with placeholders

                FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

                // Inputs are recorded both in this instance's blockInputs and in the render-wide
                // inputVars that Validate walks.
                MatchEvaluator evaluator = delegate (Match match)
                {
                    Input input = new Input();
                    input.match = match;
                    input.guid = Guid.NewGuid().ToString(); //not Magic.GetMagicGuid() because they are not part of the block preprocessing
                    blockInputs.Add(input);
                    renderData.inputVars.Add(input);

                    return input.guid;
                };

                // Ordinary $input$ statements get guids first, then login name and password tags.
                // All of them share blockInputs and are handled by the same later steps.
                html = Sample.Regex.inputRegex.regex.Replace(html, evaluator);

                //these two tags are also treated as normal inputs

                html = Sample.Regex.loginNameRegex.regex.Replace(html, evaluator);
                html = Sample.Regex.loginPasswordRegex.regex.Replace(html, evaluator);

                // Ids must be final before setup, because setup reads posted values by input.id.
                if (!InputEvaluatorFindIDs())
                    return false;
                // The form itself is broken: true is returned so that callers unwind without
                // reporting an internal failure.
                if (setupError)
                    return true; //return true even though html is garbage. setupError goes right back up without any additional processing.

       
                Hashtable<Input, PropertyGroup> groupForInput = new Hashtable<Input, PropertyGroup>();
                Hashtable<Input, PropertyGroup.Property> propertyForInput = new Hashtable<Input, PropertyGroup.Property>();
                Hashtable<Input, string> flagForInput = new Hashtable<Input, string>();
                // SetupError passes back the result of UserError, so a false here can come from a
                // form problem; setupError separates that from an internal failure.
                if (!InputEvaluatorSetup(groupForInput, flagForInput, propertyForInput) && !setupError)
                    return false;
                if (setupError)
                    return true; //return true even though html is garbage. setupError goes right back up without any additional processing.


                Hashtable<Input, Input> inputDescribedBy = new Hashtable<Input, Input>();
                Hashtable<Input, Input> inputWhichDescribes = new Hashtable<Input, Input>();
                // The return value is not used. A form problem is detected through the setupError
                // flag instead.
                InputEvaluatorFindRelationships(groupForInput, flagForInput, propertyForInput, inputDescribedBy, inputWhichDescribes);
                if (setupError)
                    return true; //return true even though html is garbage. setupError goes right back up without any additional processing.
                
                
                // Runs only after relationships are known, because confirming and describing
                // inputs must not add values.
                InputEvaluatorMakePropertyValues(propertyForInput, inputDescribedBy, inputWhichDescribes);
                InputEvaluatorMakeHtml(ref html, propertyForInput, inputDescribedBy);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Assigns the final id of each input in this block. Example with inputPrefix row2:
        /// -id'Email' gives row2email. With no -id, the statement text $input -email$ is cleaned to
        /// inputemail, giving row2inputemail, or row2inputemail1 when that id is taken.
        /// </summary>
        private bool InputEvaluatorFindIDs()
        {
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            //we must assign final ids
            foreach (Input input in blockInputs)
            {
                string id = input.match.Groups["id"].Value.Trim().ToLower();
                // Explicit ids are lower-cased and prefixed. Ids for inputs without one come from
                // the cleaned statement text and stay tentative until a later explicit id claims
                // them.
                string inputID = inputPrefix + id; //this input prefix ensures that repeated blocks have repeatprefix1, repeatprefix2, etc.
                if (Compare.Empty(id))
                {
                    inputID = inputPrefix + CleanID(input.match.ToString()); //any id we generate here is tentative at this point
                    if (renderData.inputForFieldID[inputID] != null)
                        inputID = GetNonConflictingID(inputID);
                }
                input.userGivenID = inputID;

                Input first = renderData.inputForFieldID[inputID];
                if (first != null)
                {
                    if (CompareID.SameID(inputID, first.userGivenID)) //the same -id can't be used by two inputs
                        return SetupError(context, "$input -id'{0}'$ can be specified only once.", inputID);
                    // A generated id collided with a user-given id. The earlier input is moved to
                    // a new id, and the later input keeps the id it was given.
                    first.id = GetNonConflictingID(inputPrefix + input.match.Value); //the earlier input got a generated id, so move it to another one
                    if (renderData.inputForFieldID[first.id] != null)
                        return SetupError(context, "$input$ must specify -id with a name: {0}", first.match.Value);
                    renderData.inputForFieldID[first.id] = first;
                }

                // Reached only when the prefix and the computed id are both empty.
                if (inputID.Length < 1)
                {
                    inputID = GetNonConflictingID(input.match.Value);
                    if (renderData.inputForFieldID[inputID] != null)
                        return SetupError(context, "$input$ must specify -id with a name: {0}", first.match.Value);
                }
                input.id = inputID;
                // Overwrites any earlier entry for this id; the earlier input was already moved to
                // its new id above.
                renderData.inputForFieldID[inputID] = input;
            }

            return true;
        }

        /// <summary>
        /// Sorts each input into its property group and decides what it feeds. The first matching
        /// kind wins, in this order: login name, login password, contact property, first or last
        /// name, interaction property, email, password, add to list, add to campaign, topics,
        /// myaccount. A statement that matches none of these is a plain field with no property or
        /// flag. flagForInput records text such as -contactProperty12, which
        /// InputEvaluatorFindRelationships compares to check that confirming and describing inputs
        /// target the same thing.
        /// </summary>
        private bool InputEvaluatorSetup(Hashtable<Input, PropertyGroup> groupForInput, Hashtable<Input, string> flagForInput, Hashtable<Input, PropertyGroup.Property> propertyForInput)
        {
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            StringTable<string> inputs = rootBlock.MakeValue<StringTable<string>>("inputs");
            Tenant tenant = rootBlock.GetLocal<Tenant>("tenant");
            Connection connection = rootBlock.GetLocal<Connection>("connection");
            Contact callingAgent = rootBlock.GetLocal<Contact>("callingAgent");
            // True when the render handles a posted form. The myaccount branch uses it to prefer
            // posted values over current membership.
            bool isPostback = rootBlock.GetLocal<bool>("isPost");

            foreach (Input input in blockInputs)
            {
                // Group names are trimmed and lower-cased, so -group'A' and -group'a ' share one
                // group.
                string group = input.match.Groups["group"].Value.Trim().ToLower();
                // An empty group name is a valid key; all inputs without -group share that one
                // group.
                PropertyGroup propertyGroup = GetPropertyGroup(group, rootBlock);
                if (propertyGroup == null)
                {
                    propertyGroup = new PropertyGroup(inputs);
                    propertyGroup.groupName = group;
                    rootBlock.MakeValue<StringTable<PropertyGroup>>("propertyGroups")[group] = propertyGroup;
                }
                groupForInput[input] = propertyGroup;

                string contactPropertyID = input.match.Groups["cpid"].Value.Trim();
                string interactionPropertyID = input.match.Groups["intid"].Value.Trim();
                bool isEmail = input.match.Groups["email"].Value.Length > 0;
                bool isFirstName = input.match.Groups["firstname"].Value.Length > 0;
                bool isLastName = input.match.Groups["lastname"].Value.Length > 0;
                bool isPassword = input.match.Groups["password"].Value.Length > 0;
                string addToList = input.match.Groups["addtolistid"].Value.Trim();
                string addToCampaign = input.match.Groups["addtocampaignid"].Value.Trim();
                bool isTextArea = input.match.Groups["textarea"].Value.Length > 0;
                // Confirm and describe ids are normalised the same way as -id values, so the later
                // lookups in inputForFieldID can match.
                string confirmInputID = input.match.Groups["confirmid"].Value.Trim().ToLower();
                string describeInputID = input.match.Groups["descriptionid"].Value.Trim().ToLower();
                bool isRequired = input.match.Groups["required"].Value.Length > 0;
                bool isTopics = input.match.Groups["topics"].Value.Length > 0;
                string myAccountParam = input.match.Groups["myaccountparam"].Value.Trim().ToLower();
                bool isLoginName = input.match.Groups["loginname"].Value.Length > 0;
                bool isLoginPassword = input.match.Groups["loginpassword"].Value.Length > 0;

                StringSet flags = InputFlagCheckSetup(input.match);

                //login name and password only record the posted values
                if (isLoginName)
                    rootBlock.SetGlobal("loginName", Pointer.KeepNotNull(inputs[input.id]));
                else if (isLoginPassword)
                    rootBlock.SetGlobal("loginPassword", Pointer.KeepNotNull(inputs[input.id]));

                else if (contactPropertyID.Length > 0)
                {
                    // After a failed flag check setupError is set, and returning true lets
                    // InputEvaluator stop on that flag.
                    if (!InputFlagCheck("contactProperty", flags))
                        return true;

                    ContactPropertyDefinitions.Definition definition = null;
                    if (!tenant.contactPropertyDefinitions.Load(contactPropertyID, ref definition, ierror, context))
                        return false;

                    if (definition == null)
                        return SetupError(context, "$input -contactProperty{0}$ specifies invalid contact property ID", contactPropertyID);

                    if (isTextArea && !definition.isMultiLine)
                        return SetupError(context, "$input -contactProperty{0}$ can not use -textarea, because the property is not multi-line.", contactPropertyID);

                    // The first input in the group for this id creates the property record, and
                    // later inputs reuse it.
                    PropertyGroup.Property property = propertyGroup.contactProperties[contactPropertyID];
                    if (property == null)
                    {
                        property = new PropertyGroup.Property();
                        property.propertyID = contactPropertyID;
                        property.allowMultiple = definition.allowMultiple;
                        input.isDate = property.isDate = CompareID.SameID(definition.valueSpecialType, "date");
                        input.isDatetime = property.isDatetime = CompareID.SameID(definition.valueSpecialType, "datetime");
                        input.isInteger = property.isInteger = CompareID.SameID(definition.valueSpecialType, "int");
                        input.isNumber = property.isNumber = CompareID.SameID(definition.valueSpecialType, "number");
                        property.hasDescriptions = definition.hasDescriptions;
                        propertyGroup.contactProperties[contactPropertyID] = property;
                    }

                    // An input that describes another input gets the description list. Every other
                    // input gets the value list.
                    if (definition.valueDetailTypeID != null)
                        if (describeInputID.Length < 1)
                            if (!ChoiceListContactPropertyValues(ref input.choicelistName, definition, ierror, context))
                                return false;

                    if (definition.hasDescriptions)
                        if (definition.descriptionDetailTypeID != null)
                            if (describeInputID.Length > 0)
                                if (!ChoiceListContactPropertyDescription(ref input.choicelistName, definition, ierror, context))
                                    return false;
                    propertyForInput[input] = property;
                    flagForInput[input] = "-contactProperty" + contactPropertyID;
                }
                else if (isFirstName || isLastName) //as above, except only first/last fixed properties
                {
                    if (!InputFlagCheck(isFirstName ? "firstname" : "lastname", flags))
                        return true;

                    // The fixed first and last name definitions are read from the refreshed
                    // definitions. Their property ids key the same contactProperties table as
                    // -contactProperty inputs, so -firstname and -contactProperty with that id
                    // share one Property.
                    if (!connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
                        return false;

                    ContactPropertyDefinition definition = (isFirstName ? tenant.contactPropertyDefinitions.propertyFirstName : tenant.contactPropertyDefinitions.propertyLastName);
                    contactPropertyID = definition.propertyID;
                    PropertyGroup.Property property = propertyGroup.contactProperties[contactPropertyID];
                    if (property == null)
                    {
                        property = new PropertyGroup.Property();
                        property.propertyID = definition.propertyID;
                        // When the property is created here it is single-valued, so a second
                        // -firstname input in the group becomes a confirmation of the first.
                        property.allowMultiple = false;
                        input.isDate = property.isDate = false;
                        input.isDatetime = property.isDatetime = false;
                        input.isInteger = property.isInteger = false;
                        input.isNumber = property.isNumber = false;
                        property.hasDescriptions = false;
                        propertyGroup.contactProperties[contactPropertyID] = property;
                    }
                    propertyForInput[input] = property;
                    flagForInput[input] = isFirstName ? "-firstname" : "-lastname";
                }
                else if (interactionPropertyID.Length > 0)
                {
                    //this is basically like the contact property, only checked against the interaction property

                    if (!InputFlagCheck("interactionProperty", flags))
                        return true;

                    if (!connection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions))
                        return false;

                    InteractionPropertyDefinition definition = tenant.interactionPropertyDefinitions.definitionsByID.Get(interactionPropertyID);
                    if (definition == null)
                        return SetupError(context, "$input -interactionProperty{0}$ specifies invalid interaction property ID", interactionPropertyID);

                    // The definition itself is also refreshed before its fields are read.
                    if (!connection.CheckRefresh(ierror, context, definition))
                        return false;

                    if (isTextArea && !definition.isMultiLine)
                        return SetupError(context, "$input -interactionProperty{0}$ can not use -textarea, because the property is not multi-line.", interactionPropertyID);

                    PropertyGroup.Property property = propertyGroup.interactionProperties[interactionPropertyID];
                    if (property == null)
                    {
                        property = new PropertyGroup.Property();
                        property.propertyID = interactionPropertyID;
                        property.allowMultiple = definition.allowMultiple;
                        input.isDate = property.isDate = definition.IsDate();
                        input.isDatetime = property.isDatetime = definition.IsDatetime();
                        input.isInteger = property.isInteger = definition.IsInteger();
                        input.isNumber = property.isNumber = definition.IsNumber();
                        property.hasDescriptions = definition.hasDescriptions;
                        propertyGroup.interactionProperties[interactionPropertyID] = property;
                    }

                    // Unlike contact properties, the value list here comes from
                    // definition.detailTypeID.
                    if (CompareID.NotEmpty(definition.detailTypeID))
                        if (describeInputID.Length < 1)
                            if (!ChoiceListInteractionPropertyValues(ref input.choicelistName, definition.detailTypeID, ierror, context))
                                return false;

                    if (definition.hasDescriptions && CompareID.NotEmpty(definition.descriptionDetailTypeID))
                        if (describeInputID.Length > 0)
                            if (!ChoiceListInteractionPropertyDescription(ref input.choicelistName, definition, ierror, context))
                                return false;

                    propertyForInput[input] = property;
                    flagForInput[input] = "-interactionProperty" + interactionPropertyID;
                }
                else if (isEmail)
                {
                    //we render the email input but save it in propertyGroup.contactProperties["login"], unlike the definition.propertyID stuff above

                    if (!InputFlagCheck("email", flags))
                        return true;

                    // Only the parameter self has an effect: it offers the calling agent's own
                    // email logins as a dropdown.
                    string type = input.match.Groups["emailparam"].Value.Trim().ToLower();
                    {
                        PropertyGroup.Property property = propertyGroup.contactProperties["login"];
                        if (property == null)
                        {
                            property = new PropertyGroup.Property();
                            property.propertyID = "login";
                            // Logins allow several values, so each -email input without -confirm
                            // adds one login instead of confirming the first.
                            property.allowMultiple = true;
                            propertyGroup.contactProperties["login"] = property;
                        }
                        if (Compare.Comp(type, "self"))
                        {
                            if (!ChoiceListEmailsSelf(ref input.choicelistName, callingAgent, ierror, context))
                                return false;
                            // If the calling agent has no email logins, a plain text box is
                            // rendered instead of an empty dropdown.
                            if ((input.choicelistName != null) && (renderData.choices[input.choicelistName].Count < 1))
                                input.choicelistName = null; //fall back to plain text rendering, in case nothing was collected
                        }
                        propertyForInput[input] = property;
                    }
                    flagForInput[input] = "-email";
                }
                else if (isPassword)
                {
                    //we render the password input but save it in propertyGroup.contactProperties["password"]

                    if (!InputFlagCheck("password", flags))
                        return true;

                    {
                        PropertyGroup.Property property = propertyGroup.contactProperties["password"];
                        if (property == null)
                        {
                            property = new PropertyGroup.Property();
                            property.propertyID = "password";
                            // Single-valued, so a second -password input in the same group
                            // confirms the first even without -confirm.
                            property.allowMultiple = false;
                            propertyGroup.contactProperties["password"] = property;
                        }
                        propertyForInput[input] = property;
                    }
                    flagForInput[input] = "-password";
                }
                else if (addToList.Length > 0)
                {
                    //INPUT ADD TO LIST

                    if (!InputFlagCheck("addtolist", flags))
                        return true;

                    PropertyGroup.Subscription subscription = new PropertyGroup.Subscription();
                    subscription.listID = addToList;
                    subscription.formFieldID = input.id;
                    // isChecked reflects the posted value at render time.
                    subscription.isChecked = Sample.FormSubmitter.IsChecked(inputs[input.id]);
                    propertyGroup.mailingListAdds.Add(subscription);

                    // Subscriptions get no Property, so they add no values and are not matched for
                    // single-value confirmation.
                    flagForInput[input] = "-addtolist" + addToList;
                }
                else if (addToCampaign.Length > 0)
                {
                    //INPUT ADD TO CAMPAIGN (IS A LIST)

                    if (!InputFlagCheck("addtocampaign", flags))
                        return true;

                    PropertyGroup.Subscription subscription = new PropertyGroup.Subscription();
                    subscription.listID = addToCampaign;
                    subscription.formFieldID = input.id;
                    subscription.isChecked = Sample.FormSubmitter.IsChecked(inputs[input.id]);
                    propertyGroup.campaignAdds.Add(subscription);

                    flagForInput[input] = "-addtocampaign" + addToCampaign;
                }
                else if (isTopics)
                {
                    if (!InputFlagCheck("topics", flags))
                        return true;

                    string param = input.match.Groups["topicparam"].Value.Trim().ToLower();
                    // An empty parameter is treated as askaquestion, and any other value is a
                    // setup error. Topics get no property or flag, so they cannot be the target of
                    // -confirm or -description.
                    if (Compare.Empty(param) || Compare.Comp(param, "askaquestion"))
                    {
                        if (!ChoiceListTopicsAskAQuestion(ref input.choicelistName, callingAgent, ierror, context))
                            return false;
                    }
                    else
                        return SetupError(context, "Unknown topic parameter on: {0}", input.match.Value);
                }
                else if (myAccountParam.Length > 0)
                {
                    if (!InputFlagCheck("myaccount", flags))
                        return true;

                    // Reads the current item from rootBlock's repeatList value. When that value is
                    // absent, the input keeps an empty value and nothing is added to the
                    // subscription set.
                    if (Compare.Comp(myAccountParam, "list"))
                    {
                        MyAccountSubscriptionList list = rootBlock.GetLocal<MyAccountSubscriptionList>("repeatList");
                        if (list != null)
                        {
                            // On postback the posted value wins; otherwise the box shows current
                            // membership.
                            input.value = isPostback ? Pointer.KeepNotNull(inputs[input.id]) : list.isOnList ? "yes" : "no";
                            if (FormSubmitter.IsChecked(input.value))
                            {
                                FormSubscription subs = null;
                                if (!MyAccountVars.LoadSubscriptions(rootBlock, ref subs, ierror, context))
                                    return false;
                                // A ticked box adds its list id to the shared subscriptions value
                                // loaded through MyAccountVars.
                                subs.set.listIDs.Add(list.listID);
                            }
                        }
                    }
                    else if (Compare.Comp(myAccountParam, "campaign"))
                    {
                        MyAccountSubscriptionList campaign = rootBlock.GetLocal<MyAccountSubscriptionList>("repeatCampaign");
                        if (campaign != null)
                        {
                            input.value = isPostback ? Pointer.KeepNotNull(inputs[input.id]) : campaign.isOnList ? "yes" : "no";
                            if (FormSubmitter.IsChecked(input.value))
                            {
                                FormSubscription subs = null;
                                if (!MyAccountVars.LoadSubscriptions(rootBlock, ref subs, ierror, context))
                                    return false;
                                subs.set.campaignIDs.Add(campaign.listID);
                            }
                        }
                    }
                    else if (Compare.Comp(myAccountParam, "article"))
                    {
                        MyAccountSubscribedArticleList article = rootBlock.GetLocal<MyAccountSubscribedArticleList>("repeatArticle");
                        if (article != null)
                        {
                            // Article boxes default to yes when the form is not a postback.
                            input.value = isPostback ? Pointer.KeepNotNull(inputs[input.id]) : "yes";
                            if (FormSubmitter.IsChecked(input.value))
                            {
                                FormSubscription subs = null;
                                if (!MyAccountVars.LoadSubscriptions(rootBlock, ref subs, ierror, context))
                                    return false;
                                // Article ids are stored with the article- prefix.
                                subs.set.articleIDs.Add("article-" + article.articleID);
                            }
                        }
                    }
                }
                else
                {
                    // A plain field cannot confirm or describe another, because it has no property
                    // to compare against.
                    if (confirmInputID.Length > 0)
                        return SetupError(context, "$input -confirm'{0}'$ must specify -contactProperty, -interactionProperty, -email, or -password.", confirmInputID);
                    if (describeInputID.Length > 0)
                        return SetupError(context, "$input -describe'{0}'$ must specify -contactProperty or -interactionProperty.", describeInputID);
                }
            }

            return true;
        }

        /// <summary>
        /// Links inputs to the inputs they confirm or describe. It checks that both inputs exist,
        /// share a -group and have the same flagForInput text. Example: -id'pw' -password and
        /// -confirm'pw' -password in one group link the second input to the first, while
        /// -confirm'pw' with -email fails with a message naming -password. InputEvaluator ignores
        /// the return value and reads setupError instead.
        /// </summary>
        private bool InputEvaluatorFindRelationships(Hashtable<Input, PropertyGroup> groupForInput, Hashtable<Input, string> flagForInput, Hashtable<Input, PropertyGroup.Property> propertyForInput, Hashtable<Input, Input> inputDescribedBy, Hashtable<Input, Input> inputWhichDescribes)
        {
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            Hashtable<PropertyGroup.Property, Input> firstInputForProperty = new Hashtable<PropertyGroup.Property, Input>();
            foreach (Input input in blockInputs)
            {
                //we find confirmation relationships

                string confirmInputID = input.match.Groups["confirmid"].Value.Trim().ToLower();
                if (confirmInputID.Length > 0)
                {
                    Input confirmInput = renderData.inputForFieldID[confirmInputID];
                    if ((confirmInput == null) || (confirmInput == input))
                        return SetupError(context, "$input -confirm'{0}'$ does not match a valid -id.", confirmInputID);
                    // Groups are compared as objects, and two inputs share a PropertyGroup only
                    // when they name the same group.
                    if (groupForInput[input] != groupForInput[confirmInput])
                        return SetupError(context, "$input -id'{0}'$ and $input -confirm'{0}'$ must specify the same -group.", confirmInputID);
                    if (flagForInput[confirmInput] == null)
                        return SetupError(context, "$input -confirm'{0}'$ requires that $input -id'{0}'$ specifies -contactProperty, -interactionProperty, -email, or -password.", confirmInputID);
                    if (!Compare.Comp(flagForInput[input], flagForInput[confirmInput]))
                        return SetupError(context, "$input -confirm'{0}'$ must specify {1}.", confirmInputID, flagForInput[confirmInput]);
                    renderData.inputConfirmedBy[input] = confirmInput;
                }
                else
                {
                    //for properties that allow only one value, further inputs for the same property act as confirmations of the first one

                    PropertyGroup.Property property = propertyForInput[input];
                    // For a single-valued property, later inputs in the group become confirmations
                    // of the first one instead of extra values.
                    if ((property != null) && !property.allowMultiple)
                    {
                        // Example: with two -firstname inputs in one group, the second is stored
                        // as confirming the first. It adds no value, and Validate requires both
                        // posted values to match.
                        if (firstInputForProperty[property] != null)
                            renderData.inputConfirmedBy[input] = firstInputForProperty[property];
                        else
                            firstInputForProperty[property] = input;
                    }
                }
                //we find description relationships

                string describeInputID = input.match.Groups["descriptionid"].Value.Trim().ToLower();
                if (describeInputID.Length > 0)
                {
                    Input describeInput = renderData.inputForFieldID[describeInputID];
                    if ((describeInput == null) || (describeInput == input))
                        return SetupError(context, "$input -description'{0}'$ does not match a valid $input -id$", describeInputID);
                    if (groupForInput[input] != groupForInput[describeInput])
                        return SetupError(context, "$input -id'{0}'$ and $input -description'{0}'$ do not specify the same -group.", describeInputID);
                    if (flagForInput[describeInput] == null)
                        return SetupError(context, "$input -describe'{0}'$ requires that $input -id'{0}'$ specifies -contactProperty or -interactionProperty.", describeInputID);
                    if (!Compare.Comp(flagForInput[input], flagForInput[describeInput]))
                        return SetupError(context, "$input -describe'{0}'$ must specify {1}.", describeInputID, flagForInput[describeInput]);
                    if (inputDescribedBy[input] != null)
                        return SetupError(context, "$input -describe'{0}'$ can only exist one time.", describeInputID);
                    inputDescribedBy[input] = describeInput;
                    // Both directions are kept. inputDescribedBy marks the describer so that it
                    // adds no value, and inputWhichDescribes lets the described input point its
                    // value at the describer's field.
                    inputWhichDescribes[describeInput] = input;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates one PropertyValue per primary input. Example: a -contactProperty12 input with id
        /// phone, described by an input with id phonetype, adds a value whose valueFormFieldID is
        /// phone and whose descriptionFormFieldID is phonetype; the describer adds nothing.
        /// </summary>
        private void InputEvaluatorMakePropertyValues(Hashtable<Input, PropertyGroup.Property> propertyForInput, Hashtable<Input, Input> inputDescribedBy, Hashtable<Input, Input> inputWhichDescribes)
        {
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            foreach (Input input in propertyForInput.Keys)
            {
                // Only primary inputs create values. Confirming inputs are checked in Validate,
                // and describing inputs are linked through descriptionFormFieldID.
                if ((renderData.inputConfirmedBy[input] == null) && (inputDescribedBy[input] == null))
                {
                    PropertyGroup.Property property = propertyForInput[input];
                    PropertyGroup.PropertyValue value = new PropertyGroup.PropertyValue();
                    value.valueFormFieldID = input.id;
                    if (inputWhichDescribes[input] != null)
                        value.descriptionFormFieldID = inputWhichDescribes[input].id;
                    // Values accumulate on the Property stored in propertyGroups, so the readers
                    // in PropertyGroup find them later.
                    property.values.Add(value);
                }
            }
        }

        /// <summary>
        /// Replaces each input's guid with its control, and the first applicable rule wins.
        /// customhtml leaves no markup; list, campaign and myaccount inputs become checkboxes;
        /// password inputs become password boxes; inputs with a choice list become dropdowns; the
        /// rest become text areas, date pickers or plain text boxes.
        /// </summary>
        private void InputEvaluatorMakeHtml(ref string html, Hashtable<Input, PropertyGroup.Property> propertyForInput, Hashtable<Input, Input> inputDescribedBy)
        {
            StringTable<string> inputs = rootBlock.MakeValue<StringTable<string>>("inputs");
            FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

            foreach (Input input in blockInputs)
            {
                bool isCustomHTML = input.match.Groups["customhtml"].Value.Length > 0;
                string inputID = input.id;
                string addToList = input.match.Groups["addtolistid"].Value.Trim();
                string addToCampaign = input.match.Groups["addtocampaignid"].Value.Trim();
                bool isPassword = input.match.Groups["password"].Value.Length > 0 || input.match.Groups["loginpassword"].Value.Length > 0;
                bool isRequired = input.match.Groups["required"].Value.Length > 0;
                bool isTextArea = input.match.Groups["textarea"].Value.Length > 0;
                string myAccountParam = input.match.Groups["myaccountparam"].Value.Trim().ToLower();

                if (isCustomHTML)
                {
                    // With customhtml the guid is deleted, so no control is generated for this
                    // input.
                    html = html.Replace(input.guid, "");
                    continue;
                }
                else
                {
                    // Posted values take priority over preset input.value.
                    string currentValue = inputs[inputID] == null ? input.value : inputs[inputID];
                    if ((addToList.Length > 0) || (addToCampaign.Length > 0) || (myAccountParam.Length > 0))
                    {
                        // The checkbox is ticked when FormSubmitter.IsChecked accepts the current
                        // value.
                        html = html.Replace(input.guid, FormSubmitter.HtmlCheckbox(inputID, "", FormSubmitter.IsChecked(currentValue), true));
                        continue;
                    }
                    else if (isPassword)
                    {
                        html = html.Replace(input.guid, FormSubmitter.HtmlTextBoxPassword(true, null, inputID, currentValue));
                        continue;
                    }
                    else if (input.choicelistName != null)
                    {
                        List<KeyValuePair<string, string>> prepends = new List<KeyValuePair<string, string>>();
                        // Example: an optional -contactProperty with a value list gets an empty
                        // first choice, so nothing has to be picked. A required one, or the
                        // describing input of a pair, gets no empty choice.
                        if (!isRequired)
                            if (propertyForInput[input] != null)
                                if (inputDescribedBy[input] == null)
                                    prepends.Add(new KeyValuePair<string, string>("", "")); //an empty choice lets an optional property stay unset

                        html = html.Replace(input.guid, FormSubmitter.HtmlDropdown(inputID, prepends, renderData.choices[input.choicelistName], currentValue));
                        continue;
                    }
                    else if (isTextArea)
                    {
                        html = html.Replace(input.guid, FormSubmitter.HtmlTextArea(true, "", null, null, inputID, currentValue));
                        continue;
                    }
                    else if (input.isDate)
                    {
                        // Date inputs get the datepicker class and a ui-date attribute. Datetime
                        // inputs without a choice list or textarea fall through to a plain text
                        // box.
                        html = html.Replace(input.guid, FormSubmitter.HtmlTextBox(true, "datepicker", inputID, currentValue, " ui-date=\"dateOptions\""));
                        continue;
                    }
                    else
                    {
                        html = html.Replace(input.guid, FormSubmitter.HtmlTextBox(true, "", inputID, currentValue));
                        continue;
                    }
                }
            }
        }
        private string FileUploadEvaluator(Match match)
        {
            return "";
        }

        #endregion
        #region Data Post Load/Handling

        /// <summary>
        /// With the details group, it writes errorDetails as JSON entries; otherwise it writes
        /// errors as plain strings, both formatted for the current encoding. valuerMatch is set so
        /// that a js flag on the statement applies.
        /// </summary>
        private string ErrorEvaluator(Match match)
        {
            if (match.Groups["details"].Value.Length > 0)
            {
                List<string> errorDetails = rootBlock.MakeValue<List<string>>("errorDetails");
                valuerMatch = match;
                return EncodeJson(errorDetails);
            }
            else
            {
                List<string> errors = rootBlock.MakeValue<List<string>>("errors");
                valuerMatch = match;
                return EncodePlain(errors);
            }
        }

        #endregion
        #region Execution, Evaluation, IFs

        private static string nameValidate = "Form_Maker.FormMaker.Validate";
        /// <summary>
        /// Checks posted values against every input recorded in renderData, so it must run after
        /// Evaluate on the same instance, once inputs is filled. The first problem found is
        /// reported through UserError, and that result is returned.
        /// </summary>
        public bool Validate(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidate);
            try
            {
                FormRenderData renderData = rootBlock.GetLocal<FormRenderData>("renderData");

                StringTable<string> inputs = rootBlock.MakeValue<StringTable<string>>("inputs");

                foreach (Input input in renderData.inputVars)
                {
                    string id = input.id;
                    // confirm is the input this one must equal, and the mismatch message names
                    // that input's id. Only one type check applies per input, date before integer
                    // before number, and an empty value passes it.
                    Input confirm = renderData.inputConfirmedBy[input];
                    // Checks run in order (required, confirmation, then type), and the first
                    // failure stops validation.
                    if ((input.match.Groups["required"].Value.Length > 0) && (Pointer.KeepNotNull(inputs[id]).Length < 1))
                        return ierror.UserError(context, "Required field missing: {0}", id);
                    else if ((confirm != null) && (!Compare.Comp(inputs[id], inputs[confirm.id])))
                        return ierror.UserError(context, "Confirmation {0} does not match.", confirm.id);
                    else if (input.isDate)
                    {
                        string value = Pointer.KeepNotNull(inputs[id]).Trim();
                        if (value.Length > 0)
                        {
                            try
                            {
                                // Parsing uses the current culture.
                                DateTime dummy = DateTime.Parse(value);
                            }
                            catch
                            {
                                return ierror.UserError(context, "Invalid or unrecognized date entered: {0}", id);
                            }
                        }
                    }
                    else if (input.isInteger)
                    {
                        // Example: 7 with surrounding spaces is trimmed and passes, while 12.5
                        // fails int.TryParse and is reported.
                        string value = String.NotNull(inputs[id]).Trim();
                        int temp = 0;
                        if (CompareID.NotEmpty(value))
                            if (!int.TryParse(value, out temp))
                                return ierror.UserError(context, "Invalid or unrecognized integer entered: {0}", id);
                    }
                    else if (input.isNumber)
                    {
                        string value = String.NotNull(inputs[id]).Trim();
                        // decimal.TryParse uses the current culture, so the accepted decimal
                        // separator depends on it.
                        decimal temp = new decimal();
                        if (CompareID.NotEmpty(value))
                            if (!decimal.TryParse(value, out temp))
                                return ierror.UserError(context, "Invalid or unrecognized number value entered: {0}", id);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Returns null until InputEvaluatorSetup creates the group. The empty name is the group
        /// for inputs without -group.
        /// </summary>
        public static PropertyGroup GetPropertyGroup(string groupName, Block block)
        {
            return block.MakeValue<StringTable<PropertyGroup>>("propertyGroups")[groupName];
        }

        #endregion
    }
}
