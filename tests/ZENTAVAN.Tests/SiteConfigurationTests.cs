/*
 * Tests how SiteConfigurationManager reads ZENTAVAN_SharePointSites.config, and which
 * Authorization header SPWeb sends for each access type. Each test gets a fresh temporary
 * directory as the process's working directory, which is where the tests write that file. Each
 * test also gets a HttpListener on a free port that records every request's Authorization header.
 * The listener answers a request without one with 401 and a Basic challenge. Because the working
 * directory is process-wide, these tests rely on the assembly setting in ViewWebPartTests that
 * runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using Xunit;
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;
using ZENTAVAN.TELSAREX.SharePoint.REST.Utils;

namespace ZENTAVAN.Tests
{
    /// <summary>
    /// The site settings file in a working directory of the test's own, and what each access type
    /// sends to a listener that asks for Basic sign-in where a request carries none.
    /// </summary>
    public class SiteConfigurationTests : IDisposable
    {
        private readonly string _previousDirectory = Environment.CurrentDirectory;
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _authorizations = new List<string>();
        private readonly string _url = "http://127.0.0.1:" + SharePointRestTests.FreePort() + "/sites/probe";

        public SiteConfigurationTests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            _listener.Prefixes.Add(_url + "/");
            _listener.Start();
            // Only the first request is awaited here; Answer queues the next one before handling
            // the current one.
            _listener.BeginGetContext(Answer, null);
        }

        public void Dispose()
        {
            _listener.Close();
            Environment.CurrentDirectory = _previousDirectory;
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                // Once Dispose closes the listener, EndGetContext or BeginGetContext throws and
                // the chain of callbacks ends.
                _listener.BeginGetContext(Answer, null);
            }
            catch (Exception)
            {
                return;
            }
            string authorization = context.Request.Headers["Authorization"];
            // Callbacks run on thread-pool threads while the test reads this list, hence the lock.
            lock (_authorizations)
            {
                _authorizations.Add(authorization);
            }
            if (authorization == null)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"probe\"");
            }
            // The same body also goes out with a 401, so only the status code tells a refused
            // request from an accepted one.
            byte[] body = Encoding.UTF8.GetBytes("{\"d\":{\"Title\":\"Probe\"}}");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static byte[] FromBase64Url(string base64Url)
        {
            // JWT segments are base64url without padding. Here - and _ go back to + and /, and =
            // is added up to a multiple of four: a 10-character segment gets (4 - 10 % 4) % 4 = 2,
            // while one of 8 gets none.
            string base64 = base64Url.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }

        [Fact]
        public void WithoutAFileATemplateIsWrittenAndNoSitesAreHeld()
        {
            Assert.Empty(new SiteConfigurationManager().SiteConfigurations);
            Assert.Contains("<SiteConfigData>", File.ReadAllText("ZENTAVAN_SharePointSites.config"));
        }

        [Fact]
        public void AFileThatCannotBeReadIsLoggedAndGivesNoSites()
        {
            File.WriteAllText("ZENTAVAN_SharePointSites.config", "<SiteConfigurations><Sites>");
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                Assert.Empty(new SiteConfigurationManager().SiteConfigurations);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("An error occurred while trying to read the ZENTAVAN SharePoint configuration file!", log.ToString());
        }

        [Fact]
        public void TheSitesAndOAuthSettingsAreReadAndATokenSiteSendsASignedToken()
        {
            string certificate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signing.pfx");
            // The signing certificate is signing.pfx in the test output folder, opened with the
            // same password the config names.
            File.WriteAllText("ZENTAVAN_SharePointSites.config", "<SiteConfigurations><OAuth><ClientId>app-1</ClientId><ClientSigningCertificatePath>" + certificate
                + "</ClientSigningCertificatePath><ClientSigningCertificatePassword>test</ClientSigningCertificatePassword></OAuth><Sites><SiteConfigData><Url>"
                + _url + "</Url><AccessType>tokenAccess</AccessType></SiteConfigData></Sites></SiteConfigurations>");

            SiteConfigData site = Assert.Single(new SiteConfigurationManager().SiteConfigurations);
            Assert.Equal("Probe", new SPWeb(site).Title);

            // Only one request is expected, since the bearer token is sent up front and never
            // draws a challenge. The token has the form header.claims.signature.
            string[] token = Assert.Single(_authorizations).Substring("Bearer ".Length).Split('.');
            string claims = Encoding.UTF8.GetString(FromBase64Url(token[1]));
            Assert.Contains("\"iss\":\"app-1\"", claims);
            Assert.Contains("\"aud\":\"" + new Uri(_url).GetLeftPart(UriPartial.Authority) + "\"", claims);
            Assert.Contains("\"nameid\":\"" + WindowsIdentity.GetCurrent().Name + "\"", claims);
            Assert.Contains("\"exp\":", claims);
            byte[] signature = FromBase64Url(token[2]);
            // The signature is checked as RS256, that is RSA PKCS#1 v1.5 with SHA-256 over the
            // header.claims text, using the certificate's public key.
            Assert.True(new X509Certificate2(certificate, "test").GetRSAPublicKey().VerifyData(Encoding.UTF8.GetBytes(token[0] + "." + token[1]), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void CredentialSitesSignInWithTheirUserAndDefaultSitesWithNone()
        {
            Assert.Equal("Probe", new SPWeb(new SiteConfigData { Url = _url, AccessType = SiteConfigData.accessTypeEnum.credentialAccess, UserName = "jdoe", UserPassword = "secret", UserDomain = "ZENTAVAN" }).Title);
            Assert.Equal(new[] { null, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ZENTAVAN\\jdoe:secret")) }, _authorizations);

            _authorizations.Clear();
            // A default site sends no credentials, gets the 401 once and is expected to give a
            // null Title.
            Assert.Null(new SPWeb(new SiteConfigData { Url = _url }).Title);
            Assert.Equal(new string[] { null }, _authorizations);
        }
    }
}
