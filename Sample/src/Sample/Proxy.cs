/*
 * Builds a web-service client for the current HTTP request and turns uploaded files into
 * AttachmentUpload records. SetupProxy reads the endpoint from the appSettings key asmxUrl. It
 * also attaches the request's host name and client address, plus a session ID taken from the "sid"
 * cookie. GetUploads merges two sources of files: posted file inputs, and a JSON array of base64
 * files sent in the "_dragdropfiles" form field.
 */
using Sample;
using SampleProxy.iService;
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Configuration;
using System.Xml.Serialization;

namespace Sample {
    public class Proxy {

        /// <summary>
        /// Shape of one entry in the "_dragdropfiles" JSON array. contents is base64 text decoded
        /// in GetUploads.
        /// </summary>
        public class DragDropFile {
            public string name;
            public string type;
            public string contents;
        }

        public static SampleProxy.iService.iService SetupProxy(Uri url, string userHostAddress, NameValueCollection headers, HttpCookieCollection cookies) {
            var proxy = new SampleProxy.iService.iService();

            proxy.Url = WebConfigurationManager.AppSettings["asmxUrl"];
            proxy.Timeout = -1;
            proxy.UserSpecifiedDomainURLValue = new UserSpecifiedDomainURL();
            proxy.UserSpecifiedHostAddressValue = new UserSpecifiedHostAddress();
            proxy.UserSpecifiedDomainURLValue.url = RequestHost(url, headers);
            proxy.UserSpecifiedHostAddressValue.address = userHostAddress;
            // The session header is attached only when the "sid" cookie exists and its value is
            // non-empty.
            if (cookies["sid"] != null) {
                string sid = cookies["sid"].Value;
                if (!sid.Empty()) {
                    proxy.SessionIDValue = new SessionID();
                    proxy.SessionIDValue.sessionGuid = sid;
                }
            }
            return proxy;
        }

        public static string RequestHost(Uri url, NameValueCollection headers) {
            // Only for a localhost request URL is the browser's Host header preferred, with any
            // port cut off. For example, "intranet:8080" gives "intranet".
            if(url.Host.Comp("localhost")) {
                var hostName = headers["Host"];
                if(hostName != null) {
                    if(hostName.IndexOf(':') != -1) {
                        return hostName.Substring(0, hostName.IndexOf(':'));
                    } else {
                        return hostName;
                    }
                } else {
                    return url.Host;
                }
            } else {
                return url.Host;
            }
        }

        public static AttachmentUpload[] GetUploads(System.Web.HttpFileCollection attachments, StringTable<string> inputs) {
            var formParamAddFormAttachments = new System.Collections.Generic.List<AttachmentUpload>();
            if(attachments.Count > 0) {
                foreach(string key in attachments.AllKeys) {
                    var postedFile = attachments[key];
                    var result = new AttachmentUpload();
                    result.name = postedFile.FileName;
                    result.mimeType = postedFile.ContentType;
                    result.contents = new byte[postedFile.ContentLength];
                    postedFile.InputStream.Read(result.contents, 0, postedFile.ContentLength);
                    // A nameless file input with no bytes is one the user left blank, so it is not
                    // added.
                    if(result.name.Comp("") && result.contents.Length < 1) {
                        // skip it: its an empty file input
                    } else {
                        formParamAddFormAttachments.Add(result);
                    }
                }
            }
            if(inputs.ContainsKey("_dragdropfiles")) {
                var files = inputs["_dragdropfiles"];
                // The field is removed from the caller's inputs table, so later code that reads
                // inputs never sees the raw JSON.
                inputs.Remove("_dragdropfiles");
                try {
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var dragDropFiles = serializer.Deserialize<DragDropFile[]>(files);
                    foreach (var file in dragDropFiles){
                        var upload = new AttachmentUpload();
                        upload.name = file.name;
                        upload.mimeType = file.type;
                        upload.contents = Convert.FromBase64String(file.contents);
                        formParamAddFormAttachments.Add(upload);
                    }
                } catch {
                }
            }
            return formParamAddFormAttachments.ToArray();
        }
    }
}
