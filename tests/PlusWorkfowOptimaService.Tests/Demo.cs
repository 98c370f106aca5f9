/*
 * Test helpers. NewCompany copies DEMO.xml beside the test assembly to a uniquely named company
 * file. LoggedIn returns a service only after asserting that login answered "OK". Object reads a
 * saved object straight back from a company's XML. Parallel test runs are switched off for the
 * whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PlusWorkfowOptimaService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlusWorkfowOptimaService.Tests
{
    /// <summary>
    /// Each test works on its own copy of the stand-in's demo company, logged in as the demo operator.
    /// </summary>
    static class Demo
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static string NewCompany()
        {
            // The "N" format gives 32 hex digits without dashes, so the name is a plain file name
            // and each call gets a new file.
            string name = "T" + Guid.NewGuid().ToString("N");
            File.Copy(Path.Combine(Folder, "DEMO.xml"), Path.Combine(Folder, name + ".xml"));
            return name;
        }

        public static PlusWorkflowOptimaWebService LoggedIn(string company)
        {
            var service = new PlusWorkflowOptimaWebService();
            Assert.Equal("OK", service.LoginToOptima("ADMIN", "demo", company));
            return service;
        }

        public static XElement Object(string company, string collection, int id)
        {
            // Gives null when the collection element is missing (the ?. step) or no Obiekt has the
            // ID; SingleOrDefault throws if two share it.
            return XDocument.Load(Path.Combine(Folder, company + ".xml")).Root.Element(collection)
                ?.Elements("Obiekt").SingleOrDefault(o => (int)o.Attribute("ID") == id);
        }
    }
}
