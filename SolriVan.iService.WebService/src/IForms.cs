/*
 * Declares the form contract: display a form from its ID and a table of inputs, or submit the same
 * inputs together with a list of attachment uploads.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IForms {
        SolriVan.Shared.iService.Objects.Forms.FormsDisplayResult FormsDisplay(string formID, Sample.StringTable<string> inputs);
        
        SolriVan.Shared.iService.Objects.Forms.FormsSubmitResult FormsSubmit(string formID, Sample.StringTable<string> inputs, System.Collections.Generic.List<SolriVan.Shared.iService.Objects.AttachmentUpload> uploads);
    }
}

#pragma warning restore 1591
