/*
 * Reads single scalar values through an ADO session, from either the configuration or the company
 * connection.
 */
namespace OptimaSDKLib.Utils
{
    using CDNBase;
    using ADODB;

    public class GetValue
    {
        public static int GetTowarID(IAdoSession sesja, string kod)
        {
            if (string.IsNullOrEmpty(kod)) return (0);
            return GetInt(sesja, string.Format("Select IsNull(Twr_TwrId, 0) From cdn.Towary Where Twr_Kod = '{0}'", kod.Replace("'", "''")), false);
        }

        public static int GetInt(IAdoSession sesja, string query, bool configCnn)
        {
            // No row gives null, and Convert.ToInt32 of null is 0, so a missing product yields 0.
            object o = GetSingleValue(sesja, query, configCnn)?.ToString();
            return System.Convert.ToInt32(o);
        }

        /// <summary>
        /// Uses a static read-only cursor; returns the first column of the first row or null when
        /// empty, and closes the recordset in every case.
        /// </summary>
        public static object GetSingleValue(IAdoSession sesja, string query, bool configCnn)
        {
            Connection cnn = (configCnn ? sesja.ConfigConnection : sesja.Connection);

            Recordset r = new Recordset();
            r.Open(query, cnn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, 1);
            try
            {
                if (r.RecordCount <= 0) return (null);
                return r.Fields[0].Value;
            }
            finally
            {
                r.Close();
            }
        }

    }
}
