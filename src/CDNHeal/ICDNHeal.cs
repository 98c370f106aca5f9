/*
 * Declares COM interop interfaces for a bank record and a counterparty record, both extending
 * IPodmiot and IPodmiot_2013. Each member is reached through its DispId, and strings cross the
 * boundary as BSTRs.
 */
namespace CDNHeal
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("688D0DEC-B655-4D07-B375-37601E815C15"), TypeIdentifier]
    public interface IBank : IPodmiot, IPodmiot_2013
    {
        string Akronim { [DispId(0xb6)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xb6)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string Nazwa1 { [DispId(0xb7)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xb7)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string NazwaPelna { [DispId(0xbc)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Numer { [DispId(0x73)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x73)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// IBAN and Zagraniczny are exchanged as 32-bit integers, not booleans.
        /// </summary>
        int IBAN { [DispId(0x88)] get; [DispId(0x88)] [param: In] set; }
        int Zagraniczny { [DispId(0x89)] get; [DispId(0x89)] [param: In] set; }
        string Swift { [DispId(0x8d)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x8d)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport, TypeIdentifier, Guid("ED7B6198-C232-4916-9F39-9F0C1947CFDD")]
    public interface IKontrahent : IPodmiot, IPodmiot_2013
    {
        /// <summary>
        /// The bank is passed as an IDispatch object, so an IBank instance can be handed in, and
        /// both flags are ints like the IBank ones.
        /// </summary>
        [DispId(0x11f)]
        void DodajRachunek([In, MarshalAs(UnmanagedType.IDispatch)] object _rBank, [In, MarshalAs(UnmanagedType.BStr)] string _sRachunekNr, [In] int _bIBAN, [In] int _bDomyslny, [In, MarshalAs(UnmanagedType.BStr)] string _sOpis);
    }
}
