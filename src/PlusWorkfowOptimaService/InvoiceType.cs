using System.Collections.Generic;

namespace PlusWorkfowOptimaService
{
    /// <summary>
    /// An invoice as the workflow sends it in JSON (Program.Deserialize); dates are text.
    /// </summary>
    public class InvoiceType
    {
        public string idDostawcy;
        public int typRejestru;
        public string nazwaRejestru;
        public string numerFaktury;
        public string dataDokumentu;
        public string dataWplywuDokumentu;
        public string dataPrzyjeciaKSeF;
        public string dataZakupu;
        public string dataPlatnosci;
        public string waluta;
        public string formaPlatnosci;
        public string opisDokumentu;
        public string kategoriaGlowna;
        public string nrRachunkuBankowego;
        public string kodBicswift;
        public string nazwaBanku;
        public bool czyMetodaKasowa;
        public bool czyJPK_FA;
        public bool czySplitPay;
        public bool czyKorekta;
        public string korektaDo;
        public string numerKSeF;
        public List<DecreePositionType> vDecreePositions;
    }

    /// <summary>
    /// One decree position of an invoice: stawkaVAT is a rate, ZW or NP; rodzaj and odliczenia are RejestrVat's names.
    /// </summary>
    public class DecreePositionType
    {
        public string konto;
        public string mpk;
        public string stawkaVAT;
        public string rodzaj;
        public string odliczenia;
        public decimal kwotaNettoPos;
        public decimal kwotaBruttoPos;
        public decimal vat;
        public string opisPozycji;
    }
}
