using System.Web.Mvc;
using PxUploader;

/// Aksi upload untuk Flash: tiket forms datang sebagai parameter AuthenticationToken
public class UploadController : Controller
{
    [FlashCompatibleAuthorize]
    public ActionResult Index()
    {
        return Content(User.Identity.Name);
    }

    [FlashCompatibleAuthorize(Roles = "Uploader")]
    public ActionResult Uploader()
    {
        return Content(User.Identity.Name);
    }
}
