using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SharePointRest;
using Xunit;
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;
using ZENTAVAN.TELSAREX.SharePoint.REST.Utils;

namespace ZENTAVAN.Tests
{
    /// <summary>
    /// The REST library against the stand-in server, started here on a free port of 127.0.0.1.
    /// </summary>
    public class SharePointRestTests : IDisposable
    {
        /// <summary>
        /// Written with single quotes, which the server field's initializer turns into double
        /// quotes before parsing. Incidents is seeded with two items, while Crew Log on the sub-web
        /// has no Items and starts empty.
        /// </summary>
        private const string Seed = "{'Url': 'sites/ops', 'Title': 'Operations', 'Webs': [{'Url': 'field', 'Title': 'Field Teams', 'Lists': [{'Title': 'Crew Log'}]}],"
            + " 'Lists': [{'Title': 'Incidents', 'Items': [{'Title': 'Bridge closed'}, {'Title': 'Power outage'}]}]}";

        private readonly SharePointRestServer _server = new SharePointRestServer(Seed.Replace('\'', '"'));
        private readonly SiteConfigData _site;
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriterTraceListener _listener;

        public SharePointRestTests()
        {
            int port = FreePort();
            _server.Start(port);
            _site = new SiteConfigData { Url = "http://127.0.0.1:" + port + "/sites/ops" };
            _listener = new TextWriterTraceListener(_log);
            Trace.Listeners.Add(_listener);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(_listener);
            _server.Stop();
        }

        internal static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port. It is read and then released so
            // the caller can bind it; SiteConfigurationTests uses it too.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void AWebReadsItsTitleUrlAndSubWebs()
        {
            SPWeb web = new SPWeb(_site);
            Assert.Equal("Operations", web.Title);
            Assert.Equal(_site.Url, web.Url);
            SPWeb subWeb = Assert.Single(web.Webs);
            Assert.Equal("Field Teams", subWeb.Title);
            Assert.Equal(_site.Url + "/field", subWeb.Url);
            Assert.Equal("Crew Log", subWeb.GetListByTitle("Crew Log").Title);
        }

        [Fact]
        public void AListIsFoundAndItsItemsAreRead()
        {
            SPWeb web = new SPWeb(_site);
            SPList list = web.GetListByTitle("Incidents");
            // A second lookup by title is expected to give back the very same SPList object.
            Assert.Same(list, web.GetListByTitle("Incidents"));
            Assert.Equal(new[] { "Bridge closed", "Power outage" }, list.Items.Select(i => i.Title));
            SPListItem byQuery = Assert.Single(list.GetItemsByQuery("Title eq 'Power outage'"));
            // ID comes back as a string, hence the parse. The GUID field, read through the item's
            // indexer, must lead back to the same item.
            Assert.Equal("Power outage", list.GetItemById(int.Parse(byQuery.ID)).Title);
            Assert.Equal(byQuery.ID, list.GetItemByUniqueId(new Guid((string)byQuery["GUID"])).ID);
        }

        [Fact]
        public void AnItemIsAddedAndUpdated()
        {
            SPList list = new SPWeb(_site).GetListByTitle("Incidents");
            SPListItem newItem = new SPListItem(list);
            newItem["Title"] = "Road flooded";
            Assert.True(list.AddNewItem(newItem));

            // AddNewItem reports only success or failure, so the new item is found again by a
            // query on its title.
            SPListItem added = Assert.Single(list.GetItemsByQuery("Title eq 'Road flooded'"));
            added["Title"] = "Road reopened";
            Assert.True(list.UpdateItem(added));
            Assert.Equal("Road reopened", list.GetItemById(int.Parse(added.ID)).Title);
        }

        [Fact]
        public void AnUnknownListIsNullAndNotLogged()
        {
            Assert.Null(new SPWeb(_site).GetListByTitle("Nothing"));
            Assert.Equal("", _log.ToString());
        }

        [Fact]
        public void AServerErrorIsLoggedAndGivesNoItems()
        {
            SPList list = new SPWeb(_site).GetListByTitle("Incidents");
            // The server understands only eq filters and answers this one with 400 and an "is not
            // valid" message. The library is expected to log that message and return no items.
            Assert.Empty(list.GetItemsByQuery("Title startswith 'Road'"));
            Assert.Contains("is not valid", _log.ToString());
        }

        [Fact]
        public void AnUnreachableServerIsLoggedAndNothingIsWritten()
        {
            SPList list = new SPWeb(_site).GetListByTitle("Incidents");
            SPListItem item = list.Items[0];
            // The list and the item are read while the server runs. After it stops, each call is
            // expected to give null or false and to log a ConnectFailure.
            _server.Stop();
            Assert.Null(new SPWeb(_site).GetListByTitle("Incidents"));
            Assert.False(list.AddNewItem(new SPListItem(list)));
            Assert.False(list.UpdateItem(item));
            Assert.Contains("ConnectFailure", _log.ToString());
        }
    }
}
