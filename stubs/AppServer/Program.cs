// Stand-in for the real WCF application server, which can't be had here. It serves the
// IAppServerService contract on this machine with plain behaviour computed from what the caller
// sends, and prints one line for each call.

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerClient.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance for each session. Data calls need a ProgramLogin on the same session first.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>
        /// The providers of every session, kept for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, Provider> providers = new Dictionary<string, Provider>();

        private string user;
        private object company;
        private string program;

        private class Provider
        {
            public object Data;
            public object Params;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/, press Enter to stop");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Opens a host for this service at net.tcp://localhost:{port}/.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        private void Log(string operation, params object[] args)
        {
            Console.WriteLine("[user=" + user + " company=" + company + " program=" + program + "] " + operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "{" + string.Join(", ", items.Select(Show)) + "}";
            return value is string ? "\"" + value + "\"" : Convert.ToString(value);
        }

        private void RequireLogin()
        {
            if (user == null)
                throw new FaultException("A login is needed: call ProgramLogin first");
        }

        private static Provider Find(string name, bool create)
        {
            lock (providers)
            {
                Provider provider;
                if (!providers.TryGetValue(name, out provider) && create)
                    providers[name] = provider = new Provider();
                return provider;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            if (name == "")
            {
                pStError = "Login refused: the user is missing";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            RequireLogin();
            Find(ProviderName, true).Data = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RequireLogin();
            Provider provider = Find(ProviderName, false);
            if (provider == null || provider.Data == null)
                throw new FaultException("Provider " + ProviderName + " has no data");
            RecsOut = 1;
            return provider.Data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            RequireLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            RequireLogin();
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            RequireLogin();
            Provider provider = Find(ProviderName, false);
            return provider == null ? null : provider.Params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            RequireLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            RequireLogin();
            Find(ProviderName, true).Params = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            program = pStCodProg;
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            RequireLogin();
            pDataOUT = pArrPrograma.Select(name => (object)(name + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0];
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            RequireLogin();
            pDataOUT = null;
            if (pDataIN.Length == 0 || Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "No SQL statement was given";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
