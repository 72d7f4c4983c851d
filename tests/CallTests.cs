using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmTabpgBD.Tests
{
    /// <summary>Each call of KNmTabpg against one running stand-in server.</summary>
    public class CallTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// xUnit builds one StandInServer for the class and gives the same instance to every test,
        /// so all tests here share one server process.
        /// </summary>
        private readonly StandInServer server;

        public CallTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLoginAcceptsRefusesAndReportsAMissingServer()
        {
            IProxyService service = new KNmTabpg();
            service.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, service.ProgramLogin(new object[] { "ana" }, out object output, out string error));
            Assert.Equal(new object[] { "ana" }, output);
            Assert.Equal("", error);

            Assert.Equal(1, service.ProgramLogin(new object[] { "" }, out _, out error));
            Assert.Equal("Usuario no válido", error);

            // FreePort returns a port that was just released, so nothing listens there;
            // ProgramLogin is still expected to return 0, with output 0, and to report the failure
            // only in the error text.
            service.Set_Appserver("localhost", StandInServer.FreePort().ToString());
            Assert.Equal(0, service.ProgramLogin(new object[] { "ana" }, out output, out error));
            Assert.Equal(0, output);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void AS_GetRecordsNormalisesItsArguments()
        {
            Midas.IAppServer appServer = server.LoggedIn("ana");
            object parameters = 5;
            object ownerData = null;
            // The scalar 5 is expected to reach the server as the one-element array {5}, which the
            // server echoes with RecsOut = Params.Length = 1; the ref parameters are expected to
            // come back as "".
            object records = appServer.AS_GetRecords("Empleados", -1, out int recsOut, 0, "SELECT 1", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "Empleados", "SELECT 1", new object[] { 5 } }, records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);

            parameters = DBNull.Value;
            // DBNull parameters are expected to travel as {""} and a null command text as "", as
            // the echoed reply shows.
            records = appServer.AS_GetRecords("Empleados", -1, out _, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { "Empleados", "", new object[] { "" } }, records);

            parameters = new object[] { 1, "b" };
            records = appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, "SELECT 2", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "Empleados", "SELECT 2", new object[] { 1, "b" } }, records);
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdatesTurnsANullAnswerIntoDBNull()
        {
            Midas.IAppServer appServer = server.LoggedIn("ana");
            object ownerData = "propio";
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Empleados", new object[] { 1 }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void TheOtherProviderCallsReachTheServer()
        {
            Midas.IAppServer appServer = server.LoggedIn("ana");
            Assert.Equal(new object[] { "Cargos", new object[] { "" } }, appServer.AS_DataRequest("Cargos", DBNull.Value));
            object ownerData = "propio";
            Assert.Equal(new object[] { "Areas", "propio" }, appServer.AS_GetParams("Areas", ref ownerData));
            Assert.Equal(new object[] { "Sedes", 7, 2, "propio" }, appServer.AS_RowRequest("Sedes", 7, 2, ref ownerData));
            object parameters = "x";
            appServer.AS_Execute("Turnos", "DELETE FROM turnos WHERE id = :id", ref parameters, ref ownerData);
            // AS_Execute returns nothing, so the printed line is the check; it shows Params as the
            // plain x, not {x}, because the server's AS_Execute takes object, not object[].
            server.WaitFor("AS_Execute Turnos DELETE FROM turnos WHERE id = :id x propio");
            // The server keeps provider names per session, in order of first use, so Empleados
            // from other tests must not appear here.
            Assert.Equal("Cargos,Areas,Sedes,Turnos", appServer.AS_GetProviderNames());
        }

        [Fact]
        public void TheProgramCallsReachTheServer()
        {
            IProxyService service = server.LoggedIn("ana");
            // The server returns pDataIN.Length, so 1 shows that DBNull was sent as {""}.
            Assert.Equal(1, service.Generic(DBNull.Value, out object output));
            Assert.Equal(new object[] { "" }, output);

            Assert.InRange(service.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            service.ActualizarSalidas("PRG01");
            server.WaitFor("ActualizarSalidas PRG01");

            service.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "A", "ana", out output);
            Assert.Equal(new object[] { "PRG01", "p", "A", "ana" }, output);

            Assert.Equal(2, service.GenerarRMT(new object[] { "RMT", 3 }));

            service.AsignaEmpresa(new object[] { "EMP9" });
            server.WaitFor("AsignaEmpresa {EMP9}");

            Assert.Equal(2, service.EjecutarSQL(new object[] { "SELECT nombre FROM empleados WHERE id = :id", 5 }, out output, out string error));
            Assert.Equal(new object[] { "SELECT nombre FROM empleados WHERE id = :id", 5 }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMException()
        {
            KNmTabpg proxy = new KNmTabpg();
            proxy.Set_Appserver("localhost", server.Port);
            // This proxy never logged in, so the server throws FaultException("Sesión no
            // iniciada"), and the same text is expected on a COMException.
            COMException fault = Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out _));
            Assert.Equal("Sesión no iniciada", fault.Message);
        }
    }
}
