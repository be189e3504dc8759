/*
 * Loads a form definition through the service proxy and builds HTML markup strings for form
 * controls. Each HTML builder first turns optional settings into attribute fragments that begin
 * with a space, or into "" when the setting is absent, and then splices them into a format string.
 * The text shown to the user is HTML-encoded. The ID argument goes into the markup unencoded in
 * every builder, and so does the cssClass argument.
 */
using Sample;
using SampleProxy.iService;
using System;
using System.Web;

namespace Sample {
    public class FormSubmitter {

        public string formID;

        public FormsDisplayResult form;

        public bool LoadForm(string formID, StringTable<string> inputs, SampleProxy.iService.iService proxy, ref string userError) {
            this.formID = formID;
            form = Pointer.KeepNotNull(proxy.FormsDisplay(formID, null));
            // The || evaluates UserError only when the body is null or empty. UserError always
            // returns false, so it sets the message and makes LoadForm fail in one expression.
            return form.body != null && form.body.Length >= 1 || UserError(ref userError, "Specified form is empty.");
        }

        bool UserError(ref string userError, string message) {
            userError = message;
            return false;
        }

        /// <summary>
        /// Matches case-insensitively against the listed truthy words. Null or "" matches none of
        /// them and gives false.
        /// </summary>
        public static bool IsChecked(string value) {
            return Compare.String(value, "on", "true", "t", "1", "yes", "y");
        }

        public static string HtmlCheckbox(string id, string text, bool _checked, bool enabled) {
            var result = "";
            var isEnabled = enabled? "": " disabled=\"disabled\"";
            var isChecked = _checked? " checked=\"checked\"": "";
            // Format slot {1} appears on both the span and the input, so a disabled checkbox marks
            // both elements as disabled.
            result += string.Format("<span{1}><input id=\"{0}\" type=\"checkbox\" name=\"{0}\"{1}{2} />", id, isEnabled, isChecked);
            if(text != null && text.Length > 0) {
                result += string.Format("<label for=\"{0}\">{1}</label>", id, HttpUtility.HtmlEncode(text));
            }
            result += "</span>";
            return result;
        }

        public static string HtmlTextAreaWebApp(bool isEnabled, string cssClass, string ID, string value) {
            return HtmlTextArea(isEnabled, cssClass, "o2o.LoseFocus(this);", "o2o.GotFocus(this);", ID, value);
        }

        /// <summary>
        /// Slot {2}, the encoded value, is placed after a line break inside the element body, while
        /// the attributes fill slots {0}, {1} and {3}–{6}.
        /// </summary>
        public static string HtmlTextArea(bool isEnabled, string cssClass, string onblur, string onfocus, string ID, string value) {
            var enabled = !isEnabled? " disabled=\"disabled\"": "";
            var clazz = cssClass == null || cssClass == ""? "": string.Format(" class=\"{0}\"", cssClass);
            var id = ID == null? "": " id=\"" + ID + "\"";
            var name = ID == null? "": " name=\"" + ID + "\"";
            // The Empty() check treats null and "" alike, so either one drops the attribute
            // entirely.
            onblur = (onblur.Empty() ? "" : " onblur=\"" + HttpUtility.HtmlEncode(onblur) + "\"");
            onfocus = (onfocus.Empty() ? "" : " onfocus=\"" + HttpUtility.HtmlEncode(onfocus) + "\"");
            // After HTML encoding, braces in the value become numeric entities. For example,
            // "a{b}" is emitted as "a&#123;b&#125;".
            return string.Format("<textarea{0}{1} type=\"text\"{3}{4}{5}{6}>\r\n{2}</textarea>", id, name, HttpUtility.HtmlEncode(value).Replace("{", "&#123;").Replace("}", "&#125;"), enabled, clazz, onblur, onfocus);
        }

        public static string HtmlTextBox(bool isEnabled, string cssClass, string ID, string value) {
            return HtmlTextBox(isEnabled, cssClass, ID, value, "");
        }

        public static string HtmlTextBox(bool isEnabled, string cssClass, string ID, string value, string extraAttributes) {
            var enabled = !isEnabled? " disabled=\"disabled\"": "";
            // The class "text" is always present, and any cssClass is appended after it. For
            // example, "wide" gives class="text wide".
            var clazz = cssClass == null || cssClass == ""? " class=\"text\"": string.Format(" class=\"text {0}\"", cssClass);
            // extraAttributes is inserted raw right before "/>", so the caller must supply its own
            // leading space and its own encoding.
            return string.Format("<input id=\"{0}\" name=\"{0}\" type=\"text\" value=\"{1}\"{2}{3}{4} />", ID, HttpUtility.HtmlEncode(value), enabled, clazz, extraAttributes);
        }

        public static string HtmlTextBoxPassword(bool isEnabled, string cssClass, string ID, string value) {
            var enabled = !isEnabled ? " disabled=\"disabled\"" : "";
            var clazz = cssClass == null || cssClass == "" ? " class=\"text\"" : string.Format(" class=\"text {0}\"", cssClass);
            return string.Format("<input id=\"{0}\" name=\"{0}\" type=\"password\" value=\"{1}\"{2}{3} />", ID, HttpUtility.HtmlEncode(value), enabled, clazz);
        }

        /// <summary>
        /// specialChoices are emitted before choices. Each Key becomes the option value and each
        /// Value becomes the displayed text.
        /// </summary>
        public static string HtmlDropdown(string ID, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> specialChoices,
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> choices, string selectedItem) {
            string result = string.Format("<select name=\"{0}\" id=\"{0}\">", ID);
            foreach (var item in specialChoices) {
                result += HtmlDropdownItem(item.Key, item.Value, selectedItem);
            }
            foreach (var item in choices) {
                result += HtmlDropdownItem(item.Key, item.Value, selectedItem);
            }
            result += "</select>";
            return result;
        }

        public static string HtmlDropdown(string ID, string[] choices, string selectedItem) {
            string result = string.Format("<select name=\"{0}\" id=\"{0}\">", ID);
            foreach (var item in choices) {
                result += HtmlDropdownItem(item, item, selectedItem);
            }
            result += "</select>";
            return result;
        }

        static string HtmlDropdownItem(string key, string value, string selectedItem) {
            // Comp ignores case and treats null as equal to "". So a null selectedItem selects an
            // option whose key is "", and "ABC" selects an option keyed "abc".
            string selected = key.Comp(selectedItem) ? " selected=\"selected\"" : "";
            return string.Format("    <option{0} value=\"{1}\">{2}</option>", selected, HttpUtility.HtmlEncode(key), HttpUtility.HtmlEncode(value));
        }
    }
}
