// Stand-in for the maker's common logging library (namespace CustomDevelopment.Common.Logging),
// which no registry serves: a text logger that writes one line a call to standard error.
using System;

namespace CustomDevelopment.Common.Logging
{
    public enum LoggerType
    {
        Text
    }

    public enum MipEnvironmentType
    {
        IntegrationStudio,
        SmartClient
    }

    public interface ILogger
    {
        void Log(string message);
        void LogDebug(string message);
        void LogError(string message);
        void LogError(string source, string message);
        void LogException(Exception exception, string message = null);
    }

    public static class LoggerFactory
    {
        public static ILogger GetLogger(string name, LoggerType loggerType, MipEnvironmentType environmentType) => new TextLogger(name);
    }

    internal class TextLogger : ILogger
    {
        private readonly string _name;

        public TextLogger(string name)
        {
            _name = name;
        }

        public void Log(string message) => Write("INFO", message);
        public void LogDebug(string message) => Write("DEBUG", message);
        public void LogError(string message) => Write("ERROR", message);
        public void LogError(string source, string message) => Write("ERROR", $"{source}: {message}");
        public void LogException(Exception exception, string message = null) => Write("ERROR", $"{message} {exception}".TrimStart());

        private void Write(string level, string message) => Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} [{_name}] {message}");
    }
}
