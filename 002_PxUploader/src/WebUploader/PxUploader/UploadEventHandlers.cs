/*
 * Delegates for the uploader's per-file and all-files completion events.
 */
using System;

namespace PxUploader
{
    public delegate void AllCompleteUploadEventHandler(object sender, EventArgs e);

    public delegate void CompleteUploadEventHandler(object sender, string FileName, string Path, EventArgs e);
}
