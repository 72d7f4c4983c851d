/*
 * Checks how KNmTabpg behaves when its server is killed and started again on the same port, or
 * when a Relay drops replies: which calls connect and log in again, which fail as COMException,
 * and that a call whose reply was lost is not sent twice. Each test owns its StandInServer in a
 * using, so that process is killed at the end.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmTabpgBD.Tests
{
    /// <summary>What KNmTabpg does when its server restarts or a reply is lost; each test has a server of its own.</summary>
    public class RecoveryTests
    {
        [Fact]
        public void SomeCallsReconnectAndLogInAgainOthersFail()
        {
            using StandInServer server = new StandInServer();
            KNmTabpg proxy = server.LoggedIn("ana");
            object parameters = 5;
            object ownerData = null;

            // Restart kills the process, clears its lines and starts a new one on the same port;
            // AS_GetRecords is then expected to succeed, with the new server seeing a ProgramLogin
            // for the earlier user.
            server.Restart();
            Assert.Equal(new object[] { "Empleados", "", new object[] { 5 } },
                proxy.AS_GetRecords("Empleados", -1, out _, 0, "", ref parameters, ref ownerData));
            server.WaitFor("ProgramLogin {ana}");

            server.Restart();
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out object output, out _));
            Assert.Equal(new object[] { "SELECT 1" }, output);

            server.Restart();
            COMException lost = Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out _));
            Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
            // The fresh server faults any call before a login, so this empty list shows that the
            // call reached a logged-in session where no provider was used yet.
            Assert.Equal("", proxy.AS_GetProviderNames());

            server.Restart();
            Assert.Throws<COMException>(() => proxy.AS_Execute("Empleados", "", ref parameters, ref ownerData));
        }

        [Fact]
        public void AnUpdateWhoseReplyTimesOutIsReportedAndNotSentAgain()
        {
            using StandInServer server = new StandInServer();
            using Relay relay = new Relay(server.Port);
            KNmTabpg sql = server.LoggedIn("ana", relay.Port), updates = server.LoggedIn("ana", relay.Port);
            foreach (KNmTabpg proxy in new[] { sql, updates })
                ((IContextChannel)typeof(KNmTabpg).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy)).OperationTimeout = TimeSpan.FromSeconds(1);
            relay.LoseReplies();
            Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "INSERT INTO turnos VALUES (1)" }, out _, out _));
            object ownerData = null;
            Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("Turnos", new object[] { 1 }, 0, out _, ref ownerData));
            // The relay passes replies only on connections opened after LoseReplies, so this reply
            // shows the proxy connected anew.
            Assert.Equal(1, sql.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
            // The server prints pDataIN in braces, so exactly one such line means the INSERT ran
            // once and was not sent again.
            Assert.Equal(1, server.Count("EjecutarSQL {INSERT"));
            Assert.Equal(1, server.Count("AS_ApplyUpdates Turnos"));
        }

        [Fact]
        public void ARefusedLoginIsNotRetried()
        {
            using StandInServer server = new StandInServer();
            KNmTabpg proxy = server.LoggedIn("");
            server.Restart();
            object parameters = 5;
            object ownerData = null;
            COMException refused = Assert.Throws<COMException>(() => proxy.AS_GetRecords("Empleados", -1, out _, 0, "", ref parameters, ref ownerData));
            // Expects the text that ProgramLogin returned for the empty user, not the server's
            // Sesión no iniciada fault.
            Assert.Equal("Usuario no válido", refused.Message);
        }

        [Fact]
        public void DisposeClosesALiveChannelAndAbortsAFaultedOne()
        {
            using StandInServer server = new StandInServer();
            KNmTabpg live = server.LoggedIn("ana");
            live.Dispose();
            Assert.Throws<COMException>(() => live.GenerarRMT(new object[] { 1 }));

            KNmTabpg faulted = server.LoggedIn("ana");
            server.Restart();
            // The first call after the restart finds the session closed, the second faults the channel.
            Assert.Throws<COMException>(() => faulted.GenerarRMT(new object[] { 1 }));
            Assert.Throws<COMException>(() => faulted.GenerarRMT(new object[] { 1 }));
            // The test passes only if Dispose does not throw on this faulted channel.
            faulted.Dispose();
        }
    }
}
