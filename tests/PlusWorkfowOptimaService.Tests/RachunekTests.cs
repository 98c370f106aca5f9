using System.Linq;
using System.Xml.Linq;
using PlusWorkfowOptimaService;
using Xunit;

namespace PlusWorkfowOptimaService.Tests
{
    public class RachunekTests
    {
        /// <summary>
        /// Joins each recorded call's _rBank, _sRachunekNr and _bIBAN into one "bank number iban"
        /// string; a contractor with no recorded call gives an empty array.
        /// </summary>
        static string[] Rachunki(string company, int kontrahent)
        {
            XElement rachunki = Demo.Object(company, "Kontrahenci", kontrahent).Element("DodajRachunek");
            return rachunki == null ? new string[0] : rachunki.Elements("Obiekt")
                .Select(r => (string)r.Element("_rBank") + " " + (string)r.Element("_sRachunekNr") + " " + (string)r.Element("_bIBAN")).ToArray();
        }

        [Fact]
        public void DodajNumerRachunku_Adds_Account_With_Existing_Or_New_Bank()
        {
            string company = Demo.NewCompany();

            Assert.Equal("OK", Demo.LoggedIn(company).DodajNumerRachunku("{\"idDostawcy\":\"ALFA\",\"nrRachunkuBankowego\":\"PL61 1090 1014 0000 0712 1981 2874\"}"));
            Assert.Equal("OK", Demo.LoggedIn(company).DodajNumerRachunku("{\"idDostawcy\":\"BETA\",\"nrRachunkuBankowego\":\"DE89 3704 0044 0532 0130 00\","
                + "\"kodBicswift\":\"COBADEFFXXX\",\"nazwaBanku\":\"Bank Niemiecki\"}"));

            // ALFA is contractor 1 and BETA contractor 2 in DEMO.xml. The spaced number is stored
            // without spaces, ALFA's account points to bank 1, and BETA's foreign account to bank
            // 2.
            Assert.Equal(new[] { "Banki/1 PL61109010140000071219812874 1" }, Rachunki(company, 1));
            Assert.Equal(new[] { "Banki/2 DE89370400440532013000 1" }, Rachunki(company, 2));
            XElement bank = Demo.Object(company, "Banki", 2);
            // Bank 2's Akronim and Numer are both expected to be "37040044", the eight digits
            // after "DE89"; Zagraniczny is "1", and Nazwa1 and Swift come from the JSON.
            Assert.Equal(new[] { "37040044", "Bank Niemiecki", "37040044", "1", "COBADEFFXXX" },
                new[] { "Akronim", "Nazwa1", "Numer", "Zagraniczny", "Swift" }.Select(p => (string)bank.Element(p)));
        }

        [Fact]
        public void Empty_Account_Number_Answers_Message_And_Adds_Nothing()
        {
            string company = Demo.NewCompany();

            // An empty number answers with a message instead of "OK", and no DodajRachunek call is
            // stored.
            Assert.StartsWith("Numer rachynku bankowego jest pusty", Demo.LoggedIn(company).DodajNumerRachunku("{\"idDostawcy\":\"ALFA\",\"nrRachunkuBankowego\":\"\"}"));
            Assert.Empty(Rachunki(company, 1));
        }

        [Fact]
        public void ServiceUtils_Account_Rules()
        {
            Assert.True(ServiceUtils.ValidateBankAccount("PL61 1090 1014 0000 0712 1981 2874"));
            Assert.True(ServiceUtils.ValidateBankAccount("61109010140000071219812874"));
            // Differs from the first number only in its check digits (62 instead of 61), so it
            // must fail; the second case shows the "PL" prefix and spaces are optional.
            Assert.False(ServiceUtils.ValidateBankAccount("PL62109010140000071219812874"));
            Assert.False(ServiceUtils.ValidateBankAccount(null));

            // The bank number is expected to be the eight digits after the two check digits, with
            // spaces and a lower-case country prefix ignored; "" gives "".
            Assert.Equal("10901014", ServiceUtils.GetBankNo("61 1090 1014 0000 0712 1981 2874"));
            Assert.Equal("37040044", ServiceUtils.GetBankNo("de89370400440532013000"));
            Assert.Equal("", ServiceUtils.GetBankNo(""));

            // Here the check digits count: "PL" and spaces are dropped and the first eight digits
            // are kept.
            Assert.Equal("61109010", ServiceUtils.GetFirstDigits("PL61 1090 1014"));

            // A 26-digit number counts as Polish with or without a "PL" or "pl" prefix; a German
            // number and null do not.
            Assert.True(ServiceUtils.ValidatePolishBank("61109010140000071219812874"));
            Assert.True(ServiceUtils.ValidatePolishBank("pl61109010140000071219812874"));
            Assert.False(ServiceUtils.ValidatePolishBank("DE89370400440532013000"));
            Assert.False(ServiceUtils.ValidatePolishBank(null));
        }
    }
}
