using System.Collections.Generic;
using System.Web.Script.Serialization;
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Utils
{
    /// <summary>
    /// The site's request context: its form digest, asked anew for each write.
    /// </summary>
    internal class ClientContext
    {
        private readonly SiteConfigData _configData;

        internal ClientContext(SiteConfigData scData)
        {
            _configData = scData;
        }

        /// <summary>
        /// The form digest value from the site's /_api/contextinfo; null when none came back.
        /// </summary>
        internal string FormDigest
        {
            get
            {
                string response = SPHelper_REST.PostData(_configData.Url + "/_api/contextinfo", "", _configData);
                Dictionary<string, object> result = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(response);
                object dValue;
                if (result != null && result.TryGetValue("d", out dValue) && dValue is Dictionary<string, object>
                    && ((Dictionary<string, object>)dValue).TryGetValue("GetContextWebInformation", out dValue) && dValue is Dictionary<string, object>
                    && ((Dictionary<string, object>)dValue).TryGetValue("FormDigestValue", out dValue))
                {
                    return dValue as string;
                }
                return null;
            }
        }
    }
}
