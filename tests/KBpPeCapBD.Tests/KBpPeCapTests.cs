using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;
using Servidor = KBpPeCapWCF.KBpPeCapWCF;

namespace KBpPeCapBD.Tests
{
    //Cada prueba abre el servidor stand-in en un puerto libre de loopback y usa KBpPeCap como el cliente Delphi
    public class KBpPeCapTests : IDisposable
    {
        readonly int puerto;
        /// <summary>
        /// Not readonly because ReiniciarServidor replaces it, while puerto stays fixed so the
        /// client's address remains valid.
        /// </summary>
        ServiceHost host;
        readonly KBpPeCap cliente = new KBpPeCap();

        public KBpPeCapTests()
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped at once so
            // the host can bind the same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto);
            cliente.Set_Appserver("localhost:" + puerto, "KBpPeCapWCF");
        }

        public void Dispose()
        {
            cliente.Dispose();
            // Abort drops the host without a graceful close, so open sessions do not hold up
            // teardown.
            host.Abort();
        }

        int Ingresar(string usuario, out object datos, out string error)
        {
            return cliente.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("ana", out datos, out error));
        }

        void Guardar(string proveedor, byte[] paquete)
        {
            object ownerData = null;
            int errores;
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates(proveedor, paquete, 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
        }

        object Leer(string proveedor, object parametros)
        {
            object ownerData = null;
            int registros;
            object paquete = cliente.AS_GetRecords(proveedor, -1, out registros, 0, null, ref parametros, ref ownerData);
            Assert.Equal(1, registros);
            // Callers pass DBNull.Value or an object array, and either way the client is expected
            // to leave an empty string in parametros.
            Assert.Equal("", parametros);
            return paquete;
        }

        void ReiniciarServidor()
        {
            host.Abort();
            host = Servidor.Abrir(puerto);
        }

        [Fact]
        public void Set_Appserver_conecta_y_el_servidor_da_su_fecha()
        {
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramLogin_devuelve_el_codigo_los_datos_y_el_error_del_servidor()
        {
            object datos;
            string error;
            Assert.Equal(1, Ingresar("", out datos, out error));
            Assert.Equal("Debe indicar el usuario", error);

            Assert.Equal(0, Ingresar("ana", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);

            //Una falla de comunicación no se toma como ingreso exitoso
            ReiniciarServidor();
            // After the restart the client's session is gone, and the call must report 1, not the
            // 0 of the login just before.
            Assert.Equal(1, Ingresar("ana", out datos, out error));
        }

        [Fact]
        public void Los_proveedores_guardan_y_devuelven_el_paquete()
        {
            Ingresar();
            Guardar("dspLectura", new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, Leer("dspLectura", DBNull.Value));
            Assert.Equal(new byte[] { 1, 2, 3 }, Leer("dspLectura", new object[] { "p1", 2 }));
            Assert.Contains("dspLectura", (string)cliente.AS_GetProviderNames());
            object ownerData = "dueño";
            Assert.Equal("dueño", cliente.AS_GetParams("dspLectura", ref ownerData));
        }

        [Fact]
        public void AS_ApplyUpdates_devuelve_DBNull_y_AS_Execute_llega_al_proveedor()
        {
            Ingresar();
            Guardar("dspEscritura", new byte[] { 9 });
            object parametros = "p";
            object ownerData = null;
            cliente.AS_Execute("dspEscritura", "UPDATE X", ref parametros, ref ownerData);
            Assert.Equal("UPDATE X", ownerData);
        }

        [Fact]
        public void AS_DataRequest_envia_DBNull_como_vacio_y_AS_RowRequest_llega()
        {
            Ingresar();
            Guardar("dspPeticion", new byte[] { 7 });
            Assert.Equal("", cliente.AS_DataRequest("dspPeticion", DBNull.Value));
            Assert.Equal("a,b", cliente.AS_DataRequest("dspPeticion", new object[] { "a", "b" }));
            object ownerData = null;
            Assert.Equal("fila", cliente.AS_RowRequest("dspPeticion", "fila", 1, ref ownerData));
        }

        [Fact]
        public void Generic_envia_DBNull_como_vacio()
        {
            Ingresar();
            object salida;
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.Equal(2, cliente.Generic(new object[] { "x", 5 }, out salida));
            Assert.Equal(new object[] { "x", 5 }, salida);
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            Ingresar();
            // There is no assertion: the test passes if the call raises nothing.
            cliente.ActualizarSalidas("NOM001");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_las_rutas()
        {
            Ingresar();
            object rutas;
            cliente.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "-p", "ADM", "ana", out rutas);
            Assert.Equal(new object[] { "ADM/ana/NOM001 -p" }, rutas);
        }

        [Fact]
        public void GenerarRMT_devuelve_la_respuesta_del_servidor()
        {
            Ingresar();
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "RMT", 2026 }));
        }

        [Fact]
        public void AsignaEmpresa_llega_al_servidor()
        {
            Ingresar();
            cliente.AsignaEmpresa(new object[] { "EMP01" });
        }

        [Fact]
        public void EjecutarSQL_devuelve_el_resultado()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void Las_fallas_del_servidor_llegan_como_COMException_con_su_mensaje()
        {
            // Before login, VerificarSesion throws a FaultException, and the client must rethrow
            // it as COMException with the same message.
            Assert.Equal("La sesión no ha iniciado: llame primero a ProgramLogin",
                Assert.Throws<COMException>(() => cliente.ActualizarSalidas("NOM001")).Message);
            Ingresar();
            // Leer reaches Paquete, which faults on a provider name that was never stored.
            Assert.Equal("El proveedor dspNoExiste no existe",
                Assert.Throws<COMException>(() => Leer("dspNoExiste", DBNull.Value)).Message);
        }

        [Fact]
        public void Una_sesion_perdida_se_reconecta_con_el_ingreso_guardado()
        {
            Ingresar();
            Guardar("dspReconexion", new byte[] { 4, 5 });

            ReiniciarServidor();
            // The first restart is recovered: the client logs in again with the saved user and
            // reads the packet kept in the shared dictionary.
            Assert.Equal(new byte[] { 4, 5 }, Leer("dspReconexion", DBNull.Value));

            ReiniciarServidor();
            object salida;
            Assert.Contains("El tiempo de inactividad ha sido superado",
                Assert.Throws<COMException>(() => cliente.Generic(DBNull.Value, out salida)).Message);
        }

        [Fact]
        public void Un_reingreso_fallido_termina_en_COMException_con_su_error()
        {
            object datos;
            string error;
            Assert.Equal(1, Ingresar("", out datos, out error));

            ReiniciarServidor();
            // The expected message is the login error, so after the restart the client logs in
            // again with the stored empty user and raises that error; the provider name is never
            // looked up.
            Assert.Equal("Debe indicar el usuario",
                Assert.Throws<COMException>(() => Leer("dspReconexion", DBNull.Value)).Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            // This call opens the channel first, so the Opened check has something to test.
            cliente.BuscarFechaServidor();
            // Reads the private field canal by reflection, so renaming or retyping that field in
            // KBpPeCap breaks this test.
            IClientChannel canal = (IClientChannel)typeof(KBpPeCap).GetField("canal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cliente);
            Assert.Equal(CommunicationState.Opened, canal.State);
            cliente.Dispose();
            Assert.Equal(CommunicationState.Closed, canal.State);
        }
    }
}
