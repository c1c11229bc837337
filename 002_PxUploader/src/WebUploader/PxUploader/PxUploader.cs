/*
 * Renders a Flash-based uploader and also serves as its own upload endpoint. Render emits links to
 * embedded script and style resources, then a generated block that configures the uploadify
 * plugin, whose 'script' URL points back at the current page with Hook_To_PxUploader_HttpHandler
 * set to this control's ID. When such a request arrives, OnLoad passes it to ProcessRequest and
 * ends the response. ProcessRequest either saves a posted file, answers an existence-and-size
 * check (raising CompleteUpload on a match), or raises AllCompleteUpload. Most settings live in
 * ViewState; UploadDir, MultiFiles, VisibleButton and AutoUpload live in Session, which every
 * instance in a user's session shares.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: WebResource("PxUploader.uploadobj.jquery-1.4.2.min.js", "text/javascript")]
[assembly: WebResource("PxUploader.uploadobj.jquery.pxuploadify.v2.1.4.js", "text/javascript")]
[assembly: WebResource("PxUploader.uploadobj.swfobject.js", "text/javascript")]
[assembly: WebResource("PxUploader.uploadobj.uploadify.css", "text/css")]
[assembly: WebResource("PxUploader.uploadobj.uploadify.swf", "application/x-shockwave-flash")]
[assembly: WebResource("PxUploader.uploadobj.cancel.png", "image/png")]

namespace PxUploader
{
    /// <summary>
    /// Summary description for PxUploader.
    /// </summary>
    [Designer(typeof(RegisterHttpHandler))]
    public class PxUploader : Literal
    {
        /// <summary>
        /// Query-string key whose value must equal this control's ID for OnLoad to treat the
        /// request as an upload call; the same key is built into both generated script URLs.
        /// </summary>
        private const string constUploadScript = "Hook_To_PxUploader_HttpHandler";
        private const string cNullStateButtonText = "Choose Files";
        private const string cNullStateFileDescription = "Image Files";
        /// <summary>
        /// Semicolon-separated patterns such as "*.jpg". They are sent to the browser as 'fileExt'
        /// and parsed again on the server by IsAllowedFileExt. Being internal, the list is also
        /// reachable from elsewhere in the assembly.
        /// </summary>
        internal const string cNullStateFileExt = "*.jpg;*.png;*.gif;*.bmp;*.jpeg;*.zip;*.rar";
        /// <summary>
        /// Written unquoted into 'sizeLimit'. The generated onError handler divides it by 1024 to
        /// show KB, so it is treated as bytes; the value stays below int.MaxValue.
        /// </summary>
        private const int cNullStateSizeLimit = 2097151000;
        /// <summary>
        /// Folder name under the application root, resolved through MapPath("~") when files are
        /// saved or checked.
        /// </summary>
        private const string cNullStateUploadDir = "uploads";
        /// <summary>
        /// Default for the number the client sends as 'id', which is prefixed to every saved file
        /// name.
        /// </summary>
        private const int cNullStateIdUploadFile = 1;
        private const bool cNullStateMultiFile = true;
        private const bool cNullStateAutoUpload = true;
        /// <summary>
        /// Button width and height are only emitted when ButtonImageUrl is set.
        /// </summary>
        private const int cNullStateButtonWidth = 161;
        private const int cNullStateButtonHeight = 42;
        private const string cNullStateProgressBarColor = "#0099FF";
        private const bool cNullStateRefreshPageAfterUpload = false;
        private const bool cNullStateVisibleButton = true;

        /// <summary>
        /// Constructors
        /// </summary>
        public PxUploader()
        {
            // Placeholder only: Render overwrites Text with the generated markup before the
            // Literal writes it.
            Text = "PxUploader";
        }


        /// <summary>
        /// Matches when the file exists and its length, as a decimal string, equals FileSize
        /// exactly. A 1024-byte file matches "1024" but not "01024" or "1,024".
        /// </summary>
        private bool ExistFileName(string FileName, string FileSize)
        {
            bool exist = File.Exists(FileName);
            if (!exist)
                return false;
            else
            {
                FileInfo fileinfo = new FileInfo(FileName);
                string sizefile = fileinfo.Length.ToString();
                if (sizefile == FileSize)
                    return true;
                return false;
            }

        }

        /// <summary>
        /// Check the file's extension against a list such as "*.jpg;*.png" ("*.*" allows all)
        /// </summary>
        internal static bool IsAllowedFileExt(string FileName, string FileExt)
        {
            // Builds a pattern from the extension and compares it to each entry, ignoring case.
            // "photo.JPG" gives "*.JPG", which matches "*.jpg". A name with no extension gives
            // "*", which matches only when "*.*" is listed; "a.tar.gz" is judged by "*.gz".
            string fileExt = "*" + Path.GetExtension(FileName);
            // Trim lets lists like "*.jpg; *.png" work. Empty entries from doubled or trailing
            // semicolons never match, because fileExt is never shorter than "*".
            foreach (string ext in FileExt.Split(';'))
            {
                string pattern = ext.Trim();
                if (pattern == "*.*" || string.Equals(pattern, fileExt, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Load Event
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnLoad(EventArgs e)
        {
            // The control's Load event is raised before any upload call is handled.
            base.OnLoad(e);

            string query = this.Page.Request.QueryString[constUploadScript];
            // Comparing against the ID lets several uploaders on one page each answer only the
            // calls addressed to them.
            if (query == this.ID.ToString())
            {
                ProcessRequest(this.Context);
                // Ending here stops the page lifecycle, so the client script receives only the
                // short reply ("1", "Y", "N", "Ok." or "0") and no page markup after it.
                this.Context.Response.End();
            }
        }

        /// <summary>
        /// Check if the control is in Ajax UpdatePanel
        /// </summary>
        /// <returns></returns>
        private bool IsControlInUpdatePanel()
        {
            // Walks every ancestor, not just the direct parent, so an UpdatePanel anywhere above
            // the control counts.
            Control parent = this.Parent;
            while (parent != null)
            {
                if (parent is UpdatePanel)
                    return true;
                parent = parent.Parent;
            }
            return false;
        }

        /// <summary>
        /// Get Css File
        /// </summary>
        /// <param name="PathResource"></param>
        /// <returns></returns>
        private string GetCssFileUploader(string PathResource)
        {
            var strCss = new StringBuilder();
            strCss.Append("\r\n<link href='");
            // Produces the WebResource.axd URL for a resource embedded in this assembly and
            // declared by the WebResource attributes at the top of the file.
            string linkloaderCss = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), PathResource);
            strCss.Append(linkloaderCss);
            strCss.Append("' rel='stylesheet' type='text/css' />\r\n");
            return strCss.ToString();
        }

        /// <summary>
        /// Get Final Js Script
        /// </summary>
        /// <returns></returns>
        private string GetFinalJSScriptUploader()
        {
            string cancelImgUrl = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "PxUploader.uploadobj.cancel.png");
            // Reduced to the bare page name so generated URLs are relative to the page's own
            // folder. For example, "~/admin/Upload.aspx" becomes "Upload.aspx", which the browser
            // resolves back to the same page.
            string fileName = this.Page.AppRelativeVirtualPath;
            if (fileName.IndexOf("~/") != -1)
                fileName = fileName.Substring(fileName.LastIndexOf('/') + 1);

            var strJS = new StringBuilder();

            /* Input HTML for PxUploader file selected control */
            var strInput =
                new StringBuilder(
                    "\r\n<div id='px_fileInputDiv' style='display:none'>\r\n<input id='fileInput' name='fileInput' class='fileInput' type='file' />\r\n<input id='px_fileInputHidden' type='hidden' value='" + ConvBool(VisibleButton) + "' />\r\n</div>");

            /* The next statement is a code fragment that is used by PxUploader to re-activate 
            the form onAllComplete that allow us to insert data stored on back in client-side dinamically
            without refresh page */
            var LoadDataInClientCode = "'" + fileName + "?" + constUploadScript + "=" + this.ID + "',\r\n";

            // If is not refreshing all the Page
            var strRegisterJs2 =
                new StringBuilder(// Check all files uploaded
                                  "\t       success: function(result) {" + "\r\n" +
                                  "             if (result == 'Ok.') {" +
                                  "\t         \r\n               //alert('AllUploadComplete');" + "\r\n" +
                                  "               var EventArgTestFile = 'RefreshPageAll';");

            // Postback target for the all-complete callback: RefreshIDControl when set, otherwise
            // this control, always with the event argument 'RefreshPageAll'.
            string varRef = string.Empty;

            if (!string.IsNullOrEmpty(RefreshIDControl))
                varRef = "\r\n               __doPostBack('" +
                                  RefreshIDControl + "', EventArgTestFile);";
            else
                varRef = "\r\n               __doPostBack('" + this.ID + "', EventArgTestFile);";
            // Closes, in order, the if block, the success function, the ajax options object and
            // call, and the onAllComplete function. The trailing comma is needed because the
            // onError option follows.
            string strRegisterJs4 = "\r\n" +
                                    "              } " + "\r\n" +
                                    "           }" + "\r\n" +
                                    "           })},";

            // Same markup as strInput; this copy is appended in the UpdatePanel branch.
            var strRegisterJsHook =
                new StringBuilder("\r\n<div id='px_fileInputDiv' style='display:none'>\r\n<input id='fileInput' name='fileInput' class='fileInput' type='file' />\r\n<input id='px_fileInputHidden' type='hidden' value='" + ConvBool(VisibleButton) + "' />\r\n</div>");

            // Chooses the wrapper. Outside an UpdatePanel the plugin is attached once on
            // $(document).ready. Inside one it goes into pageLoad, which the ASP.NET AJAX client
            // calls after each partial postback as well, so the plugin is attached again to
            // re-rendered markup.
            bool ctrlInUpd = IsControlInUpdatePanel();

            var uploaderSwfUrl = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "PxUploader.uploadobj.uploadify.swf");

            // Declares a page-level id from IdUploadFile. It is posted as scriptData and becomes
            // the prefix of the saved file name.
            strJS.Append(
                " <script type='text/javascript'>" + "\r\n" +
                "       // <![CDATA[" + "\r\n" +
                "       var id = " + IdUploadFile + ";");


            if (!ctrlInUpd)
            {
                strJS.Append(
                    "\r\n       $(document).ready(\r\n       function() {" + "\r\n" +
                    "       $('#fileInput').uploadify({");
            }
            else
            {
                strJS.Append(
                    "\r\n       function pageLoad() {" + "\r\n" +
                    "       $('#fileInput').uploadify({");
            }

            // With ID "Uploader1" on "Upload.aspx", the script URL is
            // "Upload.aspx?Hook_To_PxUploader_HttpHandler=Uploader1", which OnLoad recognizes.
            strJS.Append(
                         "\r\n'uploader': '" + uploaderSwfUrl + "',\r\n"+
                         "'script': '" + fileName + "?" + constUploadScript + "=" + this.ID + "',\r\n" +
                          "'scriptData': { 'id': id}," +
                         "\r\n'cancelImg': '" + cancelImgUrl + "',\r\n");            

            // A custom image button also needs explicit size and a transparent wmode; the default
            // text button needs neither.
            if (!string.IsNullOrEmpty(ButtonImageUrl))
            {

                strJS.Append(
                    "'buttonImg': '" + ButtonImageUrl + "',\r\n");
                strJS.Append(
                    "'width': '" + ButtonWidth + "',\r\n");
                strJS.Append(
                    "'height': '" + ButtonHeight + "',\r\n");
                strJS.Append(
                    "'wmode': 'transparent',\r\n");
            }

            strJS.Append("'progressBarColor': '" + ProgressBarColor + "',\r\n");

            if (AutoUpload)
                strJS.Append("'auto': true,\r\n");
            else
                strJS.Append("'auto': false,\r\n");

            if (MultiFiles)
                strJS.Append("'multi': true,\r\n");
            else
                strJS.Append("'multi': false,\r\n");

            strJS.Append("'fileDesc': '" + FileDescription + "',\r\n");
            strJS.Append("'fileExt': '" + FileExt + "',\r\n");
            // Queue limit is fixed here and not configurable.
            strJS.Append("'queueSizeLimit': 90,\r\n");
            // Left unquoted so the client receives a number rather than a string.
            strJS.Append("'sizeLimit': " + SizeLimit + ",\r\n");
            strJS.Append("'buttonText': '" + ButtonText + "',\r\n");
            // Same target as the postback in onAllComplete.
            if (!string.IsNullOrEmpty(RefreshIDControl))
                strJS.Append("'idControl': '" + RefreshIDControl + "',\r\n");
            else
                strJS.Append("'idControl': '" + this.ID + "',\r\n");
            // Only the folder name is sent; the server builds the physical path itself.
            strJS.Append("'folder': '" + UploadDir + "',\r\n");

            // Mirrors the value placed in the hidden px_fileInputHidden input.
            if (VisibleButton)
                strJS.Append("'visibleBtn': true,\r\n");
            else
                strJS.Append("'visibleBtn': false,\r\n");

            // The callback is emitted when an AllCompleteUpload handler is attached or multiple
            // files are allowed. It sends a synchronous GET to the hook URL without CheckSaveFile
            // or EventType, so ProcessRequest takes its last branch, raises AllCompleteUpload and
            // replies "Ok.". Only that exact reply makes the browser call __doPostBack.
            if ((AllCompleteUpload != null) || MultiFiles)
            {
                strJS.Append("\r\n");
                strJS.Append("'onAllComplete': function(event, queueID, fileObj, response, data) {" + "\r\n");
                strJS.Append("        //alert('complete one file'); " + "\r\n");
                strJS.Append("        jQuery.ajax({" + "\r\n" +
                             "\t       type: 'GET'," + "\r\n" +
                             "\t       async: false," + "\r\n" +
                             "\t       dataType: 'text'," + "\r\n" +
                             "\t       url: " +
                             LoadDataInClientCode +
                             strRegisterJs2 +
                             varRef +
                             strRegisterJs4);
                strJS.Append("\r\n");
            }

            // The two endings differ in closing syntax: "});" closes the $(document).ready call,
            // while "};" closes the pageLoad function declaration.
            if (!ctrlInUpd)
            {
                strJS.Append("       'onError': function (a, b, c, d) {" + "\r\n" +
                             "       if (d.status == 404)" + "\r\n" +
                             "         alert('Could not find upload script. Use a path relative to: '+'<?= getcwd() ?>');" +
                             "\r\n" +
                             "       else if (d.type === 'HTTP')" + "\r\n" +
                             "         alert('error '+d.type+': '+d.status);" + "\r\n" +
                             "       else if (d.type ==='File Size')" + "\r\n" +
                             "         alert(c.name+' '+d.type+' Limit: '+Math.round(d.sizeLimit/1024)+'KB');" + "\r\n" +
                             "       else" + "\r\n" +
                             "         alert('error '+d.type+': '+d.text);" + "\r\n" +
                             "       }" + "\r\n" +
                             "     });" + "\r\n" +
                             "   });" + "\r\n" +
                             "   // ]]>" + "\r\n" +
                             "</script>");

                // Appends the hidden file input that the plugin replaces, together with the
                // VisibleButton flag as "1" or "0".
                strJS.Append(strInput);

            }
            else
            {
                strJS.Append("       'onError': function (a, b, c, d) {" + "\r\n" +
                             "       if (d.status == 404)" + "\r\n" +
                             "         alert('Could not find upload script. Use a path relative to: '+'<?= getcwd() ?>');" +
                             "\r\n" +
                             "       else if (d.type === 'HTTP')" + "\r\n" +
                             "         alert('error '+d.type+': '+d.status);" + "\r\n" +
                             "       else if (d.type ==='File Size')" + "\r\n" +
                             "         alert(c.name+' '+d.type+' Limit: '+Math.round(d.sizeLimit/1024)+'KB');" + "\r\n" +
                             "       else" + "\r\n" +
                             "         alert('error '+d.type+': '+d.text);" + "\r\n" +
                             "       }" + "\r\n" +
                             "     });" + "\r\n" +
                             "   };" + "\r\n" +
                             "   // ]]>" + "\r\n" +
                             "</script>");
                strJS.Append(strRegisterJsHook);
            }
            return strJS.ToString();
        }

        /// <summary>
        /// ConvBool
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string ConvBool(bool Value)
        {
            // Encodes the flag for the hidden input's value attribute.
            if (Value)
                return "1";
            else
                return "0";
        }

        /// <summary>
        /// GetJSScriptUploader
        /// </summary>
        /// <param name="PathResource"></param>
        /// <returns></returns>
        private string GetJSScriptUploader(string PathResource)
        {
            var strJS = new StringBuilder();

            strJS.Append("\r\n<script type='text/javascript' src='");
            string linkloaderJS = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), PathResource);
            strJS.Append(linkloaderJS);
            strJS.Append("'>\r\n</script>\r\n");

            return strJS.ToString();
        }

        /// <summary>
        /// GetAllJSScriptUploader
        /// </summary>
        /// <returns></returns>
        private string GetAllJSScriptUploader()
        {
            var strJS = new StringBuilder();
            // jQuery comes first because the generated block calls $(...).uploadify, which needs
            // jQuery and the plugin already loaded when it runs.
            strJS.Append(GetJSScriptUploader("PxUploader.uploadobj.jquery-1.4.2.min.js"));
            strJS.Append(GetJSScriptUploader("PxUploader.uploadobj.jquery.pxuploadify.v2.1.4.js"));
            strJS.Append(GetJSScriptUploader("PxUploader.uploadobj.swfobject.js"));
            strJS.Append(GetCssFileUploader("PxUploader.uploadobj.uploadify.css"));
            return strJS.ToString();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var strJS = new StringBuilder();
            var strJSFinal = new StringBuilder();

            const string
                strJSFinalInit =
                    "\r\n<!-- START Code Block for PxUploader -->\r\n";
            strJSFinal.Append(strJSFinalInit);

            strJSFinal.Append(GetAllJSScriptUploader());
            strJSFinal.Append(GetFinalJSScriptUploader());

            const string
                strJSFinalStop =
                    "\r\n<!-- STOP Code Block for PxUploader -->\r\n";
            strJSFinal.Append(strJSFinalStop);

            // Literal.Render writes Text, so the complete block goes out through the base class.
            Text = strJSFinal.ToString();
            base.Render(writer);
        }

        public string ButtonText
        {
            get
            {
                object obj = ViewState["ButtonText"];
                if (obj == null)
                {
                    return cNullStateButtonText;
                }
                return (string) obj;
            }
            set
            {
                // Assigning the default clears the entry, so ViewState holds only non-default
                // values and the getter falls back to the constant. The other settings follow the
                // same pattern.
                if (value != cNullStateButtonText)
                    ViewState["ButtonText"] = value;
                else
                    ViewState["ButtonText"] = null;
            }
        }

        public string ButtonImageUrl
        {
            get
            {
                object obj = ViewState["ButtonImageUrl"];
                if (obj == null)
                {
                    return string.Empty;
                }
                return (string) obj;
            }
            set
            {
                // A null value clears the entry and the getter then returns an empty string, which
                // suppresses the image-button options.
                if (value != null)
                    ViewState["ButtonImageUrl"] = value;
                else
                    ViewState["ButtonImageUrl"] = null;
            }
        }

        public int ButtonWidth
        {
            get
            {
                if (ViewState["ButtonWidth"] == null)
                {
                    return cNullStateButtonWidth;
                }
                return (int) ViewState["ButtonWidth"];
            }
            set
            {
                if (value != cNullStateButtonWidth)
                    ViewState["ButtonWidth"] = value;
                else
                    ViewState["ButtonWidth"] = null;
            }
        }

        public int ButtonHeight
        {
            get
            {
                if (ViewState["ButtonHeight"] == null)
                {
                    return cNullStateButtonHeight;
                }
                return (int) ViewState["ButtonHeight"];
            }
            set
            {
                if (value != cNullStateButtonHeight)
                    ViewState["ButtonHeight"] = value;
                else
                    ViewState["ButtonHeight"] = null;
            }
        }

        public string FileDescription
        {
            get
            {
                object obj = ViewState["FileDescription"];
                if (obj == null)
                {
                    return cNullStateFileDescription;
                }
                return (string) obj;
            }
            set
            {
                if (value != cNullStateFileDescription)
                    ViewState["FileDescription"] = value;
                else
                    ViewState["FileDescription"] = null;
            }
        }

        public string FileExt
        {
            get
            {
                object obj = ViewState["FileExt"];
                if (obj == null)
                {
                    return cNullStateFileExt;
                }
                return (string) obj;
            }
            set
            {
                if (value != cNullStateFileExt)
                    ViewState["FileExt"] = value;
                else
                    ViewState["FileExt"] = null;
            }
        }

        public string ProgressBarColor
        {
            get
            {
                object obj = ViewState["ProgressBarColor"];
                if (obj == null)
                {
                    return cNullStateProgressBarColor;
                }
                return (string) obj;
            }
            set
            {
                if (value != cNullStateProgressBarColor)
                    ViewState["ProgressBarColor"] = value;
                else
                    ViewState["ProgressBarColor"] = null;
            }
        }

        public int SizeLimit
        {
            get
            {
                if (ViewState["SizeLimit"] == null)
                {
                    return cNullStateSizeLimit;
                }
                return (int) ViewState["SizeLimit"];
            }
            set
            {
                if (value != cNullStateSizeLimit)
                    ViewState["SizeLimit"] = value;
                else
                    ViewState["SizeLimit"] = null;
            }
        }

        public int IdUploadFile
        {
            get
            {
                if (ViewState["IdUploadFile"] == null)
                {
                    return cNullStateIdUploadFile;
                }
                return (int) ViewState["IdUploadFile"];
            }
            set
            {
                if (value != cNullStateIdUploadFile)
                    ViewState["IdUploadFile"] = value;
                else
                    ViewState["IdUploadFile"] = null;
            }
        }

        public string UploadDir
        {
            get
            {
                // Session-backed, so a value persists across requests and is shared by every
                // uploader in the same session.
                object obj = HttpContext.Current.Session["UploadDir"];
                if (obj == null)
                {
                    return cNullStateUploadDir;
                }
                return (string) obj;
            }
            set
            {
                if (value != cNullStateUploadDir)
                    HttpContext.Current.Session["UploadDir"] = value;
                else
                    HttpContext.Current.Session["UploadDir"] = null;
            }
        }

        public bool MultiFiles
        {
            get
            {
                if (HttpContext.Current.Session["MultiFiles"] == null)
                {
                    return cNullStateMultiFile;
                }
                return (bool) HttpContext.Current.Session["MultiFiles"];
            }
            set
            {
                if (value != cNullStateMultiFile)
                    HttpContext.Current.Session["MultiFiles"] = value;
                else
                    HttpContext.Current.Session["MultiFiles"] = null;
            }
        }

        public bool VisibleButton
        {
            get
            {
                // Stored under the short key "VisB", not under the property name.
                if (HttpContext.Current.Session["VisB"] == null)
                {
                    return cNullStateVisibleButton;
                }
                return (bool) HttpContext.Current.Session["VisB"];
            }
            set
            {
                if (value != cNullStateVisibleButton)
                    HttpContext.Current.Session["VisB"] = value;
                else
                    HttpContext.Current.Session["VisB"] = null;
            }
        }

        public string RefreshIDControl
        {
            get
            {
                object obj = ViewState["RefreshIDControl"];
                if (obj == null)
                {
                    return string.Empty;
                }
                return (string) obj;
            }
            set
            {
                // An empty string is stored as-is, and null clears the entry; in both cases the
                // getter returns an empty string and this control's own ID is used instead.
                if (value != string.Empty)
                    ViewState["RefreshIDControl"] = value;
                else
                    ViewState["RefreshIDControl"] = string.Empty;
            }
        }

        public bool AutoUpload
        {
            get
            {
                if (HttpContext.Current.Session["AutoUpload"] == null)
                {
                    return cNullStateAutoUpload;
                }
                return (bool) HttpContext.Current.Session["AutoUpload"];
            }
            set
            {
                if (value != cNullStateAutoUpload)
                    HttpContext.Current.Session["AutoUpload"] = value;
                else
                    HttpContext.Current.Session["AutoUpload"] = null;
            }

        }

        public string Version
        {
            // Fixed text, independent of any stored state.
            get { return "v.1.67.01"; }
        }

        #region Upload session management

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // File-save branch. A missing "Filedata" file or a missing or non-numeric "id"
                // throws, and the catch below replies "0".
                if (context.Request.QueryString["CheckSaveFile"] == "1")
                {
                    HttpPostedFile postedFile = context.Request.Files["Filedata"];
                    int id = Int32.Parse(context.Request["id"]);
                    // Path.GetFileName keeps only the final name part. With id 7 and
                    // "C:\pics\cat.png" this gives "7cat.png", which is also the name checked
                    // against FileExt.
                    string regFileName = Convert.ToString(id) + Path.GetFileName(postedFile.FileName);
                    // Only the file types of FileExt, as the browser-side filter
                    if (!IsAllowedFileExt(regFileName, FileExt))
                        throw new ArgumentException("File type not allowed.");
                    // Build the path to save the file in   
                    string saveFilePath = HttpContext.Current.Server.MapPath("~")
                                           + Path.DirectorySeparatorChar + UploadDir + Path.DirectorySeparatorChar + regFileName;

                    // Save the file   
                    postedFile.SaveAs(saveFilePath);

                    // Indicate success   
                    context.Response.Write("1");
                    // Flush the response to make sure the text gets to the client
                    context.Response.Flush();

                }
                else if (context.Request.QueryString["EventType"] == "AllComplete")
                {
                    // Get file name
                    string FileName = Path.GetFileName(context.Request.QueryString["FileName"]);
                    // Compared as text with the saved file's length, so the client must send the
                    // exact decimal byte count.
                    string FileSize = context.Request.QueryString["FileSize"];
                    // Build the path to save the file in   
                    string saveFilePath = HttpContext.Current.Server.MapPath("~")
                                           + Path.DirectorySeparatorChar + UploadDir + Path.DirectorySeparatorChar + FileName;

                    // The full path is resolved before the call, so ExistFileName works on an
                    // absolute file.
                    if (ExistFileName(saveFilePath, FileSize))
                    {
                        // Indicate file exist 
                        context.Response.Write("Y");
                        // Raised only on a match, with the name exactly as the client sent it and
                        // the folder name, not the physical path.
                        OnCompleteUpload(FileName, UploadDir, null);
                    }
                    else
                    {
                        // Indicate file do not exist
                        context.Response.Write("N");
                    }

                }
                else
                {
                    // "Ok." is written before the event is raised. If a handler throws, the catch
                    // appends "0", the client reads "Ok.0", and no postback follows.
                    context.Response.Write("Ok.");
                    OnAllCompleteUpload(null);
                }
                // Flush the response to make sure the text gets to the client
                context.Response.Flush();
            }
            catch
            {
                // Every failure, including a disallowed file type, produces the same "0" reply.
                context.Response.Write("0");
                // Flush the response to make sure the text gets to the client
                context.Response.Flush();
            }

        }

        #endregion

        #region CompleteUpload Event

        /// <summary>
        /// Event Handler CompleteUpload
        /// </summary>
        public event CompleteUploadEventHandler CompleteUpload;

        protected virtual void OnCompleteUpload(string FileName, string Path, EventArgs e)
        {
            // Raised only when a handler is attached; ProcessRequest passes null for the
            // EventArgs.
            if (CompleteUpload != null)
                CompleteUpload(this, FileName, Path, e);
        }

        #endregion

        #region AllComplete Event

        /// <summary>
        /// Event Handler AllCompleteUpload
        /// </summary>
        public event AllCompleteUploadEventHandler AllCompleteUpload;

        protected virtual void OnAllCompleteUpload(EventArgs e)
        {
            // Same guard; handlers receive null EventArgs from ProcessRequest.
            if (AllCompleteUpload != null)
                AllCompleteUpload(this, e);
        }

        #endregion
    }
}
