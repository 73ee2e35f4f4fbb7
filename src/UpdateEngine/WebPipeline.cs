/*
 * Performs HTTP GETs through WebClient, with a new client for each request, and logs each URL.
 * Call wraps every request so that a proxy's 407 becomes an UpdateServiceException. DownloadFile
 * streams the response into a file in chunks, reporting a percentage after each chunk and checking
 * the token between chunks.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class WebPipeline : IWebPipeline
    {
        private readonly ILogger logger;

        public WebPipeline(IReport report, ILogger logger)
        {
            this.logger = logger;
        }

        // Set after the user agrees to retry a request that a proxy refused
        public bool UseDefaultCredentials { get; set; }

        public void SetMainWindowHandle(IntPtr handle)
        {
            // Only logs the handle; nothing keeps it.
            logger.Log("Web pipeline", "main window " + handle);
        }

        public string DownloadString(Uri uri)
        {
            using (WebClient client = CreateClient())
            {
                // The client is disposed after the string is read, whatever the outcome.
                return Call(uri, () => client.DownloadString(uri));
            }
        }

        public void DownloadFile(Uri uri, string path, long size, CancellationToken token, Action<int> progress)
        {
            using (WebClient client = CreateClient())
            using (Stream source = Call(uri, () => client.OpenRead(uri)))
            using (FileStream target = File.Create(path))
            {
                // Reads 81920 bytes at most per call; each read triggers one progress call.
                byte[] buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Checked after a read, so cancellation lands between chunks and leaves the
                    // partly written file on disk.
                    token.ThrowIfCancellationRequested();
                    target.Write(buffer, 0, read);
                    done += read;
                    // Math.Max caps the value at 100 if the server sends more than size. With size
                    // 200000, 81920 bytes give 40; with size 0, each call reports 100.
                    progress((int)(done * 100 / Math.Max(size, done)));
                }
            }
        }

        private WebClient CreateClient()
        {
            // Reads the flag when the client is created, so setting it affects only later
            // requests.
            WebClient client = new WebClient { UseDefaultCredentials = UseDefaultCredentials };
            if (UseDefaultCredentials && client.Proxy != null)
            {
                // The proxy also gets default credentials, since a 407 comes from the proxy rather
                // than the server.
                client.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            return client;
        }

        // A proxy's 407 becomes an UpdateServiceException that the caller can ask the user about
        private T Call<T>(Uri uri, Func<T> request)
        {
            logger.Log("Web pipeline", "GET " + uri);
            try
            {
                return request();
            }
            catch (WebException e)
            {
                logger.LogError(uri + ": " + e.Message);
                HttpWebResponse response = e.Response as HttpWebResponse;
                // Only a 407 response maps to ProxyAuthenticationRequired; a timeout has no
                // response, and other failures carry another status code.
                if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new UpdateServiceException(ErrorType.ProxyAuthenticationRequired, e.Message, true);
                }
                // Rethrows the original WebException with its stack intact.
                throw;
            }
        }
    }
}
