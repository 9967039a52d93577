// Stand-in for the Kactus application server: a plain WCF service for IKNmChepnWCF, in memory.
// The real server's business logic can't be had; every answer here is computed from the call's inputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmChepnBD.ServiceReference;

namespace KNmChepnWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmChepnWCF : IKNmChepnWCF
    {
        // Tablas por nombre, compartidas por todas las sesiones; la primera columna de una fila es su llave.
        static readonly Dictionary<string, List<object[]>> g_tablas = new Dictionary<string, List<object[]>>();
        static readonly List<string> g_salidas = new List<string>();
        static int g_nSesiones;
        string g_usuario;
        object g_empresa;

        private void Sesion(string pStOperacion)
        {
            Console.WriteLine(pStOperacion + " " + g_usuario);
            if (g_usuario == null)
            {
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
            }
        }

        private static List<object[]> Tabla(string pStNombre)
        {
            List<object[]> l_tabla;
            if (!g_tablas.TryGetValue(pStNombre, out l_tabla))
            {
                l_tabla = new List<object[]>();
                g_tablas[pStNombre] = l_tabla;
            }
            return l_tabla;
        }

        private static int BuscarFila(List<object[]> pTabla, object pLlave)
        {
            return pTabla.FindIndex(l_fila => Equals(l_fila[0], pLlave));
        }

        #region Midas
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion("AS_ApplyUpdates");
            lock (g_tablas)
            {
                Tabla(ProviderName).AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion("AS_GetRecords");
            object[] l_filas;
            lock (g_tablas)
            {
                List<object[]> l_tabla = Tabla(ProviderName);
                l_filas = l_tabla.Take(Count < 0 ? l_tabla.Count : Count).ToArray<object>();
            }
            RecsOut = l_filas.Length;
            return l_filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion("AS_DataRequest");
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion("AS_GetProviderNames");
            lock (g_tablas)
            {
                return g_tablas.Keys.ToArray<object>();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion("AS_GetParams");
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion("AS_RowRequest");
            lock (g_tablas)
            {
                List<object[]> l_tabla = Tabla(ProviderName);
                int l_nFila = BuscarFila(l_tabla, Row);
                return l_nFila < 0 ? null : l_tabla[l_nFila];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion("AS_Execute");
        }
        #endregion

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string l_usuario = pDataIN[0] as string;
            Console.WriteLine("ProgramLogin " + l_usuario);
            pDataOUT = null;
            if (string.IsNullOrEmpty(l_usuario))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            g_usuario = l_usuario;
            pDataOUT = new object[] { l_usuario, Interlocked.Increment(ref g_nSesiones) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion("ActualizarSalidas");
            lock (g_salidas)
            {
                g_salidas.Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion("AsignaEmpresa");
            g_empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion("EjecutarSQL");
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int UpdateNmConch(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Sesion("UpdateNmConch");
            return GuardarNmConch(pDataIn, true, out pDataOut, out pStError);
        }

        public int InsertNmConch(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Sesion("InsertNmConch");
            return GuardarNmConch(pDataIn, false, out pDataOut, out pStError);
        }

        private static int GuardarNmConch(object[] pDataIn, bool pActualizar, out object[] pDataOut, out string pStError)
        {
            pDataOut = null;
            lock (g_tablas)
            {
                List<object[]> l_tabla = Tabla("NmConch");
                int l_nFila = BuscarFila(l_tabla, pDataIn[0]);
                if (pActualizar && l_nFila < 0)
                {
                    pStError = "NmConch " + pDataIn[0] + " no existe";
                    return 1;
                }
                if (!pActualizar && l_nFila >= 0)
                {
                    pStError = "NmConch " + pDataIn[0] + " ya existe";
                    return 1;
                }
                if (pActualizar)
                {
                    l_tabla[l_nFila] = pDataIn;
                }
                else
                {
                    l_tabla.Add(pDataIn);
                }
            }
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
