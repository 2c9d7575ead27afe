/*
 * xUnit builds a new instance for every test, so each test gets its own port, host and captured
 * output, and Dispose closes them. Each KNmPcres is pointed at the host with Set_Appserver before
 * ProgramLogin or any other call. Tests check two things: what comes back through KNmPcres, and
 * the log lines the service writes. PierdeSesion restarts the host to drop the server-side
 * session, which lets the tests check how KNmPcres recovers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Midas;
using Xunit;

namespace KNmPcresBD.Tests
{
    /// <summary>
    /// KNmPcres como lo llama el cliente COM, contra el stand-in del servidor de aplicaciones
    /// (stubs/KNmPcresWCF) en un puerto libre de loopback; lo que el servidor escribe queda en g_salida.
    /// </summary>
    public class KNmPcresTests : IDisposable
    {
        /// <summary>
        /// The port is chosen once and reused by PierdeSesion, so a restarted host listens at the
        /// address the existing clients already use.
        /// </summary>
        private readonly int g_puerto;
        private ServiceHost g_host;
        private readonly StringWriter g_salida = new StringWriter();
        /// <summary>
        /// Console.SetOut is process-wide, so the previous writer is kept and put back in Dispose;
        /// otherwise later output would keep going to this test's StringWriter.
        /// </summary>
        private readonly TextWriter g_consola = Console.Out;

        public KNmPcresTests()
        {
            // Port 0 makes the system pick a free port; the listener is stopped at once so
            // ServiceHost can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // The redirect comes before the host opens, so every line the service writes during
            // the test ends up in g_salida.
            Console.SetOut(g_salida);
            g_host = KNmPcresWCF.Servicio.Abrir(g_puerto);
        }

        public void Dispose()
        {
            g_host.Close();
            Console.SetOut(g_consola);
        }

        /// <summary>
        /// The login result is not checked. With an empty user the login returns 1 and the object
        /// is left with no session, which the failure tests rely on.
        /// </summary>
        private KNmPcres Conectar(string pStUsuario)
        {
            KNmPcres knm = new KNmPcres();
            object dataOut;
            string error;
            knm.Set_Appserver("localhost", g_puerto.ToString());
            knm.ProgramLogin(new object[] { pStUsuario, "clave" }, out dataOut, out error);
            return knm;
        }

        /// <summary>
        /// Closing the host drops its per-session Servicio instances and their g_usuario; the new
        /// host on the same port starts with no logged-in session.
        /// </summary>
        private void PierdeSesion()
        {
            g_host.Close();
            g_host = KNmPcresWCF.Servicio.Abrir(g_puerto);
        }

        [Fact]
        public void ProgramLogin_IniciaSesionYGenericDevuelveLoEnviado()
        {
            using (KNmPcres knm = new KNmPcres(), vacio = new KNmPcres())
            {
                object dataOut;
                string error;
                knm.Set_Appserver("localhost", g_puerto.ToString());
                Assert.Equal(0, knm.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal(2, knm.Generic(new object[] { "uno", 2 }, out dataOut));
                Assert.Equal(new object[] { "uno", 2 }, dataOut);

                vacio.Set_Appserver("localhost", g_puerto.ToString());
                // A second client with an empty user gets code 1 and the server's error text, and
                // the first client's session is unaffected.
                Assert.Equal(1, vacio.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
                Assert.Equal("El usuario esta vacio", error);

                PierdeSesion();
                // After the restart the test expects a new ProgramLogin over the old connection to
                // return 1.
                Assert.Equal(1, knm.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            }
        }

        [Fact]
        public void Generic_DBNullLlegaComoUnElementoVacio()
        {
            using (KNmPcres knm = Conectar("ana"))
            {
                object dataOut;
                // The stub returns the length of what it got, so the count 1 together with { "" }
                // means DBNull.Value reaches the server as a one-element array holding an empty
                // string.
                Assert.Equal(1, knm.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            // The stub returns its own DateTime.Now on the same machine, so a one-minute window on
            // each side allows for call time.
            using (KNmPcres knm = Conectar("ana"))
                Assert.InRange(knm.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            using (KNmPcres knm = Conectar("ana"))
            {
                knm.ActualizarSalidas("PRG01");
                knm.AsignaEmpresa(new object[] { "EMP01", 3 });
                Assert.Contains("ActualizarSalidas: PRG01", g_salida.ToString());
                // The brackets appear because Registrar wraps pDataIN in an outer array and
                // Formatear prints arrays as [a, b].
                Assert.Contains("AsignaEmpresa: [EMP01, 3]", g_salida.ToString());
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLosProgramas()
        {
            using (KNmPcres knm = Conectar("ana"))
            {
                object dataOut;
                knm.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "PRG01", "PRG02" }, dataOut);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveLaCuentaDelServidor()
        {
            using (KNmPcres knm = Conectar("ana"))
                Assert.Equal(3, knm.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoDatosYError()
        {
            using (KNmPcres knm = Conectar("ana"))
            {
                object dataOut;
                string error;
                // The return code is the stub's element count (1 for one statement), and its error
                // text is always empty.
                Assert.Equal(1, knm.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void IAppServer_LlevaLasLlamadasAlServidor()
        {
            using (KNmPcres knm = Conectar("ana"))
            {
                IAppServer app = knm;
                int cuenta;
                object parametros = DBNull.Value, owner = "propietario";
                Assert.Equal(new object[] { "" }, app.AS_GetRecords("clientes", -1, out cuenta, 0, null, ref parametros, ref owner));
                Assert.Equal(1, cuenta);
                Assert.Equal("", parametros);
                // The field after 0 is empty, not "null", so the null CommandText reached the
                // server as an empty string. "[]" is how Formatear prints { "" }, the DBNull
                // parameters, which matches RecsOut 1 and the returned { "" }.
                Assert.Contains("AS_GetRecords: clientes, -1, 0, , [], propietario", g_salida.ToString());

                // The stub returns null here, and the test expects it to come back to the COM side
                // as DBNull.Value.
                Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("clientes", "delta", 0, out cuenta, ref owner));
                Assert.Equal(0, cuenta);
                Assert.Equal(new object[] { "" }, app.AS_DataRequest("clientes", DBNull.Value));
                Assert.Equal("propietario", app.AS_GetParams("clientes", ref owner));
                Assert.Equal("fila", app.AS_RowRequest("clientes", "fila", 1, ref owner));
                app.AS_Execute("pedidos", "UPDATE", ref parametros, ref owner);
                Assert.Contains("AS_Execute: pedidos, UPDATE, , propietario", g_salida.ToString());
                // Provider names are kept in order of first use, with no duplicates: "clientes"
                // from the first calls, then "pedidos" from AS_Execute.
                Assert.Equal("clientes,pedidos", app.AS_GetProviderNames());
            }
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            // ProgramLogin and BuscarFechaServidor are left out because the stub does not check
            // the session for them. Every other operation must surface the server fault as a
            // COMException that carries its message.
            using (KNmPcres knm = Conectar(""))
            {
                IAppServer app = knm;
                object datos = new object[] { "x" }, owner = null, dataOut;
                string error;
                int cuenta;
                Action[] llamadas =
                {
                    () => knm.Generic(datos, out dataOut),
                    () => knm.ActualizarSalidas("PRG01"),
                    () => knm.BuscarPathProgramaArreglo(datos, "", "", "", out dataOut),
                    () => knm.GenerarRMT(datos),
                    () => knm.AsignaEmpresa(datos),
                    () => knm.EjecutarSQL(datos, out dataOut, out error),
                    () => app.AS_ApplyUpdates("p", datos, 0, out cuenta, ref owner),
                    () => app.AS_GetRecords("p", 0, out cuenta, 0, "", ref datos, ref owner),
                    () => app.AS_DataRequest("p", datos),
                    () => app.AS_GetProviderNames(),
                    () => app.AS_GetParams("p", ref owner),
                    () => app.AS_RowRequest("p", datos, 0, ref owner),
                    () => app.AS_Execute("p", "", ref datos, ref owner),
                };
                foreach (Action llamada in llamadas)
                    Assert.StartsWith("La sesion no ha iniciado", Assert.Throws<COMException>(llamada).Message);
            }
        }

        [Fact]
        public void SesionPerdida_ReconectaEIniciaDeNuevo()
        {
            using (KNmPcres knm = Conectar("ana"), vacio = Conectar(""))
            {
                object dataOut, parametros = "x", owner = null;
                string error;
                int cuenta;
                // After each restart the calls are expected to still succeed, which means KNmPcres
                // logs in again with the saved user and key. That gives 3 matching log lines: the
                // first login plus one after each of the two restarts.
                PierdeSesion();
                Assert.Equal(1, knm.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                PierdeSesion();
                Assert.Equal(new object[] { "x" }, ((IAppServer)knm).AS_GetRecords("clientes", -1, out cuenta, 0, "", ref parametros, ref owner));
                Assert.Equal(3, Regex.Matches(g_salida.ToString(), @"ProgramLogin: \[ana, clave\]").Count);

                // The empty-user login lines print as "[, clave]" and do not match the regex. Here
                // the test expects the re-login error text, not the session fault.
                COMException e = Assert.Throws<COMException>(() => vacio.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal("El usuario esta vacio", e.Message);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmPcres knm = Conectar("ana");
            object dataOut;
            // After Dispose the channel is closed, so any further call is expected to fail as a
            // COMException.
            knm.Dispose();
            Assert.Throws<COMException>(() => knm.Generic(new object[] { "x" }, out dataOut));
        }
    }
}
