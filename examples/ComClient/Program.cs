/*
 * Runs the calls a COM client would make, taking host, port, user and password from the command
 * line. It logs in and stops if the login code is not zero. It then writes a record to the
 * Clientes provider, reads records back and prints the server date.
 */
using System;
using AppServerClient;

namespace ComClient
{
    /// <summary>
    /// Does what a COM client does with the library: ComClient host port user password.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            AppServerComProxy proxy = new AppServerComProxy();
            proxy.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int code = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("Login code: " + code + ", error: " + error);
            if (code != 0)
                return;
            int errorCount;
            int recsOut;
            object ownerData = null;
            object parameters = DBNull.Value;
            // The delta sent is "1;" followed by the user name.
            proxy.AS_ApplyUpdates("Clientes", "1;" + args[2], 0, out errorCount, ref ownerData);
            Console.WriteLine("Record: " + proxy.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Console.WriteLine("Server date: " + proxy.BuscarFechaServidor());
            proxy.Dispose();
        }
    }
}
