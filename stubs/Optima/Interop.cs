// Stand-in for the ERP's COM interop (CDNBase, CDNHeal, CDNRVAT, OP_KASBOLib, CDNPrac, OP_KALBLib) and ADO (ADODB).
// Not the ERP: only the members the service calls, with the data in XML files beside this assembly (Baza.cs).
namespace CDNBase
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    public class Application
    {
        // The stand-in has one user at a time: locking the application is a no-op here.
        public void LockApp() { }
        public void UnlockApp() { }

        /// <summary>
        /// Checks the operator against CDN_Konfiguracja.xml and that the company file exists; module flags are taken as given.
        /// </summary>
        public ILogin Login(string Operator, string Haslo, string Firma, int KP, int KH, int KHP, int ST, int FA, int MAG, int PK, int PKXL,
            int CRM, int ANL, int DET, int BIU, int SRW, int OBD, int KB, int KBP, int HAP, int CRMP)
        {
            string config = Path.Combine(Baza.Folder, "CDN_Konfiguracja.xml");
            if (!Baza.Load(config).Collection("Operatorzy").Items.Any(o => Baza.Text(o.Column("Ope_Kod")) == Operator && Baza.Text(o.Column("Ope_Haslo")) == Haslo))
                throw new COMException("Nieprawidłowy operator lub hasło: " + Operator);
            string company = Path.Combine(Baza.Folder, Firma + ".xml");
            if (!File.Exists(company))
                throw new COMException("Nie ma firmy: " + Firma);
            return new OperatorLogin(company, config);
        }
    }

    public interface ILogin
    {
        IAdoSession CreateSession();
    }

    public interface IAdoSession
    {
        object CreateObject(string progId, object unused);
        void Save();
        ADODB.Connection Connection { get; }
        ADODB.Connection ConfigConnection { get; }
    }

    public interface ICollection
    {
        object this[object key] { get; }
        object AddNew(object unused);
    }

    internal class OperatorLogin : ILogin
    {
        private readonly string company, config;
        public OperatorLogin(string company, string config) { this.company = company; this.config = config; }
        public IAdoSession CreateSession() { return new Sesja(Baza.Load(company), Baza.Load(config)); }
    }

    internal class Sesja : IAdoSession
    {
        private readonly Baza company;
        public Sesja(Baza company, Baza config)
        {
            this.company = company;
            Connection = new ADODB.Connection { Data = company };
            ConfigConnection = new ADODB.Connection { Data = config };
        }
        public ADODB.Connection Connection { get; private set; }
        public ADODB.Connection ConfigConnection { get; private set; }
        public object CreateObject(string progId, object unused) { return company.Collection(progId.Substring(progId.IndexOf('.') + 1)); }
        public void Save() { company.Save(); }
    }
}

namespace CDNHeal
{
    public interface IPodmiot { }
    public interface IPodmiot_2013 { }
    public interface IKategoria { }
    public interface Kategoria : IKategoria { }
    public interface Waluta { string Symbol { get; } }
}

namespace OP_KASBOLib
{
    public interface FormaPlatnosci { }
}

namespace CDNRVAT
{
    using System;
    using CDNBase;
    using CDNHeal;
    using OP_KASBOLib;

    public interface VAT
    {
        int Typ { get; set; }
        string Rejestr { get; set; }
        string Dokument { get; set; }
        string IdentKsieg { get; set; }
        DateTime DataZap { get; set; }
        DateTime DataOpe { get; set; }
        DateTime DataWys { get; set; }
        DateTime DataDok { get; }
        IPodmiot Podmiot { get; set; }
        FormaPlatnosci FormaPlatnosci { get; set; }
        Waluta WalutaDoVAT { get; set; }
        string KategoriaOpis { get; set; }
        Kategoria Kategoria { get; set; }
        DateTime Termin { get; set; }
        IPodmiot Platnik { get; set; }
        string PlatnikRachunekNr { get; set; }
        int MetodaKasowa { get; set; }
        int JPK_FA { get; set; }
        int SplitPay { get; set; }
        int Korekta { get; set; }
        string KorektaDo { get; set; }
        string NrKSeF { get; set; }
        DateTime KSeFDataPrzyjecia { get; set; }
        ICollection Elementy { get; }
    }

    public interface VATElement
    {
        Kategoria Kategoria { get; set; }
        Kategoria Kategoria2 { get; set; }
        int Stawka { get; set; }
        int Flaga { get; set; }
        int RodzajZakupu { get; set; }
        decimal Netto { get; set; }
        decimal Brutto { get; set; }
        decimal VAT { get; set; }
        int Odliczenia { get; set; }
        string KatOpis { get; set; }
    }
}

namespace CDNPrac
{
    public interface IPracownik { CDNBase.ICollection Nieobecnosci { get; } }
}

namespace OP_KALBLib
{
    using System;

    public interface TypNieobecnosci { }

    public interface INieobecnosc
    {
        TypNieobecnosci TypNieobecnosci { get; set; }
        DateTime OkresOd { get; set; }
        DateTime OkresDo { get; set; }
    }
}

namespace ADODB
{
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;

    public enum CursorTypeEnum { adOpenStatic }
    public enum LockTypeEnum { adLockReadOnly }

    /// <summary>
    /// Only a holder for the data a session sets; unlike an ADO Connection, it has no connection
    /// string, Open or Close.
    /// </summary>
    public class Connection
    {
        internal CDNBase.Baza Data;
    }

    public class Field
    {
        public object Value { get; internal set; }
    }

    public class Recordset
    {
        private static readonly Regex query = new Regex(@"^\s*Select\s+(?:IsNull\(\s*(\w+)\s*,\s*'?(.*?)'?\s*\)|(\w+))\s+From\s+cdn\.(\w+)\s+Where\s+(\w+)\s*=\s*'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);

        public int RecordCount { get; private set; }
        public Field[] Fields { get; private set; }

        /// <summary>
        /// Evaluates "Select column-or-IsNull(column, default) From cdn.Collection Where column = 'value'".
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            Match m = query.Match((string)Source);
            if (!m.Success)
                throw new COMException("Nieobsługiwane zapytanie: " + Source);
            string column = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[3].Value;
            string value = m.Groups[6].Value.Replace("''", "'");
            var rows = ((Connection)ActiveConnection).Data.Collection(m.Groups[4].Value).Items
                .Where(b => CDNBase.Baza.Same(b.Column(m.Groups[5].Value), value)).ToList();
            RecordCount = rows.Count;
            // Fields holds at most one Field, the selected column of the first matching row, and
            // is empty when no row matches, unlike ADO's Fields, which has an entry per selected
            // column of the current row.
            Fields = rows.Select(b => new Field { Value = b.Column(column) ?? (m.Groups[1].Success ? m.Groups[2].Value : null) }).Take(1).ToArray();
        }

        public void Close() { Fields = null; }
    }
}
