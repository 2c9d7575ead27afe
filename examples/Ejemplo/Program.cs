// Hace la parte del cliente COM (Delphi): Ejemplo SERVIDOR PUERTO USUARIO CLAVE [VALOR ...]
using System;
using System.Linq;
using KNmPcresBD;

namespace Ejemplo
{
    class Program
    {
        static void Main(string[] args)
        {
            using (KNmPcres knm = new KNmPcres())
            {
                object dataOut;
                string txtError;
                knm.Set_Appserver(args[0], args[1]);
                int c = knm.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: " + c + " [" + string.Join(", ", (object[])dataOut) + "] " + txtError);
                // A code of 1 means the login failed (the test server gives it for an empty user),
                // so the date and Generic calls are skipped.
                if (c == 1)
                    return;
                Console.WriteLine("BuscarFechaServidor: " + knm.BuscarFechaServidor());
                // Each argument after USUARIO and CLAVE becomes one string element of the Generic
                // data; with exactly four arguments an empty array is sent.
                c = knm.Generic(args.Skip(4).ToArray<object>(), out dataOut);
                Console.WriteLine("Generic: " + c + " [" + string.Join(", ", (object[])dataOut) + "]");
            }
        }
    }
}
