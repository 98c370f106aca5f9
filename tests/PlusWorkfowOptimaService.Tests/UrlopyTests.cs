/*
 * Checks that adding an absence through a logged-in session records it on the employee, and that a
 * request with unknown ids is rejected.
 */
using System.Xml.Linq;
using Xunit;

namespace PlusWorkfowOptimaService.Tests
{
    public class UrlopyTests
    {
        [Fact]
        public void DodanieUrlopu_Adds_Absence_To_Employee()
        {
            string company = Demo.NewCompany();
            string urlop = "{\"idPracownika\":2,\"idTypuNieobecnosci\":2,\"dataOd\":\"2024-07-01\",\"dataDo\":\"2024-07-14\"}";

            Assert.Equal("OK", Demo.LoggedIn(company).DodanieUrlopu(urlop));
            // Replace changes both ":2," occurrences, so the employee id and the absence type id
            // both become 9.
            Assert.StartsWith("ERROR:", Demo.LoggedIn(company).DodanieUrlopu(urlop.Replace(":2,", ":9,")));

            XElement nieobecnosci = Demo.Object(company, "Pracownicy", 2).Element("Nieobecnosci");
            // A single entry shows the rejected call stored nothing, and the dates come back with
            // midnight times.
            Assert.Equal(new[] { "TypyNieobecnosci/2 2024-07-01 00:00:00 2024-07-14 00:00:00" }, System.Linq.Enumerable.Select(nieobecnosci.Elements("Obiekt"),
                n => (string)n.Element("TypNieobecnosci") + " " + (string)n.Element("OkresOd") + " " + (string)n.Element("OkresDo")));
        }
    }
}
