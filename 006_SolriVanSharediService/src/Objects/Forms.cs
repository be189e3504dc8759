using System.Diagnostics.CodeAnalysis;
using System.Data.SqlTypes;

using Sample;

namespace SolriVan.Shared.iService.Objects
{
    public partial class Forms
    {
        /// <summary>
        /// Set of known form identifiers for this instance only, unlike the shared built-in table.
        /// </summary>
        public StringSet _formIDs;
        #region Methods

        /// <summary>
        /// Operation names are static but not readonly, so reassigning one changes it for every
        /// instance.
        /// </summary>
        private static string nameRefresh = "Forms/Refresh";
        private static string nameLoadForm = "Forms/LoadForm";
        private static string nameLookForForm = "Forms/LookForForm";
        private static string nameValidateFormID = "Forms/ValidateFormID";
        private static string nameValidateFormIDGet = "Forms/ValidateFormIDGet";
        private static string nameGetFormName = "Forms/GetFormName";
        private static string nameGetFormDescription = "Forms/GetFormDescription";
        private static string nameFormsIDSorted = "Forms/FormsIDSorted";
        private static string nameCreateForm = "Forms/CreateForm";
        private static string nameDelete = "Delete";
        private static string nameCreateDefaultRegistration = "Forms/CreateDefaultRegistration";
        private static string nameFormsGetByID = "Forms/FormsGetByID";
        /// <summary>
        /// One static table shared by every Forms instance and every thread, holding the built-in
        /// forms keyed by string; additions made through one instance are visible through all.
        /// </summary>
        public static StringTable<FormsGetByIDResult> builtInForms = new StringTable<FormsGetByIDResult>();

        /// <summary>
        /// The Finalize variants differ by the result type each returns.
        /// </summary>
        private static string nameFormInputFinalize = "Forms/FormInputFinalize";
        private static string nameFormInputFinalizeBool = "Forms/FormInputFinalizeBool";
        private static string nameFormInputFinalizeInt = "Forms/FormInputFinalizeInt";
        private static string nameFormInputTopicID = "Forms/FormInputTopicID";
        private static string nameFormInputInteractionID = "Forms/FormInputInteractionID";
        private static string nameFormInputFinalizeObj = "Forms/FormInputFinalizeObj";
        private static string nameFormInputFinalizeHtml = "Forms/FormInputFinalizeHtml";
        #endregion
    }
}
