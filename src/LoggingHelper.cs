using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using UnityEngine;

namespace Telmetra.StarDynasties.FrontEnd.Logging
{
    /// <summary>
    /// Sets up log4net for the front end and adds the log calls that carry Unity context.
    /// </summary>
    internal static class LoggingHelper
    {
        /// <summary>
        /// Every logger writes to standard output, one line each: level, logger, message. Debug
        /// and above are written. A second call leaves the first set-up as it is.
        /// </summary>
        public static void Initialize()
        {
            Hierarchy repository = (Hierarchy)LogManager.GetRepository(typeof(LoggingHelper).Assembly);
            if (repository.Configured)
            {
                return;
            }

            PatternLayout layout = new PatternLayout("%-5level %logger - %message%newline");
            layout.ActivateOptions();

            ConsoleAppender appender = new ConsoleAppender();
            appender.Layout = layout;
            appender.ActivateOptions();

            repository.Root.Level = Level.Debug;
            BasicConfigurator.Configure(repository, appender);
        }

        /// <summary>
        /// Logs at info level with the path of the object the message is about.
        /// </summary>
        public static void Info(ILog log, string message, GameObject gameObject)
        {
            log.Info(message + " (on " + GetPath(gameObject) + ")");
        }

        /// <summary>
        /// Logs an error that should not happen, and pauses the editor (a player build goes on).
        /// </summary>
        public static void ErrorPause(ILog log, string message)
        {
            log.Error(message);
            UnityEngine.Debug.Break();
        }

        private static string GetPath(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return "no object";
            }

            StringBuilder path = new StringBuilder(gameObject.name);
            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                path.Insert(0, parent.name + "/");
            }
            return path.ToString();
        }
    }
}
