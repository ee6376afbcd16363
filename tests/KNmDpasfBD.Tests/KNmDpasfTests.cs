/*
 * Runs the KNmDpasf gateway against the stub WCF server hosted in-process on a free loopback port.
 * xUnit makes a new instance per test, so the constructor and Dispose give each test its own host
 * and gateway. ReabrirServidor replaces the host on the same port, which drops the server sessions
 * but not the stub's static stores. Server faults are expected to reach the tests as COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDpasfBD;
using Xunit;

namespace KNmDpasfBD.Tests
{
    public class KNmDpasfTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmDpasf gateway = new KNmDpasf();

        public KNmDpasfTests()
        {
            // Port 0 lets the OS pick a free port, which is released at once so the host can bind
            // it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmDpasfWCF.KNmDpasfWCF.CrearHost(puerto);
            host.Open();
            // Only sets the address; tests must call Ingresar before any call other than
            // ProgramLogin, or the stub faults.
            gateway.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Dispose_CierraElCanal disposes the gateway first, so a second Dispose must be
            // harmless.
            gateway.Dispose();
            host.Close();
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        [Fact]
        public void ProgramLogin_IngresaYRechazaUsuarioVacio()
        {
            object datos;
            string error;
            Assert.Equal(1, gateway.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Contains("Usuario vacío", error);
            Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.True((DateTime.Now - gateway.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
            // After the host is replaced, ProgramLogin is expected to return 1, not throw.
            ReabrirServidor();
            Assert.Equal(1, gateway.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        [Fact]
        public void LlamadasDelProveedor_ConviertenDBNullYNulos()
        {
            Ingresar();
            object ownerData = null;
            object parametros = DBNull.Value;
            int errores, leidos;
            // The stub returns null, which the gateway is expected to give back as DBNull.Value.
            Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("dspProveedor", new object[] { "a", "b", "c" }, -1, out errores, ref ownerData));
            Assert.Equal(0, errores);
            // In the stub RecsOut = Math.Min(2, 3) = 2, hence {"a", "b"}; the stub leaves Params
            // as sent, so the "" found in parametros afterwards comes from the gateway's handling
            // of DBNull.Value.
            Assert.Equal(new object[] { "a", "b" }, gateway.AS_GetRecords("dspProveedor", 2, out leidos, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, leidos);
            Assert.Equal("", parametros);
            Assert.Contains("dspProveedor", (object[])gateway.AS_GetProviderNames());
            object valores = new object[] { 7, "x" };
            gateway.AS_Execute("dspProveedor", "update", ref valores, ref ownerData);
            Assert.Equal(new object[] { 7, "x" }, gateway.AS_GetParams("dspProveedor", ref ownerData));
            Assert.Equal("fila", gateway.AS_RowRequest("dspProveedor", "fila", 1, ref ownerData));
            // The stub echoes Data, so {""} is the gateway's rendering of DBNull.Value, as with
            // Generic below.
            Assert.Equal(new object[] { "" }, gateway.AS_DataRequest("dspProveedor", DBNull.Value));
        }

        [Fact]
        public void LlamadasDelGateway_PasanAlServidor()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, gateway.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.Equal(0, gateway.Generic(new object[] { 1, "dos" }, out salida));
            Assert.Equal(new object[] { 1, "dos" }, salida);
            // BuscarPathProgramaArreglo prefixes each name with the session's company and a
            // backslash, giving "EMP01\NM001".
            gateway.AsignaEmpresa(new object[] { "EMP01" });
            gateway.ActualizarSalidas("NM001");
            gateway.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "EMP01\\NM001" }, salida);
            Assert.Equal(2, gateway.GenerarRMT(new object[] { "a", "b" }));
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(1, gateway.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void SesionCaida_IngresaDeNuevoYRepite()
        {
            Ingresar();
            object ownerData = null;
            object parametros = DBNull.Value;
            object salida;
            string error;
            int errores, leidos;
            // A non-array Delta is stored as one row in the static store, which outlives the
            // restarts below.
            gateway.AS_ApplyUpdates("dspReingreso", "fila", -1, out errores, ref ownerData);
            ReabrirServidor();
            Assert.Equal(new object[] { "fila" }, gateway.AS_GetRecords("dspReingreso", -1, out leidos, 0, "", ref parametros, ref ownerData));
            ReabrirServidor();
            // After a restart AS_ApplyUpdates is expected to throw once, unlike the read above;
            // the next read shows "otra" was not stored.
            Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("dspReingreso", "otra", -1, out errores, ref ownerData));
            Assert.Equal(new object[] { "fila" }, gateway.AS_GetRecords("dspReingreso", -1, out leidos, 0, "", ref parametros, ref ownerData));
            ReabrirServidor();
            // EjecutarSQL likewise throws once after a restart and works on the next call.
            Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
        }

        private void ReabrirServidor()
        {
            host.Close();
            host = KNmDpasfWCF.KNmDpasfWCF.CrearHost(puerto);
            host.Open();
        }

        [Fact]
        public void FallasDelServidor_LleganComoCOMException()
        {
            object salida;
            // The stub's not-logged-in fault names ProgramLogin; its text reaches the client only
            // because the service includes exception detail in faults.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => gateway.Generic(DBNull.Value, out salida)).Message);
            Ingresar();
            object ownerData = null;
            object parametros = DBNull.Value;
            int leidos;
            // The static store is shared by all tests in the run, so dspNoExiste must never be
            // applied anywhere for this fault to occur.
            Assert.Contains("dspNoExiste", Assert.Throws<COMException>(() => gateway.AS_GetRecords("dspNoExiste", -1, out leidos, 0, "", ref parametros, ref ownerData)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar();
            gateway.Dispose();
            Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
        }
    }
}
