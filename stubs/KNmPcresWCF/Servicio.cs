// Stand-in del servidor de aplicaciones Kactus, el servicio WCF detras de IKNmPcresWCF, que no es parte de
// este proyecto. Programa de consola: KNmPcresWCF PUERTO atiende en net.tcp://localhost:PUERTO/KNmPcresWCF
// (net.tcp sin seguridad, una instancia por sesion) hasta que se detiene, y escribe una linea por llamada.
// Comportamiento plano, calculado de lo que recibe: devuelve lo recibido y cuenta sus elementos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmPcresBD.ServiceReference;

namespace KNmPcresWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmPcresWCF
    {
        private string g_usuario;
        private List<string> g_proveedores = new List<string>();

        static void Main(string[] args)
        {
            Console.WriteLine("KNmPcresWCF atiende en " + Abrir(int.Parse(args[0])).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKNmPcresWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/KNmPcresWCF");
            TiposConocidos.Aplicar(host.Description.Endpoints[0].Contract);
            host.Open();
            return host;
        }

        #region Registro y sesion
        private static string Formatear(object pValor)
        {
            object[] arreglo = pValor as object[];
            if (arreglo != null)
                return "[" + string.Join(", ", arreglo.Select(Formatear)) + "]";
            return pValor == null ? "null" : pValor.ToString();
        }

        // Escribe la operacion y lo recibido
        private static void Escribir(string pStOperacion, params object[] pValores)
        {
            Console.WriteLine(pStOperacion + ": " + string.Join(", ", pValores.Select(Formatear)));
        }

        // Escribe la llamada y la rechaza si la sesion no ha iniciado
        private void Registrar(string pStOperacion, params object[] pValores)
        {
            Escribir(pStOperacion, pValores);
            if (g_usuario == null)
                throw new FaultException("La sesion no ha iniciado: " + pStOperacion + " requiere ProgramLogin");
        }

        private void Proveedor(string pStOperacion, string ProviderName, params object[] pValores)
        {
            Registrar(pStOperacion, new object[] { ProviderName }.Concat(pValores).ToArray());
            if (!g_proveedores.Contains(ProviderName))
                g_proveedores.Add(ProviderName);
        }
        #endregion

        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, new object[] { Data });
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
        #endregion

        #region IKNmPcres
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Escribir("ProgramLogin", new object[] { pDataIN });
            string usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (usuario == "")
            {
                pStError = "El usuario esta vacio";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", new object[] { pDataIN });
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Escribir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", new object[] { pDataIN });
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", new object[] { pDataIN });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", new object[] { pDataIN });
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
        #endregion
    }
}
