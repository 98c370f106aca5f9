/*
 * Tests for saving a purchase invoice to the VAT register through DodajPozycjeDoRejestruVAT. Each
 * test checks the saved RejestryVAT object and its Elementy children straight from the company
 * file. Invoice builds the JSON with fixed dates, currency, payment form, category and KSeF
 * number, leaving supplier, purchase date and positions to the test. Pozycja builds one position
 * with fixed amounts and the Usługi and TAK choices.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PlusWorkfowOptimaService.Tests
{
    public class RejestrVatTests
    {
        static string Invoice(string kontrahent, string dataZakupu, string pozycje)
        {
            return "{\"idDostawcy\":\"" + kontrahent + "\",\"typRejestru\":1,\"nazwaRejestru\":\"ZAKUP\",\"numerFaktury\":\"FV/7/2024\","
                + "\"dataDokumentu\":\"2024-05-02\",\"dataWplywuDokumentu\":\"2024-05-06\",\"dataPrzyjeciaKSeF\":\"2024-05-03\","
                + "\"dataZakupu\":\"" + dataZakupu + "\",\"dataPlatnosci\":\"2024-05-20\",\"waluta\":\"EUR\",\"formaPlatnosci\":\"Przelew\","
                + "\"kategoriaGlowna\":\"KOSZTY\",\"nrRachunkuBankowego\":\"PL61109010140000071219812874\",\"czySplitPay\":true,"
                + "\"numerKSeF\":\"KSEF-1\",\"vDecreePositions\":[" + pozycje + "]}";
        }

        static string Pozycja(string stawka, string mpk)
        {
            return "{\"konto\":\"USLUGI\",\"mpk\":\"" + mpk + "\",\"stawkaVAT\":\"" + stawka + "\",\"rodzaj\":\"Usługi\",\"odliczenia\":\"TAK\","
                + "\"kwotaNettoPos\":100.5,\"kwotaBruttoPos\":123.62,\"vat\":23.12}";
        }

        [Fact]
        public void DodajPozycjeDoRejestruVAT_Saves_Entry_With_Positions()
        {
            string company = Demo.NewCompany();
            string json = Invoice("BETA", "2024-05-01", Pozycja("23", "MPK-01") + ",{\"konto\":\"KOSZTY\",\"stawkaVAT\":\"zw\","
                + "\"rodzaj\":\"Towary\",\"odliczenia\":\"Nie\",\"kwotaNettoPos\":50,\"kwotaBruttoPos\":50,\"vat\":0}");

            Assert.Equal("OK", Demo.LoggedIn(company).DodajPozycjeDoRejestruVAT(json));

            XElement vat = Demo.Object(company, "RejestryVAT", 1);
            // Shows the mapping: DataZap takes the receipt date 2024-05-06, DataOpe the purchase
            // date and DataWys the document date. Supplier, currency, payment form and category
            // are stored as "Collection/ID" references, and czySplitPay true becomes "1".
            Assert.Equal(new[] { "1", "ZAKUP", "FV/7/2024", "2024-05-06 00:00:00", "2024-05-01 00:00:00", "2024-05-02 00:00:00",
                    "Kontrahenci/2", "Waluty/2", "FormyPlatnosci/1", "Kategorie/1", "KSEF-1", "1" },
                new[] { "Typ", "Rejestr", "Dokument", "DataZap", "DataOpe", "DataWys", "Podmiot", "WalutaDoVAT", "FormaPlatnosci",
                    "Kategoria", "NrKSeF", "SplitPay" }.Select(p => (string)vat.Element(p)));
            var elementy = vat.Element("Elementy").Elements("Obiekt").ToList();
            // First position: rate "23" gives Stawka 23 with Flaga 2, Usługi gives RodzajZakupu 4,
            // TAK gives Odliczenia 1, and the MPK becomes Kategoria2. Second: "zw" gives Stawka 0
            // with Flaga 1, Towary gives 1, "Nie" gives 0, and no MPK leaves Kategoria2 empty.
            // Each joined field in a reference contains a "/" itself.
            Assert.Equal(new[] { "23/2/100.5/123.62/23.12/4/1/Kategorie/2/Kategorie/3", "0/1/50/50/0/1/0/Kategorie/1/" },
                elementy.Select(e => string.Join("/", new[] { "Stawka", "Flaga", "Netto", "Brutto", "VAT", "RodzajZakupu", "Odliczenia",
                    "Kategoria", "Kategoria2" }.Select(p => (string)e.Element(p)))));
        }

        [Fact]
        public void Np_Rate_And_Empty_Purchase_Date_Take_Their_Defaults()
        {
            string company = Demo.NewCompany();

            Assert.Equal("OK", Demo.LoggedIn(company).DodajPozycjeDoRejestruVAT(Invoice("ALFA", "", Pozycja("NP", ""))));

            XElement vat = Demo.Object(company, "RejestryVAT", 1);
            // With an empty purchase date, DataOpe falls back to the receipt date.
            Assert.Equal("2024-05-06 00:00:00", (string)vat.Element("DataOpe"));
            XElement element = vat.Element("Elementy").Element("Obiekt");
            // "NP" gives Stawka 0 with Flaga 4; an empty MPK writes no Kategoria2 element, so it
            // reads as null.
            Assert.Equal(new[] { "0", "4", null }, new[] { "Stawka", "Flaga", "Kategoria2" }.Select(p => (string)element.Element(p)));
        }

        [Fact]
        public void Unknown_Contractor_Or_No_Login_Answers_Error_And_Saves_Nothing()
        {
            string company = Demo.NewCompany();

            // An unknown supplier code and a service that never logged in both answer text
            // starting "ERROR:".
            Assert.StartsWith("ERROR:", Demo.LoggedIn(company).DodajPozycjeDoRejestruVAT(Invoice("NIEMA", "", Pozycja("23", ""))));
            Assert.StartsWith("ERROR:", new PlusWorkflowOptimaWebService().DodajPozycjeDoRejestruVAT(Invoice("ALFA", "", Pozycja("23", ""))));
            // Null means nothing was saved: no RejestryVAT object 1, or no collection at all.
            Assert.Null(Demo.Object(company, "RejestryVAT", 1));
        }
    }
}
