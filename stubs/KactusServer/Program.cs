//Stand-in for the Kactus application server, which can't be had here: it hosts IKGnUsdacWCF on
//net.tcp://localhost:<port>/IKGnUsdacWCF (NetTcpBinding with transport security, as the client), one instance per session.
//IncludeExceptionDetailInFaults lets Mono carry a FaultException's message to the client.
//Every answer is computed from the call's arguments and what earlier calls left:
// - ProgramLogin([user, password]): 1 and pStError when either is empty; else 0, pDataOUT = [user], and the session is logged in.
// - every other operation before a login in that session: a FaultException.
// - AsignaEmpresa([company]): sets the session's company.
// - AS_ApplyUpdates(provider, Delta) and AS_Execute(provider, CommandText): add Delta (as text) or CommandText as a record
//   of that provider; the records belong to the process. AS_ApplyUpdates returns null and ErrorCount 0.
// - AS_GetRecords: the provider's records containing Params[0] (all when empty), at most Count (all when -1), one a line; RecsOut their count.
// - AS_GetProviderNames: the providers holding records, comma-separated. AS_GetParams: how many records the provider holds.
//   AS_RowRequest: the provider's first record that begins with Row.
// - AS_DataRequest: the provider and the items it got. Generic: the count of the items, pDataOUT the items reversed.
// - BuscarFechaServidor: the server's clock. ActualizarSalidas and GenerarRMT: a line naming the session's user and what
//   they got; GenerarRMT returns how many items it got.
// - BuscarPathProgramaArreglo: for each program code, a path of the session's company and the code, followed by params.
// - EjecutarSQL([sql]): 1 and pStError when sql is empty; else 0, pDataOUT = [sql, user, company].
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KGnUsdacBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnUsdacWCF : IKGnUsdacWCF
    {
        private static Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();
        private string usuario;
        private string empresa;

        public static ServiceHost Iniciar(int puerto)
        {
            var host = new ServiceHost(typeof(KGnUsdacWCF));
            host.AddServiceEndpoint(typeof(IKGnUsdacWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/" + typeof(IKGnUsdacWCF).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor Kactus (stand-in) escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void ValidarSesion()
        {
            if (this.usuario == null)
            {
                throw new FaultException("La sesion no ha iniciado sesion en el servidor");
            }
        }

        private static List<string> Registros(string proveedor)
        {
            lock (registros)
            {
                List<string> lista;
                return registros.TryGetValue(proveedor, out lista) ? lista.ToList() : new List<string>();
            }
        }

        private static void Agregar(string proveedor, string registro)
        {
            lock (registros)
            {
                if (!registros.ContainsKey(proveedor))
                {
                    registros[proveedor] = new List<string>();
                }
                registros[proveedor].Add(registro);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) ? "Falta el usuario" : string.IsNullOrEmpty(Convert.ToString(pDataIN[1])) ? "Falta la clave" : "";
            if (pStError != "")
            {
                return 1;
            }
            this.usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { this.usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            this.empresa = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            Agregar(ProviderName, Delta is byte[] ? Encoding.UTF8.GetString((byte[])Delta) : Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            Agregar(ProviderName, CommandText);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            var filtro = Convert.ToString(Params[0]);
            var lista = Registros(ProviderName).Where(r => r.Contains(filtro)).Take(Count == -1 ? int.MaxValue : Count).ToList();
            RecsOut = lista.Count;
            return string.Join("\n", lista);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (registros)
            {
                return string.Join(",", registros.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Registros(ProviderName).FirstOrDefault(r => r.StartsWith(Convert.ToString(Row)));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return ProviderName + ":" + string.Join(",", Data);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Console.WriteLine(this.usuario + " actualizo las salidas de " + pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            Console.WriteLine(this.usuario + " genero RMT con " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(this.empresa + "/" + p + " " + pStParams)).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            var sql = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = sql == "" ? "La sentencia SQL esta vacia" : "";
            if (pStError != "")
            {
                return 1;
            }
            pDataOUT = new object[] { sql, this.usuario, this.empresa };
            return 0;
        }
    }
}
