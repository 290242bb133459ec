/*
 * Represents a SharePoint web built from a SiteConfigData and loads its Title and Url with a REST
 * call as soon as it is constructed. It also lists child webs and looks up lists by title, caching
 * each list it finds in a per-instance dictionary. Every request passes the same ConfigData, so
 * credentials and any cached token carry over. The ClientContext created here supplies the form
 * digest that SPList uses for writes.
 */
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Utils
{
    internal class SPWeb
    {
        internal ClientContext ClientContext { get; private set; }
        internal SiteConfigData ConfigData { get; private set; }
        internal string Title { get; set; }
        internal string Url { get; set; }

        /// <summary>
        /// Keyed by the exact title passed to GetListByTitle with case-sensitive comparison, so
        /// "Tasks" and "tasks" are fetched and cached separately.
        /// </summary>
        Dictionary<string, SPList> _lists = new Dictionary<string, SPList>();
        
        /// <summary>
        /// Each read sends a new request and builds new SPWeb objects.
        /// </summary>
        internal List<SPWeb> Webs { get { return GetWebs(); } }

        internal SPWeb(SiteConfigData scData)
        {
            ConfigData = scData;
            Url = scData.Url;
            ClientContext = new ClientContext(scData);
            // Constructing an SPWeb makes an HTTP call, and that call may replace the configured
            // Url with the value the server returns.
            GetAttributes();
        }

        #region Getting List Values
        private List<SPWeb> GetWebs()
        {
            List<SPWeb> webs = new List<SPWeb>();

            string response = SPHelper_REST.RequestData(this.Url + "/_api/web/webs?$select=Title,Url", ConfigData);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> result = serializer.Deserialize<Dictionary<string, object>>(response);
            object dValue;
            if (result != null && result.TryGetValue("d", out dValue) && dValue is Dictionary<string, object>)
            {
                Dictionary<string, object> dDictionary = dValue as Dictionary<string, object>;
                if (dDictionary.TryGetValue("results", out dValue) && dValue is System.Collections.ArrayList)
                {
                    System.Collections.ArrayList arrayList = dValue as System.Collections.ArrayList;

                    foreach (object item in arrayList)
                    {
                        if (item is Dictionary<string, object>)
                        {
                            Dictionary<string, object> attributes = item as Dictionary<string, object>;
                            // Each child is built from the parent's ConfigData, so its constructor
                            // first loads the configured site's attributes. This entry's Title and
                            // Url then replace them, while ConfigData stays the parent's.
                            SPWeb web = new SPWeb(ConfigData);
                            GetAttributes(attributes, web);
                            webs.Add(web);
                        }
                    }
                }
            }
            return webs;
        }

        private void GetAttributes()
        {
            // Uses ConfigData.Url rather than Url, so this always queries the configured site even
            // after Url has been overwritten.
            string webResponse = SPHelper_REST.RequestData(ConfigData.Url + "/_api/web?$select=Title,Url", ConfigData);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> result = serializer.Deserialize<Dictionary<string, object>>(webResponse);
            object dValue;
            if (result != null && result.TryGetValue("d", out dValue) && dValue is Dictionary<string, object>)
            {
                Dictionary<string, object> dDictionary = dValue as Dictionary<string, object>;
                GetAttributes(dDictionary, this);
            }
        }

        /// <summary>
        /// Absent keys leave the target's existing Title or Url unchanged.
        /// </summary>
        private void GetAttributes(Dictionary<string, object> webObject, SPWeb web)
        {
            object attribute;
            if (webObject.TryGetValue("Title", out attribute))
            {
                web.Title = attribute as string;
            }

            if (webObject.TryGetValue("Url", out attribute))
            {
                web.Url = attribute as string;
            }
        }

        internal SPList GetListByTitle(string title)
        {
            SPList list = null;
            // A cache hit returns without a request. A reply lacking a "d" object caches nothing
            // and returns null, so the next call for that title requests it again.
            if (!_lists.TryGetValue(title, out list))
            {
                string listResponse = SPHelper_REST.RequestData(Url + "/_api/web/lists/getbytitle('" + System.Uri.EscapeDataString(title.Replace("'", "''")) + "')", ConfigData);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                Dictionary<string, object> result = serializer.Deserialize<Dictionary<string, object>>(listResponse);
                object dValue;
                if (result != null && result.TryGetValue("d", out dValue) && dValue is Dictionary<string, object>)
                {
                    Dictionary<string, object> dDictionary = dValue as Dictionary<string, object>;
                    list = SPList.Create(this, dDictionary);
                    _lists[title] = list;
                }
            }
            return list;
        }
        #endregion
    }
}
