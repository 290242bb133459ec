// Stand-in for a SharePoint site's REST service (/_api, JSON odata=verbose): a small server on
// 127.0.0.1 holding webs, sub-webs, lists and items in memory, seeded from a JSON file. It answers
// only the calls that the ZENTAVAN REST library makes and needs no sign-in. Not SharePoint.
//
// Seed file: a web is {"Url": "sites/ops", "Title": "...", "Webs": [{"Url": "sub", "Title": "...", ...}],
// "Lists": [{"Title": "...", "Items": [{"Title": "...", ...}]}]}; the root web is the file itself,
// its Url the path from the server's root and each sub-web's Url the path from its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace SharePointRest
{
    public class SharePointRestServer
    {
        private readonly Dictionary<string, Dictionary<string, object>> _webs = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _digests = new HashSet<string>();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// One counter numbers items across every list, seeded ones included, so a list's IDs need
        /// not start at 1 or run without gaps. SharePoint numbers each list's items on its own.
        /// </summary>
        private int _lastId;

        public SharePointRestServer(string seedJson)
        {
            Dictionary<string, object> root = _json.Deserialize<Dictionary<string, object>>(seedJson);
            object url;
            AddWeb(root.TryGetValue("Url", out url) ? ("/" + ((string)url).Trim('/')).TrimEnd('/') : "", root);
        }

        private void AddWeb(string path, Dictionary<string, object> web)
        {
            _webs[path] = web;
            foreach (Dictionary<string, object> list in Children(web, "Lists"))
            {
                list["Id"] = Guid.NewGuid().ToString();
                list["ListItemEntityTypeFullName"] = "SP.Data." + Regex.Replace((string)list["Title"], "[^A-Za-z0-9]", "") + "ListItem";
                foreach (Dictionary<string, object> item in Children(list, "Items"))
                {
                    NewItem(item);
                }
            }
            foreach (Dictionary<string, object> sub in Children(web, "Webs"))
            {
                AddWeb(path + "/" + sub["Url"], sub);
            }
        }

        private static List<Dictionary<string, object>> Children(Dictionary<string, object> parent, string name)
        {
            object children;
            if (!parent.TryGetValue(name, out children) || !(children is ArrayList))
            {
                parent[name] = children = new ArrayList();
            }
            return ((ArrayList)children).Cast<Dictionary<string, object>>().ToList();
        }

        private Dictionary<string, object> NewItem(Dictionary<string, object> item)
        {
            // A posted item's __metadata is dropped without comparing its type to the list's.
            // SharePoint refuses an item whose type does not match the list's entity type.
            item.Remove("__metadata");
            item["ID"] = ++_lastId;
            item["GUID"] = Guid.NewGuid().ToString();
            return item;
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                object body;
                try
                {
                    status = Answer(context.Request, out body);
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = Error(ex.Message);
                }
                context.Response.StatusCode = status;
                if (body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(_json.Serialize(body));
                    context.Response.ContentType = "application/json;odata=verbose;charset=utf-8";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
        }

        private static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", new Dictionary<string, object> { { "value", message } } } } } };
        }

        private static Dictionary<string, object> D(object value)
        {
            return new Dictionary<string, object> { { "d", value } };
        }

        private int Answer(HttpListenerRequest request, out object body)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            int api = path.IndexOf("/_api/", StringComparison.OrdinalIgnoreCase);
            Dictionary<string, object> web;
            body = Error("Not found.");
            if (api < 0 || !_webs.TryGetValue(path.Substring(0, api).TrimEnd('/'), out web))
            {
                return 404;
            }
            string webUrl = request.Url.GetLeftPart(UriPartial.Authority) + path.Substring(0, api).TrimEnd('/');
            string call = path.Substring(api + 6);
            bool post = request.HttpMethod == "POST";
            if (post && call.Equals("contextinfo", StringComparison.OrdinalIgnoreCase))
            {
                string digest = "0x" + Guid.NewGuid().ToString("N") + "," + DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
                // Digests are kept for the server's whole life and never expire, even though
                // FormDigestTimeoutSeconds is sent. SharePoint rejects a digest once that time has
                // passed.
                _digests.Add(digest);
                body = D(new Dictionary<string, object> { { "GetContextWebInformation", new Dictionary<string, object> { { "FormDigestValue", digest }, { "FormDigestTimeoutSeconds", 1800 } } } });
                return 200;
            }
            if (post && !_digests.Contains(request.Headers["X-RequestDigest"] ?? ""))
            {
                body = Error("The security validation for this page is invalid.");
                return 403;
            }
            if (!post && call.Equals("web", StringComparison.OrdinalIgnoreCase))
            {
                // Only Title and Url are returned, where SharePoint sends the web's full set of
                // properties.
                body = D(new Dictionary<string, object> { { "Title", web["Title"] }, { "Url", webUrl } });
                return 200;
            }
            if (!post && call.Equals("web/webs", StringComparison.OrdinalIgnoreCase))
            {
                body = D(new Dictionary<string, object> { { "results", Children(web, "Webs").Select(w => new Dictionary<string, object> { { "Title", w["Title"] }, { "Url", webUrl + "/" + w["Url"] } }).ToArray() } });
                return 200;
            }
            Match match = Regex.Match(call, @"^web/lists(?:/getbytitle\('(?<title>.*?)'\)|\(guid'(?<id>[^']*)'\))(?<items>/items(?:\((?<item>\d+)\))?)?$", RegexOptions.IgnoreCase);
            Dictionary<string, object> list = match.Success
                ? Children(web, "Lists").FirstOrDefault(l => string.Equals((string)l["Title"], match.Groups["title"].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase) || (string)l["Id"] == match.Groups["id"].Value)
                : null;
            if (list == null)
            {
                return 404;
            }
            List<Dictionary<string, object>> items = Children(list, "Items");
            string entityType = (string)list["ListItemEntityTypeFullName"];
            if (!post && !match.Groups["items"].Success)
            {
                body = D(new Dictionary<string, object> { { "Id", list["Id"] }, { "Title", list["Title"] }, { "ListItemEntityTypeFullName", entityType } });
                return 200;
            }
            Dictionary<string, object> values = post ? _json.Deserialize<Dictionary<string, object>>(new StreamReader(request.InputStream).ReadToEnd()) : null;
            if (post && !match.Groups["item"].Success)
            {
                Dictionary<string, object> item = NewItem(values);
                ((ArrayList)list["Items"]).Add(item);
                body = D(WithMetadata(item, entityType));
                return 201;
            }
            if (post && request.Headers["X-HTTP-Method"] == "MERGE")
            {
                Dictionary<string, object> item = items.FirstOrDefault(i => i["ID"].ToString() == match.Groups["item"].Value);
                if (item == null)
                {
                    return 404;
                }
                foreach (KeyValuePair<string, object> value in values.Where(v => v.Key != "__metadata" && v.Key != "ID" && v.Key != "GUID"))
                {
                    item[value.Key] = value.Value;
                }
                body = null;
                return 204;
            }
            if (!post && !match.Groups["item"].Success)
            {
                string filter = request.QueryString["$filter"];
                if (filter != null)
                {
                    // Only a single eq test of one field against a quoted value is understood.
                    // Filters that SharePoint accepts, such as startswith, and/or, or an unquoted
                    // number, give 400 here.
                    Match condition = Regex.Match(filter, @"^\s*(\w+) eq '(.*)'\s*$");
                    if (!condition.Success)
                    {
                        body = Error("The expression \"" + filter + "\" is not valid.");
                        return 400;
                    }
                    items = items.Where(i => i.ContainsKey(condition.Groups[1].Value) && Convert.ToString(i[condition.Groups[1].Value], CultureInfo.InvariantCulture) == condition.Groups[2].Value).ToList();
                }
                body = D(new Dictionary<string, object> { { "results", items.Select(i => WithMetadata(i, entityType)).ToArray() } });
                return 200;
            }
            body = Error("Not supported by the stand-in.");
            return 400;
        }

        private static Dictionary<string, object> WithMetadata(Dictionary<string, object> item, string entityType)
        {
            Dictionary<string, object> copy = new Dictionary<string, object>(item);
            // Only the type is given in __metadata. SharePoint also sends the item's id, uri and
            // etag.
            copy["__metadata"] = new Dictionary<string, object> { { "type", entityType } };
            return copy;
        }

        /// <summary>
        /// Arguments: the port to listen on at 127.0.0.1 and the seed file.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SharePointRest.exe <port> <seed file>");
                return 2;
            }
            new SharePointRestServer(File.ReadAllText(args[1])).Start(int.Parse(args[0]));
            Console.WriteLine("SharePoint REST stand-in listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
