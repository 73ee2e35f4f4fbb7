/*
 * Writes timestamped lines to an appended log file and keeps the latest 50 in memory for
 * GetMiniLog. Open swaps a file writer in and Close swaps TextWriter.Null back, so Log can be
 * called at any time. Before Open or after Close, lines land only in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TELRAVIK.UpdateWizard.Common
{
    public class Logger : ILogger
    {
        private const int MiniLogLines = 50;
        private readonly Queue<string> miniLog = new Queue<string>();
        /// <summary>
        /// Starts as TextWriter.Null so Log never writes through a null reference.
        /// </summary>
        private TextWriter writer = TextWriter.Null;

        public bool Enabled { get; set; }

        public void Open(string path)
        {
            try
            {
                // Appends rather than overwrites. AutoFlush puts each line on disk as it is
                // written, and Synchronized serializes writes from several threads. On failure,
                // the previous writer stays in place.
                writer = TextWriter.Synchronized(new StreamWriter(path, true) { AutoFlush = true });
            }
            catch (Exception e)
            {
                Enabled = false;
                Console.Error.WriteLine("Logging is off, {0} cannot be opened: {1}", path, e.Message);
            }
        }

        public void LogCommandLine()
        {
            Log("Command line: " + String.Join(" ", Environment.GetCommandLineArgs()));
        }

        public void Log(string text)
        {
            string line = DateTime.Now.ToString("s") + " " + text;
            lock (miniLog)
            {
                miniLog.Enqueue(line);
                // Drops the oldest entry: the 51st line raises the count to 51, so the first line
                // is dequeued and 50 remain.
                if (miniLog.Count > MiniLogLines)
                    miniLog.Dequeue();
            }
            writer.WriteLine(line);
        }

        public void Log(string caption, string text)
        {
            Log(caption + ": " + text);
        }

        public void LogError(string text)
        {
            Log("ERROR", text);
        }

        public void Close()
        {
            writer.Dispose();
            // Resetting to TextWriter.Null keeps later Log calls from writing to a disposed
            // writer.
            writer = TextWriter.Null;
        }

        public string GetMiniLog()
        {
            // Locked because Log may enqueue from another thread while the lines are being joined.
            lock (miniLog)
                return String.Join(Environment.NewLine, miniLog);
        }
    }
}
