/*
 * Tests for logging on to a StandInServer and for the tools that check server addresses.
 * AuthenticationService returns a session id, and SessionExceptionInformation.IsValidSessionId
 * decides whether it is a real session. Logon is tried by user and password, through the legacy
 * call when authenticate is off in the catalog, and as a Windows logon. ServerUrlUtility
 * normalizes and tests addresses, and ServerInfoAgent reads the server's name, namespace, version
 * and cache support.
 */
using System.Collections.Generic;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;
using Xunit;

namespace GeniusExcel.Tests
{
    public class LogOnTests
    {
        [Fact]
        public void UserAndPasswordWithSystemInfoGiveASession()
        {
            using (StandInServer stand = new StandInServer())
            {
                // The last argument is false for a logon by user and password; the Windows logon
                // below passes true with null credentials.
                string sessionId = new AuthenticationService(stand.Url, "demo", "demo-password", false).GetSessionId();
                Assert.True(SessionExceptionInformation.IsValidSessionId(sessionId));

                // A wrong password returns a string that fails IsValidSessionId; no exception is
                // thrown.
                string refused = new AuthenticationService(stand.Url, "demo", "wrong", false).GetSessionId();
                Assert.False(SessionExceptionInformation.IsValidSessionId(refused));
            }
        }

        [Fact]
        public void LegacyLogOnWhenAuthenticateFails()
        {
            // With authenticate set to false in the catalog, logon goes through the legacy call,
            // which still tells a right password from a wrong one.
            using (StandInServer stand = new StandInServer(c => c.SetAttributeValue("authenticate", "false")))
            {
                Assert.True(SessionExceptionInformation.IsValidSessionId(new AuthenticationService(stand.Url, "demo", "demo-password", false).GetSessionId()));
                Assert.False(SessionExceptionInformation.IsValidSessionId(new AuthenticationService(stand.Url, "demo", "wrong", false).GetSessionId()));
            }
        }

        [Fact]
        public void WindowsLogOn()
        {
            using (StandInServer stand = new StandInServer())
            {
                Assert.True(SessionExceptionInformation.IsValidSessionId(new AuthenticationService(stand.Url, null, null, true).GetSessionId()));

                // Windows logon must also succeed when the catalog sets windowsLogOn to legacy.
                stand.EditCatalog(c => c.SetAttributeValue("windowsLogOn", "legacy"));
                Assert.True(SessionExceptionInformation.IsValidSessionId(new AuthenticationService(stand.Url, null, null, true).GetSessionId()));
            }
        }
    }

    public class AddressToolTests
    {
        [Fact]
        public void ProcessUrlAndConnectionChecks()
        {
            using (StandInServer stand = new StandInServer())
            {
                // The base address, the base plus "webservices", and the full service URL all
                // normalize to stand.Url.
                Assert.Equal(stand.Url, ServerUrlUtility.ProcessUrl(stand.Server.Url));
                Assert.Equal(stand.Url, ServerUrlUtility.ProcessUrl(stand.Server.Url + "webservices"));
                Assert.Equal(stand.Url, ServerUrlUtility.ProcessUrl(stand.Url));
                // A base address where nothing answers normalizes to an empty string.
                Assert.Equal("", ServerUrlUtility.ProcessUrl(StandInServer.ClosedUrl().Replace("webservices/excelservice.asmx", "")));

                Assert.True(ServerUrlUtility.IsValidGeniusExcelUrl(stand.Url));
                // A metadata.asmx address on the same server is also accepted.
                Assert.True(ServerUrlUtility.IsValidGeniusExcelUrl(stand.Server.Url + "webservices/metadata.asmx"));
                Assert.False(ServerUrlUtility.IsValidGeniusExcelUrl(StandInServer.ClosedUrl()));
                // TestConnection returns text starting with "Test of Server: " and the server
                // name, or "There was an error:" when nothing answers.
                Assert.StartsWith("Test of Server: Genius Test Server", ServerUrlUtility.TestConnection(stand.Url));
                Assert.StartsWith("There was an error:", ServerUrlUtility.TestConnection(StandInServer.ClosedUrl()));
            }
        }

        [Fact]
        public void ServerInfoIsReadFromTheServer()
        {
            using (StandInServer stand = new StandInServer())
            {
                ServerInfo info = ServerInfoAgent.GetServerInfo(stand.Url);
                Assert.True(info.Valid);
                Assert.Equal("Genius Test Server", info.Name);
                Assert.Equal(stand.Namespace, info.Namespace);
                Assert.Equal("Stand-in Genius server", info.Description);
                Assert.Equal("2.1.0", info.Version);
                Assert.True(info.SupportsCache);

                // SupportsCache follows the catalog's supportsCache attribute.
                stand.EditCatalog(c => c.SetAttributeValue("supportsCache", "false"));
                Assert.False(ServerInfoAgent.GetServerInfo(stand.Url).SupportsCache);

                // An address where nothing answers gives Valid false and a non-empty ErrorMessage
                // rather than an exception.
                ServerInfo closed = ServerInfoAgent.GetServerInfo(StandInServer.ClosedUrl());
                Assert.False(closed.Valid);
                Assert.False(string.IsNullOrEmpty(closed.ErrorMessage));
            }
        }
    }
}
