/*
 * Holds a one-byte lock on a per-user file in the temp folder for as long as the object lives, so
 * a second process of the same user sees IsFirstInstance as false. Dispose closes the file, which
 * releases the lock.
 */
using System;
using System.IO;

namespace TELRAVIK.UpdateWizard.Common
{
    // A file lock, held while the instance runs, as it reaches across processes on every runtime
    public class SingleInstance : IDisposable
    {
        public enum Uniqueness { Session }

        private FileStream lockFile;

        public SingleInstance(string name, Uniqueness uniqueness, ILogger logger)
        {
            // Per session: one lock file a user
            string path = Path.Combine(Path.GetTempPath(), name + "." + Environment.UserName + ".lock");
            try
            {
                // FileShare.ReadWrite lets a second process open the file, so contention shows up
                // at Lock rather than at opening.
                lockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                // Throws IOException when another process already locks byte 0; the lock lasts
                // until the stream is closed.
                lockFile.Lock(0, 1);
                IsFirstInstance = true;
            }
            catch (IOException e)
            {
                // Closes the handle on failure so no file stays open, while IsFirstInstance stays
                // false. Only IOException is caught here.
                Dispose();
                logger.Log("Single instance", e.Message);
            }
            logger.Log("Single instance", path + (IsFirstInstance ? " acquired" : " held by another process"));
        }

        public bool IsFirstInstance { get; private set; }

        public void Dispose()
        {
            if (lockFile != null)
            {
                lockFile.Dispose();
                lockFile = null;
            }
        }
    }
}
