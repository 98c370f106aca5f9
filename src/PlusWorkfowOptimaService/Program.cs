/*
 * Starts the Windows service. The logger is initialized first because it also loads config.ini and
 * may replace OptimaPath, serviceURI and licensedModules. Then an assembly resolver is registered,
 * and only after that does Service1 run. The resolver reads OptimaPath on each call, so it uses
 * the configured folder, and Deserialize is a shared JSON helper.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text;

namespace PlusWorkfowOptimaService
{
    static class Program
    {
        public static String serviceURI = "";
        public static String licensedModules = "";
        /// <summary>
        /// Default interop folder; file names are appended directly, so any configured value must
        /// end with a backslash.
        /// </summary>
        public static String OptimaPath = @"C:\Program Files (x86)\Comarch ERP Optima\Interop\";

        static void Main()
        {
            SystemLogger.InitSystemLogger();
            SystemLogger.logInfo("Program, OptimaPath:" + OptimaPath);
            // Runs only after normal probing fails, and returning null for every other name leaves
            // that load failure in place.
            AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs e)
              {
                  AssemblyName requestedName = new AssemblyName(e.Name);
                  if (requestedName.Name == "ICDNBase")
                  {
                      SystemLogger.logInfo("Program requestedName:"+ requestedName);
                      string fileName = OptimaPath + "ICDNBase.DLL";
                      return Assembly.LoadFile(fileName);
                  }
                  if (requestedName.Name == "ICDNLib")
                  {
                      SystemLogger.logInfo("Program requestedName:" + requestedName);
                      string fileName = OptimaPath + "ICDNLib.DLL";
                      return Assembly.LoadFile(fileName);
                  }
                  return null;
              };
            ServiceBase[] servicesToRun = new ServiceBase[]
            {
                new Service1()
            };
            ServiceBase.Run(servicesToRun);
        }

        public static T Deserialize<T>(string json)
        {
            // The text is turned into UTF-16 bytes, an encoding DataContractJsonSerializer detects
            // when reading.
            using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                return (T)ser.ReadObject(ms);
            }
        }

        static Assembly domain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            SystemLogger.logInfo("Program domain_AssemblyResolve.");
            // Keeps the simple name before the first comma, dropping version, culture and key
            // token.
            String assemblyName = args.Name.Substring(0, args.Name.IndexOf(','));
            AssemblyName requestedAssembly = new AssemblyName(assemblyName);
            return Assembly.Load(requestedAssembly);
        }

    }
}
