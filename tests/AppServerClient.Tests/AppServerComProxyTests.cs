using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace AppServerClient.Tests
{
    /// <summary>
    /// Drives AppServerComProxy as a COM client does, against the stand-in server opened on a free
    /// loopback port for each test.
    /// </summary>
    public class AppServerComProxyTests : IDisposable
    {
        /// <summary>
        /// Text the tests expect in the exception message when a lost session surfaces as a
        /// timeout.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado";
        private readonly int port;
        private ServiceHost host;
        private readonly AppServerComProxy proxy = new AppServerComProxy();
        /// <summary>
        /// Targets for out and ref arguments, shared by the helpers: count takes ErrorCount or
        /// RecsOut, and owner goes in as OwnerData.
        /// </summary>
        private object dataOut;
        private string error;
        private object owner;
        private int count;

        public AppServerComProxyTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the host can
            // bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port);
            proxy.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Closes the host and opens a new one on the same port, so the proxy's session is lost.
        /// </summary>
        private void Restart()
        {
            host.Close();
            host = AppServerService.Open(port);
        }

        private void Login()
        {
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
        }

        private object Apply(string provider, object delta)
        {
            return proxy.AS_ApplyUpdates(provider, delta, 0, out count, ref owner);
        }

        private object Records(string provider)
        {
            object parameters = DBNull.Value;
            return proxy.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref owner);
        }

        /// <summary>
        /// What the stand-in server prints while the action runs.
        /// </summary>
        private static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void ProgramLogin_ReturnsTheLoggedInUser()
        {
            Login();
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void AS_ApplyUpdates_ThenAS_GetRecords_ReadsTheDeltaBack()
        {
            Login();
            Assert.Same(DBNull.Value, Apply("RoundTrip", "row 1"));
            Assert.Equal(0, count);
            Assert.Equal("row 1", Records("RoundTrip"));
            Assert.Equal(1, count);
        }

        [Fact]
        public void AS_DataRequest_SendsTheItems_AndDBNullAsOneEmptyItem()
        {
            Login();
            Assert.Equal("a,b", proxy.AS_DataRequest("Data", new object[] { "a", "b" }));
            Assert.Equal("", proxy.AS_DataRequest("Data", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames_ListsAStoredProvider()
        {
            Login();
            Apply("Names", "row");
            // Contains rather than Equal, since the static provider table also holds names that
            // other tests stored.
            Assert.Contains("Names", ((string)proxy.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_Execute_ThenAS_GetParams_ReadsTheParamsBack()
        {
            Login();
            object parameters = "p1";
            proxy.AS_Execute("Execute", "update", ref parameters, ref owner);
            Assert.Equal("p1", proxy.AS_GetParams("Execute", ref owner));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRow()
        {
            Login();
            Assert.Equal("row 7", proxy.AS_RowRequest("Rows", "row 7", 0, ref owner));
        }

        [Fact]
        public void Generic_ReturnsTheItemsAndTheirCount()
        {
            Login();
            Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerTime()
        {
            Login();
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresa_AndActualizarSalidas_ReachTheSession()
        {
            Login();
            string printed = Printed(() =>
            {
                proxy.AsignaEmpresa(new object[] { "C01" });
                proxy.ActualizarSalidas("PRG1");
            });
            // Both values show on the ActualizarSalidas line only if both calls reached the same
            // per-session instance. That instance sets each field before logging.
            Assert.Contains("company=C01 program=PRG1] ActualizarSalidas", printed);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsAPathForEachProgram()
        {
            Login();
            proxy.BuscarPathProgramaArreglo(new object[] { "nomina", "rh" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe", "rh.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServerResult()
        {
            Login();
            Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheResultAndAnEmptyError()
        {
            Login();
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            new AppServerComProxy().Dispose();
            Login();
            proxy.Dispose();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void LostSession_RetryingCallsReconnectAndReplayTheLogin()
        {
            Login();
            Apply("Reconnect", "row 1");
            Restart();
            // The new session has no login, so this read succeeds only if the proxy reconnects and
            // logs in again. The row survives because the provider table is static.
            Assert.Equal("row 1", Records("Reconnect"));
        }

        /// <summary>
        /// Under Mono a lost session shows as a timeout, and a write may already be applied by then.
        /// </summary>
        [Fact]
        public void LostSession_TimedOutWritesAreReportedNotResent()
        {
            Login();
            Restart();
            // A write that times out is expected to raise the inactivity message rather than be
            // sent again.
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => Apply("Once", "row 1")).Message);
            // The test points the proxy at the server again before the next login instead of
            // reusing the lost channel.
            proxy.Set_Appserver("localhost", port.ToString());
            Login();
            Restart();
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "insert 1" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void LostSession_ReplayedLoginThatFails_RaisesTheServerError()
        {
            Login();
            // This login, with an empty user, is refused with code 1 and fills error. After the
            // restart, the replayed login is expected to be this refused one, so its text becomes
            // the exception message.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
            Restart();
            COMException ex = Assert.Throws<COMException>(() => Records("Replay"));
            Assert.Equal(error, ex.Message);
        }

        /// <summary>
        /// Under Mono the lost channel throws IOException after its first TimeoutException, so a
        /// retrying call made after these does not reconnect here.
        /// </summary>
        [Fact]
        public void LostSession_CallsThatNeverReconnectRaiseComException()
        {
            Login();
            Restart();
            object parameters = "p";
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => proxy.AS_Execute("NoRetry", "", ref parameters, ref owner)).Message);
            // After the timeout, the next call is still expected to raise COMException even though
            // it is of a retrying kind.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void ServerFaults_RaiseTheServerMessage()
        {
            Assert.Equal("A login is needed: call ProgramLogin first", Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[0])).Message);
            Login();
            Assert.Contains("Unknown", Assert.Throws<COMException>(() => Records("Unknown")).Message);
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsAnArray_AndClearsThem()
        {
            Login();
            Apply("Params", "row");
            object[][] cases = { new object[] { DBNull.Value, "{\"\"}" }, new object[] { 5, "{5}" }, new object[] { new object[] { 1, "a" }, "{1, \"a\"}" } };
            foreach (object[] sent in cases)
            {
                object parameters = sent[0];
                string printed = Printed(() => proxy.AS_GetRecords("Params", -1, out count, 0, null, ref parameters, ref owner));
                Assert.Contains("\"\", " + sent[1] + ", ", printed);
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void NonArrayInput_RaisesInvalidCastOutsideTheTry_AndComExceptionInside()
        {
            Login();
            // A string where an array belongs is expected to surface as InvalidCastException from
            // AS_DataRequest and Generic, but as COMException from GenerarRMT and ProgramLogin.
            Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("Casts", "text"));
            Assert.Throws<InvalidCastException>(() => proxy.Generic("text", out dataOut));
            Assert.Throws<COMException>(() => proxy.GenerarRMT("text"));
            Assert.Throws<COMException>(() => proxy.ProgramLogin("text", out dataOut, out error));
        }
    }
}
