/*
 * Adds one absence to an employee. It parses both text dates, takes the employee and the absence
 * type by their numeric IDs from the session's collections, adds a new absence under the employee,
 * sets its type and period, and saves the session. Each step is logged, and "OK" is returned only
 * after the save.
 */
namespace OptimaSDKLib.Ksiegowosc
{
    using CDNBase;
    using CDNPrac;
    using OP_KALBLib;
    using OptimaSDKLib.Base;
    using System;
    using PlusWorkfowOptimaService;

    public class Urlopy : OptimaObjBase
    {
        public Urlopy(ILogin login) : base(login)
        {
        }

        public string DodanieUrlopu(VacationType vacation)
        {
            // DateTime.Parse uses the current culture, so "05/06/2024" depends on machine
            // settings, while "2024-05-06" reads the same everywhere; bad text throws before
            // anything is fetched.
            DateTime dataOd = DateTime.Parse(vacation.dataOd);
            DateTime dataDo = DateTime.Parse(vacation.dataDo);
            ICollection pracownicy = (ICollection)Sesja.CreateObject("CDN.Pracownicy", null);
            ICollection typyNieobecnosci = (ICollection)Sesja.CreateObject("CDN.TypyNieobecnosci", null);
            IPracownik pracownik = (IPracownik)pracownicy[vacation.idPracownika];
            SystemLogger.logInfo("Pracownik pobrany:" + vacation.idPracownika);
            TypNieobecnosci typ = (TypNieobecnosci)typyNieobecnosci[vacation.idTypuNieobecnosci];
            SystemLogger.logInfo("Typ nieobecności pobrany:" + vacation.idTypuNieobecnosci);

            // The new absence reaches storage only on Sesja.Save below.
            INieobecnosc nieobecnosc = (INieobecnosc)pracownik.Nieobecnosci.AddNew(null);
            nieobecnosc.TypNieobecnosci = typ;
            nieobecnosc.OkresOd = dataOd;
            nieobecnosc.OkresDo = dataDo;
            SystemLogger.logInfo("Nieobecność ustawiona od " + dataOd.ToString() + " do " + dataDo.ToString());
            Sesja.Save();
            SystemLogger.logInfo("Sesja zapisana");
            return "OK";
        }
    }
}
