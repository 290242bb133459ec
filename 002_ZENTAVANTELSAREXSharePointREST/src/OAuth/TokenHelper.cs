/*
 * Builds signed JSON web tokens for server-to-server calls from settings held in static fields.
 * ConfigureToken must run first: it stores the client id and loads the signing certificate, which
 * GetS2SAccessTokenWithWindowsIdentity then uses for the header's thumbprint, the issuer claim and
 * the signature. The settings are process-wide, so a later ConfigureToken changes every token made
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Web.Script.Serialization;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.OAuth
{
    /// <summary>
    /// Makes server-to-server access tokens signed with the app's certificate.
    /// </summary>
    internal static class TokenHelper
    {
        private static readonly TimeSpan Lifetime = TimeSpan.FromHours(12);
        private static string _clientId;
        private static string _clientSecret;
        private static X509Certificate2 _signingCertificate;

        /// <summary>
        /// Keeps the app's settings and loads its signing certificate.
        /// </summary>
        internal static void ConfigureToken(string clientId, string clientSecret, string certificatePath, string certificatePassword)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _signingCertificate = new X509Certificate2(certificatePath, certificatePassword);
        }

        /// <summary>
        /// A JSON web token naming the client, the user and the site, valid for twelve hours and
        /// signed (RS256) with the configured certificate.
        /// </summary>
        internal static string GetS2SAccessTokenWithWindowsIdentity(Uri targetApplicationUri, WindowsIdentity identity)
        {
            // Whole seconds since the Unix epoch, with fractions dropped; nbf is this value, and
            // exp adds 43200 for the twelve-hour lifetime.
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            Dictionary<string, object> header = new Dictionary<string, object>
            {
                { "typ", "JWT" },
                { "alg", "RS256" },
                { "x5t", Base64Url(_signingCertificate.GetCertHash()) }
            };
            Dictionary<string, object> claims = new Dictionary<string, object>
            {
                { "iss", _clientId },
                { "nameid", identity.Name },
                { "aud", targetApplicationUri.GetLeftPart(UriPartial.Authority) },
                { "nbf", now },
                { "exp", now + (long)Lifetime.TotalSeconds }
            };
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string unsigned = Base64Url(Encoding.UTF8.GetBytes(serializer.Serialize(header))) + "." + Base64Url(Encoding.UTF8.GetBytes(serializer.Serialize(claims)));
            // RSA with SHA-256 and PKCS#1 v1.5 padding, which is what RS256 in the header names;
            // the certificate must hold a private key.
            byte[] signature = _signingCertificate.GetRSAPrivateKey().SignData(Encoding.UTF8.GetBytes(unsigned), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return unsigned + "." + Base64Url(signature);
        }

        private static string Base64Url(byte[] data)
        {
            // Base64url: padding is dropped, '+' becomes '-' and '/' becomes '_', so the bytes FB
            // FF give '+/8=' and then '-_8'.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
