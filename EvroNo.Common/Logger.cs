using System;
using System.IO;
using EvroNo.Common.Interfaces;

namespace EvroNo.Common
{
    /// <summary>
    /// Writes log entries, one a line with time and level, to the log file in the product folder
    /// (EvroNo.log).
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly object LogLock = new object();
        private readonly string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        public Logger()
        {
            _path = Path.Combine(Helper.GetProductFolder(), Constants.ProductName + ".log");
        }

        public void Log(string message)
        {
            Log(message, LogLevels.Info);
        }

        public void Log(string message, params string[] args)
        {
            Log(message, LogLevels.Info, args);
        }

        public void Log(string message, LogLevels level)
        {
            Write(level, message);
        }

        public void Log(string message, LogLevels level, params string[] args)
        {
            Write(level, args == null || args.Length == 0 ? message : string.Format(message, args));
        }

        private void Write(LogLevels level, string text)
        {
            try
            {
                lock (LogLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    File.AppendAllText(_path, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // Logging must never stop the program.
            }
        }
    }
}
