/*
 * Records purchase invoices in an Optima VAT register and attaches bank accounts to contractors,
 * both driven by a deserialized InvoiceType and the inherited Sesja session. DodanieRejestru turns
 * the invoice's text fields into objects found through single-quoted filter expressions
 * (contractor, currency, payment form, categories). It fills a new VAT header, adds one element
 * per decree position, and commits everything with a single Sesja.Save at the end.
 * DodanieNumeruRachunku finds or creates a bank by acronym, then adds the account to the
 * contractor. The two dictionaries translate the invoice's wording into the numeric codes the
 * register fields take.
 */
namespace OptimaSDKLib.Ksiegowosc
{
    using CDNBase;
    using CDNHeal;
    using CDNRVAT;
    using OptimaSDKLib.Base;
    using OP_KASBOLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PlusWorkfowOptimaService;
    using OptimaSDKLib.Utils;
    using System.Reflection;

    public class RejestrVat : OptimaObjBase
    {
        /// <summary>
        /// Maps deduction wording to codes NIE=0, TAK=1, WARUNKOWO=2, in all-caps and capitalised
        /// forms only; any other spelling, such as "tak", throws KeyNotFoundException in the
        /// element loop, so the entry is never saved.
        /// </summary>
        private Dictionary<string, int> dictOdliczenie = new Dictionary<string, int>() {
            { "NIE", 0 }, { "TAK", 1 }, { "WARUNKOWO", 2 },
            { "Nie", 0 }, { "Tak", 1 }, { "Warunkowo", 2 } };

        /// <summary>
        /// Maps purchase-kind names to codes 1–7; keys must match exactly, diacritics included, or
        /// the lookup in the element loop throws and the entry is never saved.
        /// </summary>
        private Dictionary<string, int> dictRodzaj = new Dictionary<string, int>() {
            { "Towary", 1 }, { "Inne", 2 }, { "Środki trwałe", 3 },{ "Usługi", 4 },{ "Środki transportu", 5 },{ "Nieruchomości", 6 }, { "Paliwo", 7} };

        public RejestrVat(ILogin login) : base(login)
        {
        }

        /// <summary>
        /// Doubles apostrophes so a value can sit inside a single-quoted filter, e.g. O'Neil
        /// becomes O''Neil; null is passed through unchanged.
        /// </summary>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Nothing reaches the database until Sesja.Save near the end, so an exception anywhere
        /// earlier leaves no partial entry; callers see it only as the thrown exception.
        /// </summary>
        public void DodanieRejestru(InvoiceType invoice)
        {
            string podmiotKod = invoice.idDostawcy;
            int typRejestru = invoice.typRejestru;
            string rejestr = invoice.nazwaRejestru;
            string dokument = invoice.numerFaktury;
            string identKsieg = "";
            // Every date except dataZakupu is required: DateTime.Parse throws on null or text the
            // current culture cannot read.
            DateTime dataWystawienia = DateTime.Parse(invoice.dataDokumentu);
            DateTime dataZapisu = DateTime.Parse(invoice.dataWplywuDokumentu);
            DateTime dataPrzyjeciaKSeF = DateTime.Parse(invoice.dataPrzyjeciaKSeF);
            DateTime dataOperacji;
            // Empty purchase date falls back to the receipt date, e.g. receipt 2024-03-05 and no
            // purchase date gives DataOpe 2024-03-05.
            if (!string.IsNullOrEmpty(invoice.dataZakupu))
            {
                dataOperacji = DateTime.Parse(invoice.dataZakupu);
            }
            else
            {
                SystemLogger.logInfo("Data operacji/zakupu pusta, ustawiono jako datę wpływu:" + invoice.dataWplywuDokumentu);
                dataOperacji = dataZapisu;
            }
            DateTime dataPlatnosci = DateTime.Parse(invoice.dataPlatnosci);
            string currency = invoice.waluta;
            string method = invoice.formaPlatnosci;

            // These collections are created once and reused for every lookup below, including the
            // per-position category lookups.
            ICollection formyPlatnosci = (ICollection)Sesja.CreateObject("CDN.FormyPlatnosci", null);
            ICollection waluty = (ICollection)Sesja.CreateObject("CDN.Waluty", null);
            ICollection rejestryVAT = (ICollection)Sesja.CreateObject("CDN.RejestryVAT", null);
            ICollection kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci", null);
            ICollection kategorie = (ICollection)Sesja.CreateObject("CDN.Kategorie", null);
            IKontrahent podmiot = (IKontrahent)kontrahenci["Knt_Kod='" + Quote(podmiotKod) + "'"];
            Waluta waluta = (Waluta)waluty["WNa_Symbol='" + Quote(currency) + "'"];
            // Payment-form names are matched in lower case, so the lookup depends on how names
            // compare in the database; a null formaPlatnosci throws here.
            method = method.ToLower();
            FormaPlatnosci forma = (FormaPlatnosci)formyPlatnosci["FPl_Nazwa='" + Quote(method) + "'"];
            SystemLogger.logInfo("formaPlatnosci ustawiona na:" + method + "|");

            VAT rejestrVAT = (VAT)rejestryVAT.AddNew(null);
            rejestrVAT.Typ = typRejestru;
            SystemLogger.logInfo("Typ ustawiony");
            rejestrVAT.Rejestr = rejestr;
            SystemLogger.logInfo("Rejestr ustawiony");
            rejestrVAT.Dokument = dokument;
            SystemLogger.logInfo("Dokument ustawiony");
            rejestrVAT.IdentKsieg = identKsieg;
            SystemLogger.logInfo("IdentKsieg ustawiony");
            rejestrVAT.DataZap = dataZapisu;
            SystemLogger.logInfo("DataZapisu ustawiona:" + dataZapisu.ToString());

            rejestrVAT.DataOpe = dataOperacji;
            SystemLogger.logInfo("Data operacji/zakupu ustawiona:" + dataOperacji.ToString());
            rejestrVAT.DataWys = dataWystawienia;
            SystemLogger.logInfo("Data wystawienia dokumentu ustawiona:" + dataWystawienia.ToString());
            rejestrVAT.Podmiot = podmiot;
            SystemLogger.logInfo("Podmiot ustawiony");
            rejestrVAT.FormaPlatnosci = forma;
            SystemLogger.logInfo("Forma platnosci ustawiona");
            // The next log line reads waluta.Symbol, so a currency lookup that yields no object
            // fails there.
            rejestrVAT.WalutaDoVAT = waluta;
            SystemLogger.logInfo("Waluta ustawiona " + waluta.Symbol);

            rejestrVAT.KategoriaOpis = invoice.opisDokumentu;
            // A main category is assigned only for a non-empty code; the description is set
            // regardless.
            if (invoice.kategoriaGlowna != null && invoice.kategoriaGlowna.Length > 0)
            {
                IKategoria kategoria = (IKategoria)kategorie["Kat_KodSzczegol='" + Quote(invoice.kategoriaGlowna) + "'"];
                rejestrVAT.Kategoria = (Kategoria)kategoria;
                SystemLogger.logInfo("Kategoria główna ustawiona:" + invoice.kategoriaGlowna);
            }

            rejestrVAT.Termin = dataPlatnosci;
            SystemLogger.logInfo("Termin płatności dokumentu ustawiony:" + dataPlatnosci.ToString());
            // The payer is the same contractor; any failure setting the account is logged at debug
            // level and swallowed, so the entry still saves without it.
            if (!String.IsNullOrEmpty(invoice.nrRachunkuBankowego)) {
                try
                {
                    rejestrVAT.Platnik = podmiot;
                    rejestrVAT.PlatnikRachunekNr = invoice.nrRachunkuBankowego;
                    SystemLogger.logInfo("PlatnikRachunekNr ustawiony:" + invoice.nrRachunkuBankowego);
                }
                catch (Exception ex)
                {
                    SystemLogger.logDebug("Error in PlatnikRachunekNr:" + ex.Message);
                }
            }
            // Each flag is written as 1 only when true; false leaves the field at whatever the new
            // record already holds.
            if (invoice.czyMetodaKasowa)
            {
                rejestrVAT.MetodaKasowa = 1;
                SystemLogger.logInfo("MetodaKasowa ustawiony");
            }
            if (invoice.czyJPK_FA)
            {
                rejestrVAT.JPK_FA = 1;
                SystemLogger.logInfo("JPK_FA ustawiony");
            }
            if (invoice.czySplitPay)
            {
                rejestrVAT.SplitPay = 1;
                SystemLogger.logInfo("SplitPay ustawiony");
            }
            if (invoice.czyKorekta)
            {
                rejestrVAT.Korekta = 1;
                rejestrVAT.KorektaDo = invoice.korektaDo;
                SystemLogger.logInfo("Korekta ustawiona");
            }

            SystemLogger.logInfo("Ustawianie pol dla KSeF:");
            // KSeF fields are set unconditionally, unlike the optional flags above.
            rejestrVAT.NrKSeF = invoice.numerKSeF;
            SystemLogger.logInfo("Numer KSeF ustawiona " + invoice.numerKSeF);
            rejestrVAT.KSeFDataPrzyjecia = dataPrzyjeciaKSeF;
            SystemLogger.logInfo("Data przyjęcia KSeF ustawiona " + dataPrzyjeciaKSeF.ToString());
            SystemLogger.logInfo("Dodajemy elementy dekretu: " + invoice.vDecreePositions.Count);
            // One VAT element per decree position; an empty list yields a header with no elements.
            for (int i = 0; i < invoice.vDecreePositions.Count; i++)
            {
                SystemLogger.logInfo("Dodaje elementy dekretu nr: " + i);
                // Missing.Value passes the COM optional argument as omitted.
                VATElement dodatkowy = (VATElement)rejestrVAT.Elementy.AddNew(System.Reflection.Missing.Value);

                SystemLogger.logInfo("Tworze nowy element");
                IKategoria kategoriaPozycji = (IKategoria)kategorie["Kat_KodSzczegol='" + Quote(invoice.vDecreePositions[i].konto) + "'"];
                SystemLogger.logInfo("Pobralem konto");
                dodatkowy.Kategoria = (Kategoria)kategoriaPozycji;
                SystemLogger.logInfo("Kategoria ustawiona");
                // MPK is optional and goes to Kategoria2; a failed lookup is logged and the
                // element is kept without it.
                if (invoice.vDecreePositions[i].mpk != null &&invoice.vDecreePositions[i].mpk.Length > 0)
                {
                    try
                    {
                        IKategoria kategoriaMPK = (IKategoria)kategorie["Kat_KodSzczegol='" + Quote(invoice.vDecreePositions[i].mpk) + "'"];
                        SystemLogger.logInfo("Pobralem MPK");
                        dodatkowy.Kategoria2 = (Kategoria)kategoriaMPK;
                        SystemLogger.logInfo("Kategoria2 ustawiona");
                    }
                    catch (Exception ex)
                    {
                        SystemLogger.logInfo("Błąd pobierania kategorii:" + ex.Message);
                        SystemLogger.logInfo("Kategoria2 nie została ustawiona!");
                    }

                } else
                {
                    SystemLogger.logInfo("MPK is null or empty");
                }
               
                // Case-insensitive rate parsing: "zw" gives Flaga 1 with Stawka 0, "NP" gives
                // Flaga 4 with Stawka 0, and "23" gives Flaga 2 with Stawka 23. Text such as "23%"
                // or "8,5" makes Convert.ToInt32 throw, and a null rate throws on ToUpper.
                int vatFlaga = 0;
                int stawkaVAT = 0;
                string stawkaFromPosition = invoice.vDecreePositions[i].stawkaVAT;
                if (stawkaFromPosition.ToUpper().CompareTo("ZW") == 0)
                {
                    vatFlaga = 1; //ZW
                }
                else if (stawkaFromPosition.ToUpper().CompareTo("NP") == 0)
                {
                    vatFlaga = 4; //NP
                } else
                {
                    stawkaVAT = Convert.ToInt32(stawkaFromPosition);
                    vatFlaga = 2; //STAWKA VAT
                }

                dodatkowy.Stawka = stawkaVAT;
                dodatkowy.Flaga = vatFlaga;
                SystemLogger.logInfo("Stawka ustawiona");
                dodatkowy.RodzajZakupu = dictRodzaj[invoice.vDecreePositions[i].rodzaj];
                SystemLogger.logInfo("RodzajZakupu ustawiona:"+ dictRodzaj[invoice.vDecreePositions[i].rodzaj]);
                // Amounts are stored as given and not cross-checked, so Netto plus VAT need not
                // equal Brutto.
                dodatkowy.Netto = Convert.ToDecimal(invoice.vDecreePositions[i].kwotaNettoPos);
                SystemLogger.logInfo("Netto ustawiona");
                dodatkowy.Brutto = Convert.ToDecimal(invoice.vDecreePositions[i].kwotaBruttoPos);
                SystemLogger.logInfo("Brutto ustawiona");
                dodatkowy.VAT = Convert.ToDecimal(invoice.vDecreePositions[i].vat);
                SystemLogger.logInfo("VAT ustawiona");
                dodatkowy.Odliczenia = dictOdliczenie[invoice.vDecreePositions[i].odliczenia];
                SystemLogger.logInfo("Odliczenia ustawiona:" + dictOdliczenie[invoice.vDecreePositions[i].odliczenia]);
                dodatkowy.KatOpis = invoice.vDecreePositions[i].opisPozycji;
                SystemLogger.logInfo("Dodalem elementy dekretu nr: " + i);
            }
            SystemLogger.logInfo("Zapisuje sesje");
            // A single save commits the header and all elements; DataDok and IdentKsieg are logged
            // afterwards to show the values held after saving.
            Sesja.Save();
            SystemLogger.logInfo("rejestrVAT.DataDok:" + rejestrVAT.DataDok);
            SystemLogger.logInfo("rejestrVAT.IdentKsieg:" + rejestrVAT.IdentKsieg);
            SystemLogger.logInfo("Sesja zapisana");
        }
        /// <summary>
        /// Returns "OK" or the empty-account message; other failures surface as exceptions.
        /// </summary>
        public string DodanieNumeruRachunku(InvoiceType invoice)
        {
            string podmiotKod = invoice.idDostawcy;
            //Tworze wymagane kolekcje
            SystemLogger.logInfo("Tworze wymagane kolekcje ....");
            ICollection kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci", null);
            IKontrahent podmiot = (IKontrahent)kontrahenci["Knt_Kod='" + Quote(podmiotKod) + "'"];
            SystemLogger.logInfo("Proba dodania rachunku bankowego....");
            // The contractor is looked up before this check, so an empty account number still
            // costs a lookup but changes nothing.
            if (String.IsNullOrEmpty(invoice.nrRachunkuBankowego))
            {
                SystemLogger.logError("Numer rachynku bankowego jest pusty, przerywam działanie dodawania....");
                return "Numer rachynku bankowego jest pusty, przerywam działanie dodawania....";
            }
            SystemLogger.logInfo("Tworze obiekt banki....");
            ICollection Banki = (ICollection)Sesja.CreateObject("CDN.Banki", null);
            // An IBAN account uses the bank number extracted from it as both acronym and bank
            // number. Otherwise the BIC/SWIFT code is the acronym and the bank number comes from
            // GetFirstDigits. The bank name falls back to the BIC/SWIFT code when empty.
            bool bIban = ServiceUtils.ValidateBankAccount(invoice.nrRachunkuBankowego);
            SystemLogger.logInfo("bIban:" + bIban);
            string sAkronim = invoice.kodBicswift;
            string sBankNo = "";
            string nazwaBanku = invoice.nazwaBanku;
            if (String.IsNullOrEmpty(nazwaBanku))
            {
                nazwaBanku = sAkronim;
            }
            if (bIban)
            {
                sAkronim = ServiceUtils.GetBankNo(invoice.nrRachunkuBankowego);
                sBankNo = sAkronim;
            }
            else
            {
                sBankNo = ServiceUtils.GetFirstDigits(invoice.nrRachunkuBankowego);
            }
            SystemLogger.logInfo("Szukam banku....");
            IBank bank = null;
            // The filter runs only while bank is still null, i.e. the lookup or cast failed, or
            // the lookup gave null and NazwaPelna then threw. A failure after the bank is found,
            // such as in DodajRachunek, propagates to the caller.
            try
            {
                bank = (IBank)Banki["BNa_Akronim='" + Quote(sAkronim) + "'"];
                SystemLogger.logInfo("Znalazlem bank:");
                SystemLogger.logInfo("bank.NazwaPelna:" + bank.NazwaPelna);
                // Spaces are stripped from the account; the third argument is the IBAN flag (1 or
                // 0).
                podmiot.DodajRachunek(bank, invoice.nrRachunkuBankowego.Replace(" ", string.Empty), bIban ? 1 : 0, 0, sAkronim);
                SystemLogger.logInfo("Dodałem rachunek.");
            }
            catch (Exception ex) when (bank == null)
            {
                SystemLogger.logInfo("WARN:" + ex.Message);
                SystemLogger.logInfo("Nie znalazlem banku. Dodaje nowy");
                SystemLogger.logInfo("sAkronim:" + sAkronim);
                SystemLogger.logInfo("sBankNo:" + sBankNo);
                SystemLogger.logInfo("nazwaBanku:" + nazwaBanku);
                
                // A new bank is marked foreign when ValidatePolishBank rejects the account, and
                // only foreign banks get a SWIFT code.
                bank = (IBank)Banki.AddNew(null);
                bank.Akronim = sAkronim;
                bank.Zagraniczny = ServiceUtils.ValidatePolishBank(invoice.nrRachunkuBankowego) ? 0 : 1;
                SystemLogger.logInfo("Zagraniczny:" + bank.Zagraniczny);
                bank.IBAN = bIban ? 1 : 0;
                SystemLogger.logInfo("IBAN:" + bank.IBAN);
                bank.Nazwa1 = nazwaBanku;
                bank.Numer = sBankNo;
                if (!ServiceUtils.ValidatePolishBank(invoice.nrRachunkuBankowego)) { 
                    bank.Swift = invoice.kodBicswift;
                    SystemLogger.logInfo("kodBicswift:" + invoice.kodBicswift);
                }
                // The new bank is saved before the account is attached to it.
                Sesja.Save();
                podmiot.DodajRachunek(bank, invoice.nrRachunkuBankowego.Replace(" ", string.Empty), bIban ? 1 : 0, 0, sAkronim);
                SystemLogger.logInfo("Dodałem rachunek.");
            }
            SystemLogger.logInfo("Koniec i Save....");
           // Persists the added account in both the found-bank and new-bank paths.
           Sesja.Save();
            return "OK";
        }
    }



}
