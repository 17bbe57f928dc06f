/*
 * Logs a message, optionally with string format arguments and a LogLevels severity.
 */
namespace EvroNo.Common.Interfaces {
    public interface ILogger {
        void Log(string message);
        void Log(string message, params string[] args);

        void Log(string message, LogLevels level);
        void Log(string message, LogLevels level, params string[] args);
    }
}
