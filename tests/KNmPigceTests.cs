/*
 * Runs the KNmPigce client against a KNmPigceService host on the loopback interface and checks
 * what each call sends and what comes back: results, out and ref values, DBNull and null
 * conversions, server faults as COMException, and how a client behaves after its session is lost.
 * KNmPigceTests shares one StandIn through IClassFixture, so all its tests use one host, but each
 * client opens its own session, and on the service the login state and the list of named providers
 * belong to that session. ReconnectTests builds a fresh StandIn for each test, so its Restart
 * calls only drop its own sessions.
 */
namespace KNmPigceBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Xunit;

    /// <summary>
    /// Hosts the stand-in application server of stubs/AppServer on a free port of this machine.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// The only credentials that the host accepts. Connect with any other password gets result
        /// 1.
        /// </summary>
        public const string User = "ana";
        public const string Password = "secreto";

        /// <summary>
        /// Stays fixed for the life of the fixture, so that Restart reopens on the same port and
        /// clients already set to it reach the new host.
        /// </summary>
        public readonly int Port;
        public ServiceHost Host;

        public StandIn()
        {
            // Port 0 lets the system pick a free port. The listener is stopped before the host
            // opens so that the host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Open also stores User and Password in static fields of KNmPigceService, so every
            // host in the process checks the same pair; each StandIn passes the same constants.
            Host = AppServer.KNmPigceService.Open(Port, User, Password);
        }

        /// <summary>
        /// Closes the host and opens a new one on the same port, so every session is lost.
        /// </summary>
        public void Restart()
        {
            // Closing the host ends every open session. Sessions on the new host start logged out,
            // so a client must log in again before most calls succeed.
            Host.Close();
            Host = AppServer.KNmPigceService.Open(Port, User, Password);
        }

        /// <summary>
        /// Returns the client even when the login fails, so that a test can read result and error
        /// and still keep the client, as FailedReplayRaisesTheServerText does.
        /// </summary>
        public KNmPigce Connect(string password, out int result, out object dataOut, out string error)
        {
            KNmPigce server = new KNmPigce();
            server.Set_Appserver("localhost", Port.ToString());
            result = server.ProgramLogin(new object[] { User, password }, out dataOut, out error);
            return server;
        }

        public KNmPigce Login()
        {
            int result;
            object dataOut;
            string error;
            // The result is discarded, so callers assume the constants log in.
            return Connect(Password, out result, out dataOut, out error);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class KNmPigceTests : IClassFixture<StandIn>
    {
        private readonly StandIn standIn;

        public KNmPigceTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void CallBeforeSetAppserverRaisesComException()
        {
            KNmPigce server = new KNmPigce();
            // No Set_Appserver call was made, so the client has nothing to connect to, and the
            // call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => server.AS_GetProviderNames());
        }

        [Fact]
        public void ProgramLoginAcceptsTheRightPasswordOnly()
        {
            int result;
            object dataOut;
            string error;
            standIn.Connect(StandIn.Password, out result, out dataOut, out error).Dispose();
            Assert.Equal(0, result);
            // On success the service sends back a one-element array that holds the user name.
            Assert.Equal(new object[] { StandIn.User }, (object[])dataOut);

            standIn.Connect("mala", out result, out dataOut, out error).Dispose();
            Assert.Equal(1, result);
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void GenericReturnsTheArrayAndSendsDBNullAsEmptyString()
        {
            using (KNmPigce server = standIn.Login())
            {
                object dataOut;
                Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out dataOut));
                Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);

                // The service answers with the length and echoes the array. Getting 1 and { "" }
                // means that DBNull is expected to reach the server as a one-element array holding
                // an empty string.
                Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerDate()
        {
            using (KNmPigce server = standIn.Login())
            {
                // The server and the test run on one machine, so a minute either way allows for
                // call time and slow runs.
                Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ProgramCallsCarryWhatWasSent()
        {
            using (KNmPigce server = standIn.Login())
            {
                Assert.Equal(3, server.GenerarRMT(new object[] { "01", "02", "03" }));

                object dataOut;
                server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "ana", out dataOut);
                // The service joins each program with the three strings, for example "NM001"
                // becomes "NM001|p|A|ana".
                Assert.Equal(new object[] { "NM001|p|A|ana", "NM002|p|A|ana" }, (object[])dataOut);
            }
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaNeedTheLogin()
        {
            KNmPigce server = new KNmPigce();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            // Without a login the service throws FaultException("Sesión no iniciada"), which is
            // expected to come back as a COMException with the same message.
            COMException ex = Assert.Throws<COMException>(() => server.ActualizarSalidas("NM001"));
            Assert.Equal("Sesión no iniciada", ex.Message);
            ex = Assert.Throws<COMException>(() => server.AsignaEmpresa(new object[] { "01" }));
            Assert.Equal("Sesión no iniciada", ex.Message);

            object dataOut;
            string error;
            server.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error);
            server.ActualizarSalidas("NM001");
            server.AsignaEmpresa(new object[] { "01" });
            server.Dispose();
        }

        [Fact]
        public void EjecutarSQLReturnsTheDataAndCount()
        {
            using (KNmPigce server = standIn.Login())
            {
                object dataOut;
                string error;
                Assert.Equal(2, server.EjecutarSQL(new object[] { "UPDATE t SET a = :a", "1" }, out dataOut, out error));
                Assert.Equal(new object[] { "UPDATE t SET a = :a", "1" }, (object[])dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void GetRecordsSendsCommandAndParamsAndClearsParams()
        {
            using (KNmPigce server = standIn.Login())
            {
                int recsOut;
                object parameters = new object[] { "1001", 5 };
                object ownerData = "";
                // The service answers ProviderName|CommandText|joined Params and sets RecsOut to
                // Count, so 10 comes back. It leaves Params as it was, so the "" checked below is
                // expected from the client side.
                object result = server.AS_GetRecords("dsp", 10, out recsOut, 0, "SELECT * FROM t WHERE a = :a AND b = :b", ref parameters, ref ownerData);
                Assert.Equal("dsp|SELECT * FROM t WHERE a = :a AND b = :b|1001,5", result);
                Assert.Equal(10, recsOut);
                Assert.Equal("", parameters);

                parameters = DBNull.Value;
                // A null CommandText concatenates as empty text, and the joined Params are empty,
                // so the reply is "dsp||".
                Assert.Equal("dsp||", server.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            }
        }

        [Fact]
        public void ApplyUpdatesTurnsNullIntoDBNull()
        {
            using (KNmPigce server = standIn.Login())
            {
                int errorCount;
                object ownerData = "";
                // The service returns null for AS_ApplyUpdates, and the client is expected to hand
                // it on as DBNull.Value.
                Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
            }
        }

        [Fact]
        public void ProviderCallsAnswerThroughTheServer()
        {
            using (KNmPigce server = standIn.Login())
            {
                object ownerData = "";
                // The service records each provider name the first time the session uses it. The
                // second dspA call adds nothing, so the list ends as dspA, dspB, dspC in that
                // order.
                Assert.Equal("dspA|1,x", server.AS_DataRequest("dspA", new object[] { 1, "x" }));
                Assert.Equal("dspA|", server.AS_DataRequest("dspA", DBNull.Value));
                Assert.Equal("dspB", server.AS_GetParams("dspB", ref ownerData));
                Assert.Equal("fila", server.AS_RowRequest("dspC", "fila", 1, ref ownerData));
                Assert.Equal("dspA,dspB,dspC", server.AS_GetProviderNames());

                object parameters = "";
                // AS_Execute on the service replaces Params with CommandText, and the new value is
                // expected back through the ref argument.
                server.AS_Execute("dspA", "DELETE FROM t", ref parameters, ref ownerData);
                Assert.Equal("DELETE FROM t", parameters);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmPigce server = standIn.Login();
            server.Dispose();
            object dataOut;
            // After Dispose the channel is closed, so any later call is expected to fail as a
            // COMException.
            Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
        }
    }

    public class ReconnectTests : IDisposable
    {
        /// <summary>
        /// A new StandIn for each test, because every test here restarts the host.
        /// </summary>
        private readonly StandIn standIn = new StandIn();

        public void Dispose()
        {
            standIn.Dispose();
        }

        [Fact]
        public void LostSessionIsRebuiltAndLoginReplayed()
        {
            KNmPigce records = standIn.Login();
            KNmPigce login = standIn.Login();
            // Both sessions are lost here. Neither client has logged in on the new host.
            standIn.Restart();

            int recsOut;
            object parameters = new object[] { "1" };
            object ownerData = "";
            // The reply "dsp|q|1" comes from the new host, so the test expects the client to
            // rebuild its channel and log in again with the credentials it last sent before it
            // repeats the read.
            Assert.Equal("dsp|q|1", records.AS_GetRecords("dsp", 1, out recsOut, 0, "q", ref parameters, ref ownerData));

            object dataOut;
            string error;
            Assert.Equal(1, login.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error));
        }

        /// <summary>
        /// Under Mono a lost session shows up as a timeout, after which the server may already have
        /// run a write: it is not sent again, but the next call runs on the rebuilt channel.
        /// </summary>
        [Fact]
        public void WriteThatTimedOutIsNotSentAgain()
        {
            KNmPigce sql = standIn.Login();
            KNmPigce updates = standIn.Login();
            standIn.Restart();

            object dataOut;
            string error;
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "q" }, out dataOut, out error)).Message);
            // This call succeeds only on a logged-in session, because otherwise the service would
            // fault with "Sesión no iniciada". The 1 is the length of the one-element array.
            Assert.Equal(1, sql.EjecutarSQL(new object[] { "q" }, out dataOut, out error));

            int errorCount;
            object ownerData = "";
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData)).Message);
            // The second call runs on the rebuilt session, and its null reply again comes back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, updates.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData));
        }

        [Fact]
        public void FailedReplayRaisesTheServerText()
        {
            int result;
            object dataOut;
            string error;
            // This login was refused, but the client still holds the wrong password, and after the
            // restart it logs in again with that password.
            KNmPigce server = standIn.Connect("mala", out result, out dataOut, out error);
            standIn.Restart();

            int recsOut;
            object parameters = new object[] { "1" };
            object ownerData = "";
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetRecords("dsp", 1, out recsOut, 0, "q", ref parameters, ref ownerData));
            // The refused login is expected to surface as a COMException that carries the server's
            // own error text.
            Assert.Equal("Usuario o clave no válidos", ex.Message);
        }
    }
}
