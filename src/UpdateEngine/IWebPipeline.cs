/*
 * HTTP access for the engine: fetch text, or stream a file to disk with progress and cancellation,
 * optionally sending default credentials.
 */
using System;
using System.Threading;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IWebPipeline
    {
        bool UseDefaultCredentials { get; set; }
        void SetMainWindowHandle(IntPtr handle);
        string DownloadString(Uri uri);
        void DownloadFile(Uri uri, string path, long size, CancellationToken token, Action<int> progress);
    }
}
