namespace PlusWorkfowOptimaService
{
    /// <summary>
    /// A vacation as the workflow sends it in JSON (Program.Deserialize); dates are text.
    /// </summary>
    public class VacationType
    {
        public int idPracownika;
        public int idTypuNieobecnosci;
        public string dataOd;
        public string dataDo;
    }
}
