/*
 * Edits one PropertyLogin through a name text box and a type dropdown. Page_Load creates both
 * controls, so it must run first; SetValue fills them, Page_Render writes them into a two-cell
 * table when visible, and GetValue reads them back.
 */
using System;
using System.Text;
using SolriVan.iService.WebApp;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo {
    public class PropertyLoginValue : PageObjectSimple {
        public TextBox name;
        public Dropdown<string> type;

        public PropertyLoginValue(string ID, PageCommon Page) : base(ID, Page) {
        }
        public override void Page_Load() {
            base.Page_Load();
            name=new TextBox(ID+"Name",this,"","property-login-name");
            type=new Dropdown<string>(ID+"Type",this,"property-login-type");
        }
        public void Page_Render() {
            if(!IsVisible()) { return; }
            StringBuilder html=new StringBuilder();
            AppendLine(html,"<div class=\"property-login-value\">");
            AppendLine(html,"    <table><tr>");
            FormatLine(html,"        <td class=\"property-login-value-name\">{0}</td>",name.Html(true));
            FormatLine(html,"        <td class=\"property-login-value-type\">{0}</td>",type.Html(true));
            AppendLine(html,"    </tr></table>");
            AppendLine(html,"</div>");
            this.html.Text=html.ToString();
        }
        public void SetValue(SampleProxy.iService.PropertyLogin login) {
            name.Set(login.name);
            // Email, Bounced or empty types get all three choices; any other type is offered as
            // its only option.
            if(CompareID.SameID(login.type,"Email") 
            || CompareID.SameID(login.type,"Bounced") 
            || Compare.Empty(login.type)) {
                type.SetData(new string[]{"Email","Bounced",""});
            } else {
                type.SetData(new string[]{login.type});
            }
            type.Select(login.type.NotNull());
        }
        internal SampleProxy.iService.PropertyLogin GetValue() {
            // A blank or whitespace-only name yields null instead of a login, though a kept name
            // is stored untrimmed.
            if(Sample.Pointer.KeepNotNull(name.Get()).Trim().Length<1) { return null; }
            return new SampleProxy.iService.PropertyLogin() {
                name=name.Get(),
                type=type.Selected()
            };
        }
    }
}
