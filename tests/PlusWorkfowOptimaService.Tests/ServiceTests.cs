/*
 * End-to-end tests of the service host and the logger. The first test opens the host through its
 * timer handler and talks SOAP to it with WebClient. The second switches SystemLogger to the event
 * log, which Mono writes as files under a temp folder because of the variable the constructor
 * sets. It then checks that an entry whose event-log write fails still reaches the log file. xUnit
 * builds a new instance per test, so the variable is set before each test.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using PlusWorkfowOptimaService;
using Xunit;

namespace PlusWorkfowOptimaService.Tests
{
    public class ServiceTests
    {
        static readonly string EventLogDir = Path.Combine(Path.GetTempPath(), "pwos-eventlog");

        public ServiceTests()
        {
            // Read by Mono when the logger creates its EventLog: entries become files under this folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogDir);
        }

        static string LogFile()
        {
            // FileShare.ReadWrite lets the file open while the logger still holds it open for
            // writing.
            using (var log = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlusWorkfowOptimaService1.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return log.ReadToEnd();
        }

        static string Soap(string operation, string body)
        {
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                // Every operation posts to the same address; only this SOAPAction and the body's
                // element name say which operation is called.
                client.Headers["SOAPAction"] = "\"http://tempuri.org/PlusWorkflowOptimaWebService/" + operation + "\"";
                return client.UploadString(Program.serviceURI + "DodanieRejestru",
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation + " xmlns=\"http://tempuri.org/\">"
                    + body + "</" + operation + "></s:Body></s:Envelope>");
            }
        }

        [Fact]
        public void Service_Opens_Host_And_Logs_In_Over_Soap()
        {
            // Calls the timer handler directly, with null sender and arguments, to open the host
            // without waiting for the timer.
            new Service1().OnTimer(null, null);

            Assert.Contains("<LoginToOptimaResult>OK<", Soap("LoginToOptima", "<username>ADMIN</username><password>demo</password><company>DEMO</company>"));
            // A wrong password must answer text starting "ERROR:", not a SOAP fault.
            Assert.Contains("<LoginToOptimaResult>ERROR:", Soap("LoginToOptima", "<username>ADMIN</username><password>zle</password><company>DEMO</company>"));
            Assert.Contains("<LogoutFromOptimaResult>OK<", Soap("LogoutFromOptima", ""));
            Assert.Contains("Create service on uri:" + Program.serviceURI, LogFile());
        }

        [Fact]
        public void EventLog_Type_Writes_Entries_To_The_Event_Log()
        {
            // Initialised before LogType is switched, so the event-log writes below go through a
            // set-up logger.
            SystemLogger.InitSystemLogger();
            string message = "test " + Guid.NewGuid(), lost = "lost " + Guid.NewGuid();
            string application = Path.Combine(EventLogDir, "Application");
            SystemLogger.LogType = "eventLog";
            try
            {
                SystemLogger.logError(message);
                // A folder where the next entry's file goes makes the next write fail.
                string blocked = Path.Combine(application, Directory.GetFiles(application, "*.log").Max(f => int.Parse(Path.GetFileNameWithoutExtension(f))) + 1 + ".log");
                Directory.CreateDirectory(blocked);
                try
                {
                    SystemLogger.logError(lost);
                }
                finally
                {
                    Directory.Delete(blocked);
                }
            }
            finally
            {
                // Restored in finally so a failing step cannot leave later tests writing to the
                // event log.
                SystemLogger.LogType = "fileLog";
            }
            Assert.Contains(Directory.GetFiles(application), f => File.ReadAllText(f).Contains(message));
            // The entry whose event-log write failed must show up in the log file instead.
            Assert.Contains(lost, LogFile());
        }
    }
}
