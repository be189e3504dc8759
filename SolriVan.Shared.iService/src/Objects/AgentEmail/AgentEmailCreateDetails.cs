/*
 * Holds the fields of an outgoing agent email and prepares its body before it is used.
 * MakeBodyFromAction either fills body or bodyHtml from a form field or checks the body already
 * supplied. It then passes any HTML body to ExtractInlineImages, which moves base64 data-URI
 * images into uploads and points those image tags at cid: references. Both methods change body,
 * bodyHtml and uploads in place. On failure they report through the IError given and return false,
 * so callers must stop on false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Routing;
using System.Xml;
using System.Xml.Serialization;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using System.Text.RegularExpressions;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.AgentEmail
{
    public class AgentEmailCreateDetails
    {
        public int magic;
        public string contactID;
        public string inResponseToID;
        public string segmentID;
        public string mailboxID;
        public string topicID;
        public string[] tags;
        public string destEmail;
        public string cc;
        public string bcc;
        public string subject;
        public bool? addSubjectRefNum;
        public string body;
        public string bodyHtml;
        public string note;

        public List<string> attachments = new List<string>();
        /// <summary>
        /// With XmlElement, XmlSerializer writes each item directly under the parent as an upload
        /// element with no wrapping list element, and IsNullable false leaves null items out; the
        /// same holds for property and caseProperty below.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "upload")]
        public List<AttachmentUpload> uploads = new List<AttachmentUpload>();
        [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "property")]
        public List<Properties.SetProperty> properties = new List<Properties.SetProperty>();
        [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "caseProperty")]
        public List<Properties.SetProperty> caseProperties = new List<Properties.SetProperty>();

        public bool? autoGenerateHtmlIfMising;

        public AgentEmailAction action;
        public string notificationID;
        public bool expectingResponse;
        public string assignToAgentID;

        private static string nameMakeBodyFromAction = "AgentEmail.MakeBodyFromAction";

        /// <summary>
        /// Chooses the body source in this order. A non-empty bodyHtmlField is finalized against
        /// the block's inputs and results tables. Otherwise, when BoolQ.IsFalse holds for
        /// autoGenerateHtmlIfMising, the plain body must already have text. Otherwise bodyHtml or
        /// body must have text. A blank result fails with the user error shown. Only the HTML paths
        /// call ExtractInlineImages, so the onlyPlain path adds no uploads.
        /// </summary>
        public bool MakeBodyFromAction(Block arguments, string bodyHtmlField, bool onlyPlain, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameMakeBodyFromAction);

            try
            {
                var inputs = arguments.MakeValue<Sample.StringTable<string>>("inputs");
                var results = arguments.MakeValue<Sample.StringTable<string>>("results");

                if (CompareID.NotEmpty(bodyHtmlField))
                {
                    if (onlyPlain)
                    {
                        // The HTML field is first turned into plain text by
                        // Message.CreatePlainBody, and the finalized text overwrites this.body
                        // through the ref argument; bodyHtml is not touched on this path.
                        if (!Forms.FormInputFinalize(Message.CreatePlainBody(bodyHtmlField), inputs, results, ref this.body, ierror, nv)) return false;

                        this.body = SolriVan.String.NotNull(this.body);
                        if (this.body.Trim().Length < 1) return ierror.UserError(nv, "Body can not be blank.");
                    }
                    else
                    {
                        if (!Forms.FormInputFinalizeHtml(bodyHtmlField, inputs, results, ref this.bodyHtml, ierror, nv)) return false;

                        this.bodyHtml = SolriVan.String.NotNull(this.bodyHtml);
                        if (this.bodyHtml.Trim().Length < 1) return ierror.UserError(nv, "Body can not be blank.");
                        // Runs after the blank check, so any data-URI images in the finalized HTML
                        // become entries in this.uploads and are replaced by cid references.
                        if (!ExtractInlineImages(ref this.bodyHtml, this.uploads, ierror, nv)) return false;
                    }
                }
                else if (BoolQ.IsFalse(this.autoGenerateHtmlIfMising))
                {
                    if (SolriVan.String.NotNull(this.body).Trim().Length < 1) return ierror.UserError(nv, "Body can not be blank.");
                }
                else
                {
                    // In this branch only one of the two needs text; for example, an empty
                    // bodyHtml with a plain body of "Hi" passes.
                    if ((SolriVan.String.NotNull(this.bodyHtml).Trim().Length < 1) && (SolriVan.String.NotNull(this.body).Trim().Length < 1)) return ierror.UserError(nv, "Body can not be blank.");

                    if (CompareID.NotEmpty(this.bodyHtml))
                    {
                        if (!ExtractInlineImages(ref this.bodyHtml, this.uploads, ierror, nv)) return false;
                    }
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }


        /// <summary>
        /// Rewrites bodyHtml in place. Each src="data:&lt;mime&gt;;base64,&lt;data&gt;" attribute
        /// matched by embedImageRegex is decoded, added to uploads as a new AttachmentUpload and
        /// replaced with src="cid:&lt;contentID&gt;". For example,
        /// src="data:image/png;base64,&lt;data&gt;" becomes src="cid:ii_&lt;id&gt;", with an upload
        /// whose mimeType is image/png and whose name equals the content ID. Returns false only
        /// when an exception escapes.
        /// </summary>
        public static bool ExtractInlineImages(ref string bodyHtml, List<AttachmentUpload> uploads, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameExtractInlineImages);

            try
            {
                bodyHtml = embedImageRegex.Replace(SolriVan.String.NotNull(bodyHtml), match =>
                {
                    string mimeType = match.Groups["mime"].Value;
                    string base64Data = match.Groups["data"].Value;
                    byte[] raw = null;
                    try
                    {
                        // Data that is not valid base64 throws here; the catch returns the
                        // original match text, so that image stays inline and no upload is added.
                        raw = Convert.FromBase64String(base64Data);
                    }
                    catch { return match.ToString(); }
                    var au = new AttachmentUpload();
                    au.contents = raw;
                    au.mimeType = mimeType;
                    // The ii_ prefix plus the Magic.GetMagicGuid value with dashes removed forms
                    // the content ID, which the rewritten cid: reference uses exactly.
                    au.contentID = "ii_" + Magic.GetMagicGuid().Replace("-", "");
                    au.name = au.contentID;
                    uploads.Add(au);
                    return "src=\"cid:" + au.contentID + "\"";
                });

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        /// <summary>
        /// Matches only double-quoted src attributes, ignoring case; mime takes everything up to
        /// the first semicolon and data takes everything up to the closing quote, so single-quoted
        /// or unquoted data URIs are left as they are.
        /// </summary>
        static Regex embedImageRegex = new Regex(@"src=""data:(?<mime>[^;]*);base64,(?<data>[^""]*)""", RegexOptions.IgnoreCase);
        private static string nameExtractInlineImages = "AgentEmail.ExtractInlineImages";
    }
}
