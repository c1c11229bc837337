/*
 * Drives the PxUploader control on Default.aspx and the PxHttpHandler endpoint of the shared
 * example site. Uploads are multipart posts with an id field and a Filedata part, and the saved
 * name is the id followed by the file name. Effects are checked on disk under the site root and in
 * App_Data/events.log, where EventsOf returns only the text appended while an action runs. Each
 * test deletes the files it creates in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace BackEnd.Tests
{
    // PxUploader on 002_PxUploader/example/Default.aspx, and PxHttpHandler at pxuploadfile789.ashx
    [Collection("ExampleSite")]
    public class PxUploaderSiteTests
    {
        /// <summary>
        /// The query parameter makes a request to Default.aspx go to the handler of the control
        /// with ID Uploader1, so the page's events fire.
        /// </summary>
        private const string Hook = "Default.aspx?Hook_To_PxUploader_HttpHandler=Uploader1";
        private const string Handler = "pxuploadfile789.ashx";
        /// <summary>
        /// CR LF and high bytes make the byte-for-byte check fail if the upload passed through a
        /// text or encoding conversion.
        /// </summary>
        private readonly byte[] data = { 0, 1, 2, 13, 10, 200, 255 };
        private readonly ExampleSite site;

        public PxUploaderSiteTests(ExampleSite site)
        {
            this.site = site;
        }

        private string Events()
        {
            string log = Path.Combine(site.Root, "App_Data", "events.log");
            // A log that does not exist yet counts as empty.
            return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
        }

        // the events that the page records while action runs
        private string EventsOf(Action action)
        {
            string before = Events();
            action();
            // Relies on the log only growing: the part after the earlier length is what the action
            // appended; if the log shrank, Substring would throw.
            return Events().Substring(before.Length);
        }

        private string Get(string url)
        {
            return site.Text(site.Get(url));
        }

        private string Upload(string url, string fileName, int id)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(id.ToString()), "id");
            // A null fileName leaves out the Filedata part, to test a post with no file.
            if (fileName != null)
                form.Add(new ByteArrayContent(data), "Filedata", fileName);
            return site.Text(site.Client.PostAsync(url, form).Result);
        }

        [Fact]
        public void RendersTheBlockWithItsServedResourcesAndSettings()
        {
            string page = Get("Default.aspx");

            Assert.Contains("<!-- START Code Block for PxUploader -->", page);
            // Captures the WebResource.axd URLs of src and href attributes in single quotes, in
            // page order.
            MatchCollection links = Regex.Matches(page, "(?:src|href)='(/WebResource\\.axd[^']*)'");
            // Order matters: the i-th link must serve the i-th marker, jQuery, the uploadify
            // plugin, SWFObject, then the button style sheet.
            string[] contents = { "jQuery v1.12.4", "$.fn.uploadify", "SWFObject v2.2", ".pxuploadifyButton" };
            Assert.Equal(contents.Length, links.Count);
            for (int i = 0; i < contents.Length; i++)
            {
                HttpResponseMessage resource = site.Get(links[i].Groups[1].Value);
                Assert.Equal(HttpStatusCode.OK, resource.StatusCode);
                Assert.Contains(contents[i], site.Text(resource));
            }
            Assert.Contains("'buttonText': 'Pilih Berkas',", page);
            Assert.Contains("'multi': false,", page);
            Assert.Contains("'folder': 'uploads',", page);
            // The script setting posts back to the same page with the hook parameter.
            Assert.Contains("'script': '" + Hook + "',", page);
            // the onAllComplete request goes to the "Ok." branch
            Assert.DoesNotContain("CheckSaveFile", page);
        }

        [Fact]
        public void UploadSavesTheFileByteForByteInUploadDir()
        {
            // Id 41 plus foto.png gives 41foto.png under the uploads folder named in the control's
            // settings.
            string saved = Path.Combine(site.Root, "uploads", "41foto.png");
            try
            {
                // The answer is "1" when the file was saved, "0" when there was no file part or
                // the type was not allowed.
                Assert.Equal("1", Upload(Hook + "&CheckSaveFile=1", "foto.png", 41));
                Assert.Equal(data, File.ReadAllBytes(saved));
                Assert.Equal("0", Upload(Hook + "&CheckSaveFile=1", null, 41));
                // only the types of FileExt
                Assert.Equal("0", Upload(Hook + "&CheckSaveFile=1", "catatan.txt", 41));
                Assert.False(File.Exists(Path.Combine(site.Root, "uploads", "41catatan.txt")));
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public void CheckAnswersYAndFiresCompleteUploadOnlyForTheSavedFile()
        {
            string saved = Path.Combine(site.Root, "uploads", "52laporan.txt");
            // The file is written first, so the check has something to find; data is 7 bytes long.
            File.WriteAllBytes(saved, data);
            try
            {
                // A matching name and size 7 answers "Y" and logs one CompleteUpload line with the
                // name and folder; size 8 or an unknown name answers "N" and logs nothing.
                Assert.Equal("CompleteUpload 52laporan.txt uploads\n", EventsOf(() =>
                    Assert.Equal("Y", Get(Hook + "&EventType=AllComplete&FileName=52laporan.txt&FileSize=7"))));
                Assert.Equal(string.Empty, EventsOf(() =>
                {
                    Assert.Equal("N", Get(Hook + "&EventType=AllComplete&FileName=52laporan.txt&FileSize=8"));
                    Assert.Equal("N", Get(Hook + "&EventType=AllComplete&FileName=52hilang.txt&FileSize=7"));
                }));
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public void ControlOnAPageInASubfolderPointsAtItsOwnPage()
        {
            string folder = Path.Combine(site.Root, "bagian");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Halaman.aspx"),
                "<%@ Page Language=\"C#\" %>\n<%@ Register Assembly=\"PxUploader\" Namespace=\"PxUploader\" TagPrefix=\"px\" %>\n" +
                "<html><body><form runat=\"server\"><px:PxUploader ID=\"Uploader2\" runat=\"server\" /></form></body></html>");
            try
            {
                // The script URL is resolved against the subfolder page's own URL, so a relative
                // path that ignored the subfolder would not reach a page answering "Ok.".
                string script = Regex.Match(Get("bagian/Halaman.aspx"), "'script': '([^']*)'").Groups[1].Value;
                Assert.Equal("Ok.", Get(new Uri(new Uri(site.Client.BaseAddress, "bagian/Halaman.aspx"), script).ToString()));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void HookAloneAnswersOkAndFiresAllCompleteUpload()
        {
            // The hook with no other parameters answers "Ok." and logs AllCompleteUpload once.
            Assert.Equal("AllCompleteUpload\n", EventsOf(() => Assert.Equal("Ok.", Get(Hook))));
        }

        [Fact]
        public void HandlerSavesAndChecksInTheSiteRootWithoutEvents()
        {
            // The handler saves in the site root, not in the uploads folder.
            string saved = Path.Combine(site.Root, "63data.zip");
            try
            {
                // The handler runs outside any page, so none of these calls may add to the event
                // log.
                Assert.Equal(string.Empty, EventsOf(() =>
                {
                    Assert.Equal("1", Upload(Handler + "?CheckSaveFile=1", "data.zip", 63));
                    Assert.Equal(data, File.ReadAllBytes(saved));
                    Assert.Equal("Y", Get(Handler + "?EventType=AllComplete&FileName=63data.zip&FileSize=7"));
                    Assert.Equal("N", Get(Handler + "?EventType=AllComplete&FileName=63data.zip&FileSize=6"));
                    Assert.Equal("0", Upload(Handler + "?CheckSaveFile=1", null, 63));
                    // only the control's default types
                    Assert.Equal("0", Upload(Handler + "?CheckSaveFile=1", "catatan.txt", 63));
                    Assert.False(File.Exists(Path.Combine(site.Root, "63catatan.txt")));
                    Assert.Equal("Ok.", Get(Handler));
                }));
            }
            finally
            {
                File.Delete(saved);
            }
        }
    }
}
