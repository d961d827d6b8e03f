// A stand-in for the remote application server, for running and testing the library. It hosts the
// service contract IKNmPigceWCF on net.tcp and answers each operation from the call's own
// arguments; it holds no data and runs no SQL.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading;
    using KNmPigceBD.ServiceReference;

    /// <summary>
    /// One instance per client session: it remembers whether the session has logged in and which
    /// providers it has named.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPigceService : IKNmPigceWCF
    {
        internal static string User;
        internal static string Password;

        private bool loggedIn;
        private readonly List<string> providers = new List<string>();

        /// <summary>
        /// Starts the stand-in: mono AppServer.exe PORT USER PASSWORD. It runs until it is killed.
        /// </summary>
        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/IKNmPigceWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens and returns the host of the service at net.tcp://localhost:port/IKNmPigceWCF, for
        /// which only user and password log in.
        /// </summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            User = user;
            Password = password;
            ServiceHost host = new ServiceHost(typeof(KNmPigceService));
            host.AddServiceEndpoint(typeof(IKNmPigceWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmPigceWCF");
            host.Open();
            return host;
        }

        private static string Join(object[] values)
        {
            return values == null ? "" : string.Join(",", values);
        }

        private void Received(string operation, string providerName, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args) + ")");
            Console.Out.Flush();
            if (!loggedIn)
                throw new FaultException("Sesión no iniciada");
            if (providerName != null && !providers.Contains(providerName))
                providers.Add(providerName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, ProviderName, Count, Options, CommandText, Join(Params), OwnerData);
            RecsOut = Count;
            return ProviderName + "|" + CommandText + "|" + Join(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, ProviderName, Join(Data));
            return ProviderName + "|" + Join(Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames", null);
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Join(pDataIN) + ")");
            loggedIn = pDataIN != null && pDataIN.Length > 1 && User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]);
            pDataOUT = loggedIn ? new object[] { User } : null;
            pStError = loggedIn ? "" : "Usuario o clave no válidos";
            return loggedIn ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", null, Join(pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor()");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", null, Join(pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = string.Join("|", pArrPrograma[i], pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", null, Join(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", null, Join(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", null, Join(pDataIN));
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
