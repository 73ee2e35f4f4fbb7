using System;
using System.IO;

namespace TELRAVIK.UpdateWizard.Common
{
    /// <summary>
    /// Holds a lock on a file named after the instance; a second process that asks while the lock
    /// is held is not the first instance. A file lock is used because it reaches across processes
    /// on every runtime this runs on.
    /// </summary>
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
                lockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                lockFile.Lock(0, 1);
                IsFirstInstance = true;
            }
            catch (IOException e)
            {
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
