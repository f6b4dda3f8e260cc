using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusServer;
using Xunit;

namespace KGnUsdacBD.Tests
{
    public class KGnUsdacTests : IDisposable
    {
        private int puerto;
        private ServiceHost host;
        private KGnUsdac kgn = new KGnUsdac();

        public KGnUsdacTests()
        {
            // Binding port 0 lets the system pick a free port; the listener stops right away so
            // the host can bind that same port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Because the host runs in this process, its console output reaches this process's
            // Console.Out, which ActualizarSalidas_GenerarRMT depends on.
            this.host = KGnUsdacWCF.Iniciar(this.puerto);
            this.kgn.Set_Appserver("localhost", this.puerto.ToString());
        }

        public void Dispose()
        {
            this.kgn.Dispose();
            this.host.Close();
        }

        /// <summary>
        /// Logs in as ana; tests that need a session call this first.
        /// </summary>
        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, this.kgn.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin()
        {
            object dataOut;
            string error;
            // An empty password makes the server return 1 with the message Falta la clave.
            Assert.Equal(1, this.kgn.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Falta la clave", error);
            Assert.Equal(0, this.kgn.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            // With the host closed, the client is expected to report a 1 with a non-empty error
            // rather than throw.
            this.host.Close();
            Assert.Equal(1, this.kgn.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ApplyUpdates_GetRecords()
        {
            Login();
            int errores, recs;
            object owner = "", parametros = "Ana";
            // The server returns null here, and the client is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, this.kgn.AS_ApplyUpdates("APPLY", "1 Ana", 0, out errores, ref owner));
            this.kgn.AS_ApplyUpdates("APPLY", "2 Luis", 0, out errores, ref owner);
            // The value "Ana" in parametros acts as the filter, and only "1 Ana" contains it, so
            // recs is 1. parametros comes back as an empty string.
            Assert.Equal("1 Ana", this.kgn.AS_GetRecords("APPLY", -1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("", parametros);
            // DBNull.Value as the filter yields every record of the provider, two here, joined by
            // a newline.
            parametros = DBNull.Value;
            Assert.Equal("1 Ana\n2 Luis", this.kgn.AS_GetRecords("APPLY", -1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void GetProviderNames_GetParams_RowRequest()
        {
            Login();
            int errores;
            object owner = "";
            this.kgn.AS_ApplyUpdates("FILAS", "10 Ana", 0, out errores, ref owner);
            this.kgn.AS_ApplyUpdates("FILAS", "20 Luis", 0, out errores, ref owner);
            // Other tests add providers to the same static store, so this checks only that FILAS
            // is present.
            Assert.Contains("FILAS", ((string)this.kgn.AS_GetProviderNames()).Split(','));
            Assert.Equal(2, this.kgn.AS_GetParams("FILAS", ref owner));
            Assert.Equal("20 Luis", this.kgn.AS_RowRequest("FILAS", "20", 0, ref owner));
        }

        [Fact]
        public void DataRequest()
        {
            Login();
            Assert.Equal("DATOS:a,b", this.kgn.AS_DataRequest("DATOS", new object[] { "a", "b" }));
        }

        [Fact]
        public void Execute()
        {
            Login();
            int recs;
            object owner = "", parametros = "";
            this.kgn.AS_Execute("EJECUTAR", "UPDATE X", ref parametros, ref owner);
            Assert.Equal("UPDATE X", this.kgn.AS_GetRecords("EJECUTAR", -1, out recs, 0, "", ref parametros, ref owner));
        }

        [Fact]
        public void Generic()
        {
            Login();
            object dataOut;
            Assert.Equal(3, this.kgn.Generic(new object[] { "x", "y", "z" }, out dataOut));
            Assert.Equal(new object[] { "z", "y", "x" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login();
            // Client and server read this machine's clock, so a one-minute window each way is
            // allowed.
            Assert.InRange(this.kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_GenerarRMT()
        {
            Login();
            var salida = new System.IO.StringWriter();
            var consola = Console.Out;
            // Redirecting Console.Out captures what the server writes. The finally block restores
            // it even when an assertion fails.
            Console.SetOut(salida);
            try
            {
                this.kgn.ActualizarSalidas("NM001");
                Assert.Equal(2, this.kgn.GenerarRMT(new object[] { "2026", "12" }));
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ana actualizo las salidas de NM001", salida.ToString());
            Assert.Contains("ana genero RMT con 2026,12", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object dataOut;
            // The company set here starts each path, giving EMP1/NM001, then a space, then /p.
            this.kgn.AsignaEmpresa(new object[] { "EMP1" });
            this.kgn.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "EMP1/NM001 /p", "EMP1/NM002 /p" }, dataOut);
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object dataOut;
            string error;
            this.kgn.AsignaEmpresa(new object[] { "EMP1" });
            // An empty statement returns 1 with the server's message. A non-empty one echoes the
            // SQL, the user and the company.
            Assert.Equal(1, this.kgn.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
            Assert.Equal(0, this.kgn.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", "EMP1" }, dataOut);
        }

        [Fact]
        public void Un_fallo_del_servidor_llega_como_COMException()
        {
            object dataOut, owner = "", parametros = "";
            string error;
            int n;
            // No login happens in this test, so every call, AsignaEmpresa included, meets the
            // server's session check.
            Action[] trabajos =
            {
                () => this.kgn.AS_ApplyUpdates("P", "d", 0, out n, ref owner),
                () => this.kgn.AS_GetRecords("P", -1, out n, 0, "", ref parametros, ref owner),
                () => this.kgn.AS_DataRequest("P", new object[] { "a" }),
                () => this.kgn.AS_GetProviderNames(),
                () => this.kgn.AS_GetParams("P", ref owner),
                () => this.kgn.AS_RowRequest("P", "r", 0, ref owner),
                () => this.kgn.AS_Execute("P", "c", ref parametros, ref owner),
                () => this.kgn.Generic(new object[] { "a" }, out dataOut),
                () => this.kgn.BuscarFechaServidor(),
                () => this.kgn.ActualizarSalidas("NM001"),
                () => this.kgn.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "ana", out dataOut),
                () => this.kgn.GenerarRMT(new object[] { "a" }),
                () => this.kgn.AsignaEmpresa(new object[] { "EMP1" }),
                () => this.kgn.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error),
            };
            foreach (var trabajo in trabajos)
            {
                // The fault's text is expected to arrive unchanged as the COMException message.
                Assert.Equal("La sesion no ha iniciado sesion en el servidor", Assert.Throws<COMException>(trabajo).Message);
            }
        }

        [Fact]
        public void Perdida_la_sesion_vuelve_a_iniciarla_y_reintenta()
        {
            Login();
            int errores, recs;
            object dataOut, owner = "", parametros = "";
            string error;
            this.kgn.AS_ApplyUpdates("SESION", "1 Ana", 0, out errores, ref owner);
            // Restarting the host drops the session, yet the next call is expected to succeed. The
            // record is still there because the store is static.
            this.host.Close();
            this.host = KGnUsdacWCF.Iniciar(this.puerto);
            Assert.Equal("1 Ana", this.kgn.AS_GetRecords("SESION", -1, out recs, 0, "", ref parametros, ref owner));
            this.host.Close();
            this.host = KGnUsdacWCF.Iniciar(this.puerto);
            // The user ana in the result shows the new session was logged in with the earlier
            // credentials. The company is null since AsignaEmpresa was never called.
            Assert.Equal(0, this.kgn.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", null }, dataOut);
        }

        [Fact]
        public void Despues_de_Dispose_una_llamada_falla()
        {
            Login();
            // After Dispose, a call is expected to fail with a COMException.
            this.kgn.Dispose();
            Assert.Throws<COMException>(() => this.kgn.BuscarFechaServidor());
        }
    }
}
