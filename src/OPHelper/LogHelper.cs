/*
 * Logs through log4net, configured in code in a repository of its own: a file appender that rolls
 * by date and writes Logs/yyyyMMdd.log under the application's base folder, the files that
 * DelLog4NetLog deletes.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;

namespace OPHelper
{
    internal class LogHelper
    {
        private static readonly ILog Log = CreateLog();

        private static ILog CreateLog()
        {
            ILoggerRepository repository = LogManager.CreateRepository("OPHelper");
            var layout = new PatternLayout("%date [%thread] %-5level - %message%newline%exception");
            layout.ActivateOptions();
            var appender = new RollingFileAppender
            {
                File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs") + Path.DirectorySeparatorChar,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "yyyyMMdd'.log'",
                StaticLogFileName = false,
                Layout = layout
            };
            appender.ActivateOptions();
            BasicConfigurator.Configure(repository, appender);
            return LogManager.GetLogger(repository.Name, "OPHelper");
        }

        public static void WriteLog(Exception e)
        {
            Log.Error(e.Message, e);
        }

        public static void WriteLog(string mess)
        {
            Log.Info(mess);
        }

        public static void WriteDebug(string mess)
        {
            Log.Debug(mess);
        }
    }
}
