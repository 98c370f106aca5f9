/*
 * WCF contract that logs into Optima, then adds a VAT register entry, a contractor bank account or
 * a leave record from JSON, returning "OK" or "ERROR:" plus a message. Login state lives in one
 * static field shared by every call. Each data operation reads that login, runs, and logs out in
 * finally. So LoginToOptima must precede every data call, and calls must not overlap.
 */
using OptimaSDKLib.Base;
using OptimaSDKLib.Ksiegowosc;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PlusWorkfowOptimaService
{
    [ServiceContract]
    public class PlusWorkflowOptimaWebService  
    {
        /// <summary>
        /// Shared across all service calls; null means logged out.
        /// </summary>
        private static Logowanie logowanie;
        /// <summary>
        /// The password is masked in the log; on failure the partial login is cleared through
        /// LogoutFromOptima.
        /// </summary>
        [OperationContract]
        public string LoginToOptima(string username, string password, string company)
        {
            string sMsg = "";
            try
            {
                SystemLogger.logInfo("LoginToOptima:" + username + ", ***, " + company);
                logowanie = new Logowanie();
                SystemLogger.logInfo("OK1");
                logowanie.Zaloguj(username, password, company);
                sMsg = "OK";
            }
            catch (Exception ex)
            {
                LogoutFromOptima();
                SystemLogger.logError("Message:" + ex.Message);
                SystemLogger.logError("Stack:" + ex.StackTrace);
                SystemLogger.logInfo("Message:" + ex.Message);
                SystemLogger.logInfo("Stack:" + ex.StackTrace);
                sMsg = "ERROR:" + ex.Message;
            }
            SystemLogger.logInfo("LoginToOptima:" + sMsg);
            return sMsg;
        }

        [OperationContract]
        public string LogoutFromOptima()
        {
            string sMsg = "";
            try
            {
                SystemLogger.logInfo("LogutFromOptima");
                if (logowanie != null) {
                    logowanie.Wyloguj();
                    logowanie = null;
                    SystemLogger.logInfo("Logout OK");
                } else {
                    SystemLogger.logInfo("Previous Logout.");
                };
                sMsg = "OK";
            }
            catch (Exception ex)
            {
                SystemLogger.logError("Message:" + ex.Message);
                SystemLogger.logError("Stack:" + ex.StackTrace);
                SystemLogger.logInfo("Message:" + ex.Message);
                SystemLogger.logInfo("Stack:" + ex.StackTrace);
                sMsg = "ERROR:" + ex.Message;
            }
            SystemLogger.logInfo("LogutFromOptima:" + sMsg);
            return sMsg;
        }

        /// <summary>
        /// Without a prior login, logowanie is null and the resulting NullReferenceException is
        /// returned as an "ERROR:" message.
        /// </summary>
        [OperationContract]
        public string DodajPozycjeDoRejestruVAT(string json)
        {
            string sMsg = "";
            try
            {
                SystemLogger.logInfo("DodajPozycjeDoRejestru:" + json);
                InvoiceType invoice = Program.Deserialize<InvoiceType>(json);
                SystemLogger.logInfo("DodanieRejestru.");
                new RejestrVat(logowanie.Login).DodanieRejestru(invoice);
                sMsg = "OK";
            }
            catch (Exception ex)
            {
                sMsg = "ERROR:" + ex.Message;
                SystemLogger.logError("Message:" + ex.Message);
                SystemLogger.logError("Stack:" + ex.StackTrace);
            }
            finally
            {
                // Logout runs on success and failure alike, so the next data call needs a fresh
                // login.
                if (logowanie != null) {
                    logowanie.Wyloguj();
                    logowanie = null;
                };
            }
            SystemLogger.logInfo("DodanieRejestru:" + sMsg);
            return sMsg;
        }
        [OperationContract]
        public string DodajNumerRachunku(string json)
        {
            string sMsg = "";
            try
            {
                SystemLogger.logInfo("DodajNumerRachunku:" + json);
                InvoiceType invoice = Program.Deserialize<InvoiceType>(json);
                SystemLogger.logInfo("DodanieNumeruRachunku.");
                // Passes through the method's own result, which may be the empty-account message
                // rather than "OK".
                sMsg = new RejestrVat(logowanie.Login).DodanieNumeruRachunku(invoice);
            }
            catch (Exception ex)
            {
                sMsg = "ERROR:" + ex.Message;
                SystemLogger.logError("Message:" + ex.Message);
                SystemLogger.logError("Stack:" + ex.StackTrace);
            }
            finally
            {
                if (logowanie != null)
                {
                    logowanie.Wyloguj();
                    logowanie = null;
                };
            }
            SystemLogger.logInfo("DodanieNumeruRachunku:" + sMsg);
            return sMsg;
        }

        [OperationContract]
        public string DodanieUrlopu(string json)
        {
            string sMsg = "";
            try
            {
                SystemLogger.logInfo("DodanieUrlopu:" + json);
                VacationType vacation = Program.Deserialize<VacationType>(json);
                SystemLogger.logInfo("DodanieUrlopu.");
                sMsg = new Urlopy(logowanie.Login).DodanieUrlopu(vacation);
            }
            catch (Exception ex)
            {
                sMsg = "ERROR:" + ex.Message;
                SystemLogger.logError("Message:" + ex.Message);
                SystemLogger.logError("Stack:" + ex.StackTrace);
            }
            finally
            {
                if (logowanie != null)
                {
                    logowanie.Wyloguj();
                    logowanie = null;
                };
            }
            SystemLogger.logInfo("DodanieUrlopu:" + sMsg);
            return sMsg;
        }
    }
}
