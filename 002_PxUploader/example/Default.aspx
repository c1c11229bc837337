<%@ Page Language="C#" %>
<%@ Register Assembly="PxUploader" Namespace="PxUploader" TagPrefix="px" %>
<script runat="server">
    // catat event PxUploader di App_Data/events.log
    void Record(string line)
    {
        System.IO.File.AppendAllText(Server.MapPath("~/App_Data/events.log"), line + "\n");
    }

    void Uploader1_CompleteUpload(object sender, string FileName, string Path, EventArgs e)
    {
        Record("CompleteUpload " + FileName + " " + Path);
    }

    void Uploader1_AllCompleteUpload(object sender, EventArgs e)
    {
        Record("AllCompleteUpload");
    }

    void Page_Load(object sender, EventArgs e)
    {
        // event dipasang di sini: kode yang dibuat Mono dari markup tidak mengenali PxUploader.CompleteUploadEventHandler
        Uploader1.CompleteUpload += Uploader1_CompleteUpload;
        Uploader1.AllCompleteUpload += Uploader1_AllCompleteUpload;
        // __doPostBack untuk refresh halaman setelah semua upload selesai
        ClientScript.GetPostBackEventReference(this, string.Empty);
    }
</script>
<html>
<head runat="server"><title>PxUploader</title></head>
<body>
    <form id="form1" runat="server">
        <px:PxUploader ID="Uploader1" runat="server" ButtonText="Pilih Berkas" MultiFiles="false" />
    </form>
</body>
</html>
