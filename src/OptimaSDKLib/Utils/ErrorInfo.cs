/*
 * Joins the message of an exception and of each inner exception with no separator, e.g. outer "A"
 * with inner "B" gives "AB"; null gives "".
 */
namespace OptimaSDKLib.Utils
{
    using System;
    using System.Text;

    /// <summary>
    /// Summary description for ErrorInfo
    /// </summary>
    public class ErrorInfo
    {
        public static string Message(Exception e)
        {
            var sb = new StringBuilder();
            if (e != null)
            {
                sb.Append(e.Message);
                for (; e.InnerException != null; e = e.InnerException)
                    sb.Append(e.InnerException.Message);
            }
            return sb.ToString();
        }
    }
}
