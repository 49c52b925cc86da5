using System.IO;

namespace PreviewIndSetup
{
    public class Logger
    {
        /// <summary>
        /// Relative path, so the file lands in the current working directory, which may differ from
        /// the executable's folder.
        /// </summary>
        const string LOG_FILE_PATH = "log.txt";
        
        /// <summary>
        /// Writes message to log file.
        /// </summary>
        /// <param name="msg">Message for logging.</param>
        public static void log(string msg)
        {
            File.AppendAllText(LOG_FILE_PATH, $"{ msg }{ System.Environment.NewLine }");
        }

        public static void clear()
        {
            File.Delete(LOG_FILE_PATH);
        }
    }
}
