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

        static string Soap(string operation, string body)
        {
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"http://tempuri.org/PlusWorkflowOptimaWebService/" + operation + "\"";
                return client.UploadString(Program.serviceURI + "DodanieRejestru",
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation + " xmlns=\"http://tempuri.org/\">"
                    + body + "</" + operation + "></s:Body></s:Envelope>");
            }
        }

        [Fact]
        public void Service_Opens_Host_And_Logs_In_Over_Soap()
        {
            new Service1().OnTimer(null, null);

            Assert.Contains("<LoginToOptimaResult>OK<", Soap("LoginToOptima", "<username>ADMIN</username><password>demo</password><company>DEMO</company>"));
            Assert.Contains("<LoginToOptimaResult>ERROR:", Soap("LoginToOptima", "<username>ADMIN</username><password>zle</password><company>DEMO</company>"));
            Assert.Contains("<LogoutFromOptimaResult>OK<", Soap("LogoutFromOptima", ""));
            using (var log = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlusWorkfowOptimaService1.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("Create service on uri:" + Program.serviceURI, log.ReadToEnd());
        }

        [Fact]
        public void EventLog_Type_Writes_Entries_To_The_Event_Log()
        {
            SystemLogger.InitSystemLogger();
            string message = "test " + Guid.NewGuid();
            SystemLogger.LogType = "eventLog";
            try
            {
                SystemLogger.logError(message);
            }
            finally
            {
                SystemLogger.LogType = "fileLog";
            }
            Assert.Contains(Directory.GetFiles(Path.Combine(EventLogDir, "Application")), f => File.ReadAllText(f).Contains(message));
        }
    }
}
