/*
 * Sends GET and POST calls to a SharePoint REST endpoint and returns the raw response text or a
 * success flag. Every request first goes through ApplyCredentials, which uses Windows default
 * credentials, an explicit NetworkCredential or a bearer token, depending on the SiteConfigData.
 * The token is cached on that same SiteConfigData object, so later calls that share it reuse the
 * token. All three request methods ask for verbose OData JSON and catch WebException themselves,
 * logging what they can. Callers therefore see a failure only as an empty string, an error body or
 * false.
 */
using System;
using System.Security.Principal;
using System.Net;
using System.IO;
using System.Text;
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;
using ZENTAVAN.TELSAREX.SharePoint.REST.OAuth;
using ZENTAVAN.TELSAREX.DomainLayer.Logging;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Utils
{
    internal sealed class SPHelper_REST
    {
        /// <summary>
        /// Fetches a server-to-server token for the site under the current Windows identity, but
        /// only when none is stored yet. The token is written back to scData, so every later
        /// request using the same config object carries it without another token call.
        /// </summary>
        static string GetAccessToken(SiteConfigData scData)
        {
            if (String.IsNullOrEmpty(scData.AccessToken))
            {
                scData.AccessToken = TokenHelper.GetS2SAccessTokenWithWindowsIdentity(new Uri(scData.Url), WindowsIdentity.GetCurrent());
            }
            return scData.AccessToken;
        }

        private static void ApplyCredentials(HttpWebRequest endpointRequest, SiteConfigData scData)
        {
            // An AccessType outside these three cases leaves the request with no credentials and
            // no Authorization header.
            switch (scData.AccessType)
            {
                case SiteConfigData.accessTypeEnum.defaultAccess:
                    endpointRequest.Credentials = CredentialCache.DefaultCredentials;
                    break;
                case SiteConfigData.accessTypeEnum.credentialAccess:
                    endpointRequest.Credentials = new NetworkCredential(scData.UserName, scData.UserPassword, scData.UserDomain);
                    break;
                case SiteConfigData.accessTypeEnum.tokenAccess:
                    // Fills scData.AccessToken on first use; the header line below reads the token
                    // from scData.
                    GetAccessToken(scData);
                    endpointRequest.Headers.Add("Authorization", "Bearer " + scData.AccessToken);
                    break;
            }
        }

        internal static string RequestData(string requestUrl, SiteConfigData scData)
        {
            // Stays empty unless the body is read successfully, so any handled failure returns "".
            string response = "";
            HttpWebRequest endpointRequest = (HttpWebRequest)HttpWebRequest.Create(requestUrl);
            endpointRequest.Method = "GET";
            // Verbose OData asks for the {"d": ...} JSON shape that the parsers in SPList and
            // SPWeb look for.
            endpointRequest.Accept = "application/json;odata=verbose";
            ApplyCredentials(endpointRequest, scData);
            try
            {
                //Get the response stream
                WebResponse webResponse = endpointRequest.GetResponse();
                using (Stream stream = webResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    response = reader.ReadToEnd();
                    reader.Close();
                }
                webResponse.Close();
            }
            catch (WebException ex)
            {
                WebResponse errorResponse = ex.Response;
                // ex.Response is null when no HTTP reply came back, for example on a connection or
                // name-resolution failure. The cast then gives null and only the exception message
                // is logged.
                HttpWebResponse httpResponse = (HttpWebResponse)errorResponse;
                if (httpResponse == null)
                {
                    Logger.AddLogEntry("An error occurred: " + ex.Message, ex);
                }
                else if (httpResponse.StatusCode != HttpStatusCode.NotFound)
                {
                    // Reached only for statuses other than 404. A missing list or item therefore
                    // returns "" without a log entry, while other HTTP errors log the body the
                    // server sent.
                    using (Stream stream = errorResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                        String errorText = reader.ReadToEnd();
                        Logger.AddLogEntry("An error occurred: " + errorText, ex);
                        reader.Close();
                    }
                }
            }
            // Exceptions other than WebException are not caught and propagate to the caller.
            return response;
        }




        /// <summary>
        /// Posts a JSON body and returns the response text. On a handled HTTP error the returned
        /// string is the server's error body rather than the created entity, so SPList.AddNewItem
        /// inspects the text instead of relying on a non-empty result.
        /// </summary>
        internal static string PostData(string postUrl, string postData, SiteConfigData scData, string formDigest=null)
        {
            string response = "";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postData);
            HttpWebRequest endpointRequest = (HttpWebRequest)HttpWebRequest.Create(postUrl);
            endpointRequest.Method = "POST";
            endpointRequest.Accept = "application/json;odata=verbose";
            endpointRequest.ContentType = "application/json;odata=verbose";
            // ContentLength is the UTF-8 byte count, not the character count; for the single
            // character é it is 2.
            endpointRequest.ContentLength = data.Length;
            if (!String.IsNullOrEmpty(formDigest))
            {
                //Add formdigest value to HTTP header if it's passed in
                endpointRequest.Headers["X-RequestDigest"] = formDigest;
            }

            ApplyCredentials(endpointRequest, scData);
            try
            {
                // The body has to be written and the request stream closed before GetResponse,
                // which is what sends the request.
                Stream stream = endpointRequest.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                WebResponse webResponse = endpointRequest.GetResponse();
                using (Stream responsestream = webResponse.GetResponseStream())
                {
                    var reader = new StreamReader(responsestream, System.Text.Encoding.UTF8);
                    response = reader.ReadToEnd();
                    reader.Close();
                }
                webResponse.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)webResponse;
                // A 2xx status other than 200 or 201, such as 204, does not throw. It is logged
                // here as an error, and the body is still returned.
                if (httpResponse.StatusCode != HttpStatusCode.Created && httpResponse.StatusCode != HttpStatusCode.OK)
                {
                    Logger.AddLogEntry("An error occurred: " + response, LogEventType.Error);
                }
            }
            catch (WebException ex)
            {
                WebResponse errorResponse = ex.Response;
                if (errorResponse == null)
                {
                    Logger.AddLogEntry("An error occurred: " + ex.Message, ex);
                }
                else
                {
                    // Overwrites response with the error body so the caller receives that text.
                    using (Stream responsestream = errorResponse.GetResponseStream())
                    {
                        var reader = new StreamReader(responsestream, Encoding.GetEncoding("utf-8"));
                        response = reader.ReadToEnd();
                        Logger.AddLogEntry("An error occurred: " + response, ex);
                        reader.Close();
                    }
                }

            }
            return response;
        }



        /// <summary>
        /// Sends a partial update and returns true only when the server replies 204 No Content. Any
        /// other non-throwing status is logged with its body and returns false, as does every
        /// handled WebException.
        /// </summary>
        internal static bool UpdateData(string postUrl, string postData, SiteConfigData scData, string formDigest = null)
        {
            bool success = false;
            string response = "";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postData);
            HttpWebRequest endpointRequest = (HttpWebRequest)HttpWebRequest.Create(postUrl);
            endpointRequest.Method = "POST";
            endpointRequest.Accept = "application/json;odata=verbose";
            endpointRequest.ContentType = "application/json;odata=verbose";
            endpointRequest.ContentLength = data.Length;
            if (!String.IsNullOrEmpty(formDigest))
            {
                //Add formdigest value to HTTP header if it's passed in
                endpointRequest.Headers["X-RequestDigest"] = formDigest;
            }
            // SharePoint REST treats this POST as a MERGE, so only the fields present in postData
            // change on the item.
            endpointRequest.Headers["X-HTTP-Method"] = "MERGE";
            // An IF-MATCH of * applies the update whatever the item's current ETag. A concurrent
            // change is therefore overwritten instead of being rejected with 412.
            endpointRequest.Headers["IF-MATCH"] = "*";

            ApplyCredentials(endpointRequest, scData);
            try
            {
                Stream stream = endpointRequest.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                WebResponse webResponse = endpointRequest.GetResponse();
                HttpWebResponse httpResponse = (HttpWebResponse)webResponse;
                if (httpResponse.StatusCode == HttpStatusCode.NoContent)
                {
                    success = true;
                }
                else
                {
                    using (Stream responsestream = webResponse.GetResponseStream())
                    {
                        var reader = new StreamReader(responsestream, Encoding.UTF8);
                        response = reader.ReadToEnd();
                        reader.Close();
                    }
                    Logger.AddLogEntry("An error occurred: " + response, LogEventType.Error);
                }
                webResponse.Close();
            }
            catch (WebException ex)
            {
                WebResponse errorResponse = ex.Response;
                if (errorResponse == null)
                {
                    Logger.AddLogEntry("An error occurred: " + ex.Message, ex);
                }
                else
                {
                    using (Stream responsestream = errorResponse.GetResponseStream())
                    {
                        var reader = new StreamReader(responsestream, Encoding.GetEncoding("utf-8"));
                        response = reader.ReadToEnd();
                        Logger.AddLogEntry("An error occurred: " + response, ex);
                        reader.Close();
                    }
                }

            }
            return success;
        }


    }
}
