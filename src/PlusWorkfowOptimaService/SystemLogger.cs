/*
 * Static logger shared by the service. InitSystemLogger runs once. It reads config.ini from the
 * application folder, chooses event-log or file output, opens an appending log file and copies
 * serviceURI, licensedModules and OptimaPath into Program. Log calls do nothing until then, and
 * afterwards each message is routed by LogType.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace PlusWorkfowOptimaService
{
    class SystemLogger
    {
        /// <summary>
        /// Only eventLog and fileLog produce output; any other value makes every log call silent.
        /// </summary>
        public static String LogType = "eventLog";
        private static Boolean isInit = false;
        public static String LogFilePath = @"c:\Temp\";
        public static StreamWriter file = null;

        public static EventLog eventLog1;
        static IniFile ini;

        public static void InitSystemLogger()
        {
            if (!isInit)
            {
                string appDir = AppDomain.CurrentDomain.BaseDirectory;
                String logFile = Path.Combine(appDir, "PlusWorkfowOptimaService1.log");
                // Stays fileLog only if reading the setting throws.
                String logType = "fileLog";
                String iniFilePath = Path.Combine(appDir, "config.ini");
                ini = new IniFile(iniFilePath);
                try
                {
                    logType = ini.IniSafeReadValue("zasoby", "logType");
                }
                catch { }
                LogType = logType;
                // Entries go to the local Application log under the PlusWorkflowOptimaService
                // source.
                eventLog1 = new EventLog("Application", ".", "PlusWorkflowOptimaService");
                // Set before the first logInfo so the Start entry is not discarded.
                isInit = true;
                // true appends to an existing file instead of truncating it.
                file = new StreamWriter(logFile, true);
                logInfo("Start");
                // From here each WriteLine reaches the file at once.
                file.AutoFlush = true;
                logInfo("app_dir:" + appDir);
                logDebug("logType:" + logType);
                logDebug("iniFilePath:" + iniFilePath);

                // Each setting has its own try, so failing to read one still loads the others and
                // keeps the Program default.
                try
                {
                    String adres = ini.IniSafeReadValue("zasoby", "serviceURI");
                    Program.serviceURI = adres;
                    logDebug("adres:" + adres);
                }
                catch { }

                try
                {
                    String ml = ini.IniSafeReadValue("zasoby", "licensedModules");
                    Program.licensedModules = ml;
                    logDebug("licensedModules:" + ml);
                }
                catch { }

                try
                {
                    // Program.Main logs this value and its assembly resolver reads it later, so
                    // the configured folder is used for ICDNBase and ICDNLib.
                    String optimaPath = ini.IniSafeReadValue("zasoby", "OptimaPath");
                    Program.OptimaPath = optimaPath;
                    logDebug("optimaPath:" + optimaPath);
                }
                catch { }
            }
        }

        public static void logInfo(string message)
        {
            if (isInit)
            {
                if (LogType.CompareTo("eventLog") == 0) 
                {
                    log(message, EventLogEntryType.Information);
                }
                if (LogType.CompareTo("fileLog") == 0)
                {
                    log(file, message);
                }
            }
        }
        /// <summary>
        /// Same routing and event entry type as logInfo; there is no level filtering.
        /// </summary>
        public static void logDebug(string message)
        {
            if (isInit)
            {
                if (LogType.CompareTo("eventLog") == 0) 
                {
                    log(message, EventLogEntryType.Information);
                }
                if (LogType.CompareTo("fileLog") == 0)
                {
                    log(file, message);
                }
            }
        }
        public static void logError(string message)
        {
            if (isInit)
            {
                if (LogType.CompareTo("eventLog") == 0) 
                {
                    // Only event-log output marks errors; file lines carry no level.
                    log(message, EventLogEntryType.Error);
                }
                if (LogType.CompareTo("fileLog") == 0)
                {
                    log(file, message);
                }
            }
        }
        private static void log(string message, EventLogEntryType type)
        {
            try
            {
                // eventLog1 is created in InitSystemLogger with the installer's service name as source.
                eventLog1.WriteEntry(message, type);
            }
            catch
            {
                // A failed write goes to the log file, which is open in every mode.
                log(file, message);
            }
        }

        public static void log(StreamWriter file, string msg)
        {
            // Local time in 24-hour form followed by the culture's AM/PM designator, then a space
            // and the message.
            file.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss tt") + " " + msg);
        }

        /// <summary>
        /// Closes the log file, which is open in every mode.
        /// </summary>
        public static void clearLogger() 
        {
            // isInit stays true and the writer is not reopened, so this must be the last logging
            // call.
            file.Close();
        }
    }
}
