//El papel del cliente COM (Delphi): se conecta al servidor de aplicaciones, inicia sesion y llama cada trabajo una vez.
//Uso: Example.exe <servidor> <puerto> <usuario> <clave>
using System;
using KGnUsdacBD;

namespace Example
{
    public class Program
    {
        /// <summary>
        /// Expects four arguments in order: server, port, user and password. With fewer, indexing
        /// args throws before anything is sent.
        /// </summary>
        public static void Main(string[] args)
        {
            var kgn = new KGnUsdac();
            // Points the client at the application server before the login, the same order the
            // tests use.
            kgn.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // User and password travel as a two-item array, and the result code and error text are
            // printed either way.
            var login = kgn.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // The server faults any call made before a login, so the later calls run only after a
            // 0.
            if (login == 0)
            {
                int errores, recs;
                object owner = "", parametros = "";
                // Sets the session's company, which BuscarPathProgramaArreglo and EjecutarSQL put
                // into their results below.
                kgn.AsignaEmpresa(new object[] { "EMPRESA1" });
                Console.WriteLine("AS_ApplyUpdates: " + kgn.AS_ApplyUpdates("EMPLEADOS", "1001 Ana", 0, out errores, ref owner) + " errores " + errores);
                kgn.AS_Execute("EMPLEADOS", "1002 Luis", ref parametros, ref owner);
                Console.WriteLine("AS_Execute: hecho");
                // Count -1 asks for every record, and the empty filter matches all of them. On a
                // freshly started server this returns the two records added just above, so recs is
                // 2.
                Console.WriteLine("AS_GetRecords: " + kgn.AS_GetRecords("EMPLEADOS", -1, out recs, 0, "", ref parametros, ref owner) + " (" + recs + ")");
                Console.WriteLine("AS_GetProviderNames: " + kgn.AS_GetProviderNames());
                Console.WriteLine("AS_GetParams: " + kgn.AS_GetParams("EMPLEADOS", ref owner));
                // Asks for the first EMPLEADOS record that begins with 1002, which is the one
                // AS_Execute added.
                Console.WriteLine("AS_RowRequest: " + kgn.AS_RowRequest("EMPLEADOS", "1002", 0, ref owner));
                Console.WriteLine("AS_DataRequest: " + kgn.AS_DataRequest("EMPLEADOS", new object[] { "a", "b" }));
                // dataOut comes back as an object array. Against the server it holds the three
                // items reversed: z,y,x.
                Console.WriteLine("Generic: " + kgn.Generic(new object[] { "x", "y", "z" }, out dataOut) + " " + string.Join(",", (object[])dataOut));
                Console.WriteLine("BuscarFechaServidor: " + kgn.BuscarFechaServidor());
                kgn.ActualizarSalidas("NM001");
                Console.WriteLine("ActualizarSalidas: hecho");
                // The command-line user goes in as the user code, and each program code yields one
                // path in dataOut.
                kgn.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/p", "A", args[2], out dataOut);
                Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(";", (object[])dataOut));
                Console.WriteLine("GenerarRMT: " + kgn.GenerarRMT(new object[] { "2026", "12" }));
                Console.WriteLine("EjecutarSQL: " + kgn.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + string.Join(",", (object[])dataOut));
            }
            // Releases the client; the tests expect any call made after this to fail.
            kgn.Dispose();
        }
    }
}
