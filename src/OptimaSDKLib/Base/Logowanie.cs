/*
 * Logs one operator into a company through the ERP's Application object and logs out again,
 * keeping the Application and the resulting ILogin between the two calls. Zaloguj turns the
 * comma-separated module list into one 1/0 flag per module code, locks the application and then
 * logs in. Wyloguj drops the login and unlocks. Login is null until Zaloguj succeeds.
 */
namespace OptimaSDKLib.Base
{
    using CDNBase;
    using System.Linq;
    using PlusWorkfowOptimaService;

    /// <summary>
    /// Logs in to a company; the modules listed in Program.licensedModules are asked for.
    /// </summary>
    public class Logowanie
    {
        private Application application;

        public ILogin Login { get; private set; }

        public void Zaloguj(string operatorName, string haslo, string firma)
        {
            // Upper-cases and trims each code, so " kp, Fa" gives {"KP","FA"} and Modul can
            // compare exactly; an empty list gives {""}, so every flag is 0.
            string[] moduly = Program.licensedModules.ToUpper().Split(',').Select(m => m.Trim()).ToArray();
            SystemLogger.logInfo("Logowanie do firmy " + firma + ", moduły: " + Program.licensedModules);
            application = new Application();
            // The application is locked before Login; if Login throws, it stays set and locked,
            // and Wyloguj still unlocks it.
            application.LockApp();
            // Flags go by position in Login's parameter order; "KH" in the list sets only KH, not
            // KHP.
            Login = application.Login(operatorName, haslo, firma, Modul(moduly, "KP"), Modul(moduly, "KH"), Modul(moduly, "KHP"),
                Modul(moduly, "ST"), Modul(moduly, "FA"), Modul(moduly, "MAG"), Modul(moduly, "PK"), Modul(moduly, "PKXL"),
                Modul(moduly, "CRM"), Modul(moduly, "ANL"), Modul(moduly, "DET"), Modul(moduly, "BIU"), Modul(moduly, "SRW"),
                Modul(moduly, "OBD"), Modul(moduly, "KB"), Modul(moduly, "KBP"), Modul(moduly, "HAP"), Modul(moduly, "CRMP"));
            SystemLogger.logInfo("Zalogowano do firmy " + firma);
        }

        public void Wyloguj()
        {
            Login = null;
            // The null check lets Wyloguj run before any login or twice in a row.
            if (application != null)
            {
                application.UnlockApp();
                application = null;
            }
            SystemLogger.logInfo("Wylogowano");
        }

        private static int Modul(string[] moduly, string kod)
        {
            return moduly.Contains(kod) ? 1 : 0;
        }
    }
}
