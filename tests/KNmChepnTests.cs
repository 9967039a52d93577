using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using Xunit;

namespace KNmChepnBD.Tests
{
    /// <summary>
    /// Base of every test class here: it receives the class's shared ServidorKactus and connects
    /// clients to its port.
    /// </summary>
    public abstract class PruebaKactus : IClassFixture<ServidorKactus>
    {
        protected readonly ServidorKactus g_servidor;

        protected PruebaKactus(ServidorKactus pServidor)
        {
            g_servidor = pServidor;
        }

        // Como el cliente Delphi: crea KNmChepn, le da el servidor e ingresa.
        protected KNmChepn Conectar()
        {
            KNmChepn l_cliente = new KNmChepn();
            l_cliente.Set_Appserver("127.0.0.1", g_servidor.Puerto);
            object l_dataOut;
            string l_txtError;
            // A failed login fails the test at this point, so callers of Conectar always start
            // with a logged-in session.
            Assert.Equal(0, l_cliente.ProgramLogin(new object[] { "ana", "clave" }, out l_dataOut, out l_txtError));
            return l_cliente;
        }
    }

    public class ConexionTests : PruebaKactus
    {
        public ConexionTests(ServidorKactus pServidor) : base(pServidor) { }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidor_OSuError()
        {
            // Typed as IKNmChepn so the calls go through the interface rather than the class.
            IKNmChepn l_kactus = new KNmChepn();
            l_kactus.Set_Appserver("127.0.0.1", g_servidor.Puerto);
            object l_dataOut;
            string l_txtError;

            Assert.Equal(0, l_kactus.ProgramLogin(new object[] { "ana", "clave" }, out l_dataOut, out l_txtError));
            Assert.Equal("ana", ((object[])l_dataOut)[0]);
            // The stub answers with the user and a session counter; the counter depends on earlier
            // logins, so only the length is checked.
            Assert.Equal(2, ((object[])l_dataOut).Length);
            Assert.Equal("", l_txtError);

            // An empty user makes the stub return 1 with its text, which the client is expected to
            // pass back unchanged.
            Assert.Equal(1, l_kactus.ProgramLogin(new object[] { "", "clave" }, out l_dataOut, out l_txtError));
            Assert.Equal("Falta el usuario", l_txtError);

            // Nothing listens on a port from PuertoLibre once its probe listener stops, so this
            // login cannot connect, and the client is expected to report result 1 and a non-empty
            // message rather than throw.
            l_kactus.Set_Appserver("127.0.0.1", ServidorKactus.PuertoLibre());
            Assert.Equal(1, l_kactus.ProgramLogin(new object[] { "ana", "clave" }, out l_dataOut, out l_txtError));
            Assert.NotEqual("", l_txtError);
        }

        [Fact]
        public void LlamadaAntesDeProgramLogin_LanzaCOMExceptionConLaFallaDelServidor()
        {
            IKNmChepn l_kactus = new KNmChepn();
            l_kactus.Set_Appserver("127.0.0.1", g_servidor.Puerto);

            // The stub's FaultException is expected to come out of the client as a COMException
            // whose message is the fault's reason.
            COMException l_error = Assert.Throws<COMException>(() => l_kactus.BuscarFechaServidor());
            Assert.Equal("La sesion no ha ingresado: llame primero a ProgramLogin", l_error.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmChepn l_cliente = Conectar();
            l_cliente.Dispose();

            COMException l_error = Assert.Throws<COMException>(() => l_cliente.BuscarFechaServidor());
            // After Dispose the closed channel is expected to surface as a COMException whose
            // message names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", l_error.Message);
        }
    }

    public class MidasTests : PruebaKactus
    {
        public MidasTests(ServidorKactus pServidor) : base(pServidor) { }

        [Fact]
        public void ApplyUpdates_GuardaFilasQueGetRecordsRowRequestYGetProviderNamesDevuelven()
        {
            IAppServer l_midas = Conectar();
            object[] l_delta = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            object l_ownerData = null;
            int l_nErrores;

            // The stub returns null here; the client is expected to hand it back as DBNull.Value.
            Assert.Equal(DBNull.Value, l_midas.AS_ApplyUpdates("Empleados", l_delta, -1, out l_nErrores, ref l_ownerData));
            Assert.Equal(0, l_nErrores);

            int l_nRegistros;
            object l_params = new object[] { "p" };
            object l_registros = l_midas.AS_GetRecords("Empleados", -1, out l_nRegistros, 0, "", ref l_params, ref l_ownerData);
            Assert.Equal(2, l_nRegistros);
            // Rows come back in insertion order because the stub appends the delta rows to a list.
            Assert.Equal(l_delta, (object[])l_registros);
            // The stub leaves the Params array it receives unchanged, yet the ref argument is
            // expected back as an empty string.
            Assert.Equal("", l_params);

            Assert.Contains("Empleados", (object[])l_midas.AS_GetProviderNames());
            // AS_RowRequest matches Row against each row's first column, so key 2 gives the second
            // delta row.
            Assert.Equal(l_delta[1], l_midas.AS_RowRequest("Empleados", 2, 0, ref l_ownerData));
        }

        [Fact]
        public void ValoresNulosSeConviertenYLosRefVuelven()
        {
            IAppServer l_midas = Conectar();
            object l_ownerData = "dueño";
            int l_nRegistros;
            object l_params = DBNull.Value;

            // Reading a table never written makes the stub create it empty, so zero rows even with
            // a null CommandText and DBNull params.
            l_midas.AS_GetRecords("Vacia", -1, out l_nRegistros, 0, null, ref l_params, ref l_ownerData);
            Assert.Equal(0, l_nRegistros);
            Assert.Equal("", l_params);
            // The stub echoes Data, so the expected { "" } is what DBNull.Value becomes on its way
            // through the client.
            Assert.Equal(new object[] { "" }, l_midas.AS_DataRequest("Vacia", DBNull.Value));

            // The stub's AS_GetParams returns OwnerData, so the value passed in comes back.
            Assert.Equal("dueño", l_midas.AS_GetParams("Vacia", ref l_ownerData));
            l_params = new object[] { 1, "a" };
            // The stub's AS_Execute does nothing, so both ref values are expected back as they
            // went.
            l_midas.AS_Execute("Vacia", "update", ref l_params, ref l_ownerData);
            Assert.Equal(new object[] { 1, "a" }, l_params);
            Assert.Equal("dueño", l_ownerData);
        }
    }

    public class KactusTests : PruebaKactus
    {
        public KactusTests(ServidorKactus pServidor) : base(pServidor) { }

        [Fact]
        public void LlamadasKactus_DevuelvenLoQueRespondeElServidor()
        {
            IKNmChepn l_kactus = Conectar();
            object l_dataOut;
            string l_txtError;

            // Generic echoes its input and returns its length: 2 for two values.
            Assert.Equal(2, l_kactus.Generic(new object[] { 1, "a" }, out l_dataOut));
            Assert.Equal(new object[] { 1, "a" }, l_dataOut);
            // A result of 1 shows DBNull.Value reached the stub as a one-element array, echoed
            // back as { "" }.
            Assert.Equal(1, l_kactus.Generic(DBNull.Value, out l_dataOut));
            Assert.Equal(new object[] { "" }, l_dataOut);
            // The stub answers with its own clock on the same machine; the one-minute window
            // allows for the call's delay.
            Assert.InRange(l_kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            l_kactus.ActualizarSalidas("NM001");
            l_kactus.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "U", "ana", out l_dataOut);
            Assert.Equal(new object[] { "NM001" }, l_dataOut);
            Assert.Equal(3, l_kactus.GenerarRMT(new object[] { 1, 2, 3 }));
            l_kactus.AsignaEmpresa(new object[] { "EMP1" });
            Assert.Equal(1, l_kactus.EjecutarSQL(new object[] { "select 1" }, out l_dataOut, out l_txtError));
            Assert.Equal(new object[] { "select 1" }, l_dataOut);
            Assert.Equal("", l_txtError);
        }

        [Fact]
        public void NmConch_InsertaYActualiza_OSuErrorSiNoExiste()
        {
            IKNmChepn l_kactus = Conectar();
            object l_dataOut;
            string l_txtError;

            // The stub's NmConch table is keyed by the first value; inserting a key already there
            // would give 1 and "ya existe".
            Assert.Equal(0, l_kactus.InsertNmConch(new object[] { 7, "Quincenal" }, out l_dataOut, out l_txtError));
            Assert.Equal(new object[] { 7, "Quincenal" }, l_dataOut);
            // Update replaces the whole row whose key is 7.
            Assert.Equal(0, l_kactus.UpdateNmConch(new object[] { 7, "Mensual" }, out l_dataOut, out l_txtError));
            Assert.Equal(new object[] { 7, "Mensual" }, l_dataOut);

            // Key 99 was never inserted, so the stub answers 1 with a message naming the key.
            Assert.Equal(1, l_kactus.UpdateNmConch(new object[] { 99, "Mensual" }, out l_dataOut, out l_txtError));
            Assert.Equal("NmConch 99 no existe", l_txtError);
        }
    }

    public class SesionPerdidaTests : PruebaKactus
    {
        public SesionPerdidaTests(ServidorKactus pServidor) : base(pServidor) { }

        [Fact]
        public void TrasPerderLaSesion_ReingresaYRepiteLaLlamada()
        {
            KNmChepn l_cliente = Conectar();
            object l_ownerData = null;
            object l_params = "";
            object l_dataOut;
            string l_txtError;
            int l_nRegistros;

            // The restarted process has no session for this client and empty tables, so the client
            // is expected to log in again and repeat the call, which then finds zero rows.
            g_servidor.Reiniciar();
            l_cliente.AS_GetRecords("Empleados", -1, out l_nRegistros, 0, "", ref l_params, ref l_ownerData);
            Assert.Equal(0, l_nRegistros);

            g_servidor.Reiniciar();
            // The same after a second restart for EjecutarSQL, whose echoed one-value input gives
            // 1.
            Assert.Equal(1, l_cliente.EjecutarSQL(new object[] { "select 1" }, out l_dataOut, out l_txtError));
        }

        [Fact]
        public void TrasPerderLaSesion_GenericAvisaLaInactividad()
        {
            KNmChepn l_cliente = Conectar();
            object l_dataOut;

            g_servidor.Reiniciar();
            // Unlike the calls above, Generic after a restart is expected to throw with the
            // inactivity message.
            COMException l_error = Assert.Throws<COMException>(() => l_cliente.Generic(new object[] { 1 }, out l_dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", l_error.Message);
        }

        [Fact]
        public void SinRespuestaATiempo_NoReenviaApplyUpdatesNiEjecutarSQL()
        {
            KNmChepn l_midas = Conectar();
            KNmChepn l_kactus = Conectar();
            // Reads the private field com as a WCF channel and cuts its call timeout to one
            // second, so calls to the frozen server give up quickly.
            FieldInfo l_com = typeof(KNmChepn).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (KNmChepn l_cliente in new[] { l_midas, l_kactus })
            {
                ((IContextChannel)l_com.GetValue(l_cliente)).OperationTimeout = TimeSpan.FromSeconds(1);
            }
            object l_ownerData = null;
            object l_dataOut;
            string l_txtError;
            int l_nErrores;

            // From here requests reach the frozen server but get no answer, so each call waits out
            // its one-second timeout.
            g_servidor.Pausar();
            try
            {
                // The timeout is expected to reach the caller as a COMException with the
                // inactivity message.
                COMException l_error = Assert.Throws<COMException>(() => l_midas.AS_ApplyUpdates("Pausa", new object[] { new object[] { 1 } }, -1, out l_nErrores, ref l_ownerData));
                Assert.Contains("El tiempo de inactividad ha sido superado", l_error.Message);
                l_error = Assert.Throws<COMException>(() => l_kactus.EjecutarSQL(new object[] { "update" }, out l_dataOut, out l_txtError));
                Assert.Contains("El tiempo de inactividad ha sido superado", l_error.Message);
            }
            finally
            {
                // Restarting replaces the stopped process, so later tests in the class get a
                // working server even when an assertion above fails.
                g_servidor.Reiniciar();
            }
        }

        [Fact]
        public void TrasPerderLaSesion_SiElReingresoFallaLanzaSuError()
        {
            KNmChepn l_cliente = Conectar();
            object l_dataOut;
            string l_txtError;
            // After this failed login, the login the client repeats after the restart is expected
            // to fail too, its "Falta el usuario" text becoming the COMException message.
            Assert.Equal(1, l_cliente.ProgramLogin(new object[] { "", "clave" }, out l_dataOut, out l_txtError));

            g_servidor.Reiniciar();
            COMException l_error = Assert.Throws<COMException>(() => l_cliente.AS_GetProviderNames());
            Assert.Equal("Falta el usuario", l_error.Message);
        }
    }
}
