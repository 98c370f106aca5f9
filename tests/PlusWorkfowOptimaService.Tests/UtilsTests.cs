/*
 * Tests the lookup helpers against a session on a fresh demo company, the registry helper under
 * the current user key, and the exception message joiner.
 */
using System;
using System.Collections;
using OptimaSDKLib.Base;
using OptimaSDKLib.Utils;
using Xunit;

namespace PlusWorkfowOptimaService.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void GetValue_Reads_Company_And_Configuration()
        {
            var logowanie = new Logowanie();
            logowanie.Zaloguj("ADMIN", "demo", Demo.NewCompany());
            var sesja = logowanie.Login.CreateSession();

            // The lookup returns the record id for a known code and 0 for an empty or unknown
            // code.
            Assert.Equal(2, GetValue.GetTowarID(sesja, "SERWIS"));
            Assert.Equal(0, GetValue.GetTowarID(sesja, ""));
            Assert.Equal(0, GetValue.GetTowarID(sesja, "NIEMA"));
            Assert.Equal("demo", GetValue.GetSingleValue(sesja, "Select Ope_Haslo From cdn.Operatorzy Where Ope_Kod = 'ADMIN'", true));
        }

        [Fact]
        public void RegUtil_Writes_Reads_And_Enumerates()
        {
            var reg = new RegUtil();
            // A fresh GUID subkey keeps each run from reading values left by earlier runs.
            string path = @"Software\PlusWorkflowTests\" + Guid.NewGuid().ToString("N");

            Assert.Equal(0, reg.WriteToReg(RegutilKeys.HKCU, path, "Firma", "DEMO"));
            Assert.Equal("DEMO", reg.ReadFromRegistry(RegutilKeys.HKCU, path, "Firma", "x"));
            // A missing value name returns the caller's default instead of failing.
            Assert.Equal("x", reg.ReadFromRegistry(RegutilKeys.HKCU, path, "Brak", "x"));
            Assert.Equal(new ArrayList { "DEMO" }, reg.GetEnumValFromRegistry(RegutilKeys.HKCU, path));
        }

        [Fact]
        public void ErrorInfo_Joins_Inner_Messages()
        {
            // The messages of the whole inner-exception chain are joined outer first, with no
            // separator.
            Assert.Equal("ab", ErrorInfo.Message(new Exception("a", new Exception("b"))));
        }
    }
}
