using System;
using System.IO;
using System.Security.Policy;
using System.Web;

namespace PxUploader
{
    /// <summary>
    /// Summary description for UploadHandler
    /// </summary>
    public class PxHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Replies with a single text token. "1" means the file was saved, "Y" or "N" answers the
        /// size check, "Ok." answers any other request, and "0" means an exception was thrown.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                if (context.Request.QueryString["CheckSaveFile"] == "1")
                {
                    HttpPostedFile postedFile = context.Request.Files["Filedata"];
                    // A missing or non-numeric id throws, so the reply becomes "0".
                    int id = Int32.Parse(context.Request["id"]);
                    // The id is prefixed without a separator. For example, id 7 and "a.jpg" are
                    // saved as "7a.jpg".
                    string regFileName = Convert.ToString(id) + Path.GetFileName(postedFile.FileName);
                    // Only the file types that PxUploader allows by default
                    if (!PxUploader.IsAllowedFileExt(regFileName, PxUploader.cNullStateFileExt))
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
                    string FileSize = context.Request.QueryString["FileSize"];
                    // Build the path to save the file in   
                    string saveFilePath = HttpContext.Current.Server.MapPath("~")
                                           + Path.DirectorySeparatorChar + UploadDir + Path.DirectorySeparatorChar + FileName;

                    // Returns "Y" only if the file exists and its byte length, as decimal text,
                    // exactly equals FileSize.
                    if (ExistFileName(saveFilePath, FileSize))
                    {
                        // Indicate file exist 
                        context.Response.Write("Y");
                    }
                    else
                    {
                        // Indicate file do not exist
                        context.Response.Write("N");
                    }
                }
                else
                {
                    context.Response.Write("Ok.");                   
                }
                // Flush the response to make sure the text gets to the client
                context.Response.Flush();
            }
            catch
            {
                context.Response.Write("0");
                // Flush the response to make sure the text gets to the client
                context.Response.Flush();
            }

        }

        /// <summary>
        /// The instance is never pooled for reuse by a later request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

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
        /// Starts empty. Until it is set, paths become the site root, two separators, then the file
        /// name.
        /// </summary>
        private string FUploadDir = string.Empty;

        public string UploadDir
        {
            get
            {
                return FUploadDir;
            }
            set
            {
                FUploadDir = value;
            }
        }

        /// <summary>
        /// Takes a bare file name and resolves it under UploadDir itself, unlike the overload
        /// above, which takes a full path.
        /// </summary>
        private bool ExistFileName(string FileName, string FileSize, string Path)
        {
            // Build the path
            string saveFilePath = HttpContext.Current.Server.MapPath("~")
                                   + System.IO.Path.DirectorySeparatorChar + UploadDir + System.IO.Path.DirectorySeparatorChar + FileName;
            bool exist = File.Exists(saveFilePath);
            if (!exist)
                return false;
            else
            {
                FileInfo fileinfo = new FileInfo(saveFilePath);
                string sizefile = fileinfo.Length.ToString();
                if (sizefile == FileSize)
                    return true;
                return false;
            }

        }
    }
}
