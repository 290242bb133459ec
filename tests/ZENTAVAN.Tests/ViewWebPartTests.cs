/*
 * Renders ViewAlertWebPart and ViewAttachmentWebPart through SPPageHost against a fresh in-memory
 * hub web holding one item, then checks the HTML. Render stores a CAP alert and raw gauge data on
 * that item. Unless told not to, it also copies the ZENTAVANDocuments stylesheets from the test
 * output folder into the web's files. It passes the list's Guid and the item's ID in the query
 * string.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Xunit;
using ZENTAVANFeature.WebParts.ViewAlertWebPart;
using ZENTAVANFeature.WebParts.ViewAttachmentWebPart;

// The stand-ins hold one in-memory farm and one page host, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENTAVAN.Tests
{
    public class ViewWebPartTests
    {
        /// <summary>
        /// The {0} is the CAP version inside the namespace, so 1.2 gives
        /// urn:oasis:names:tc:emergency:cap:1.2. The tests expect the alert web part to show that
        /// version in its output.
        /// </summary>
        private const string Alert = "<alert xmlns='urn:oasis:names:tc:emergency:cap:{0}'><sender>ops@county.test</sender><info><event>Flood</event><headline>Flood warning</headline><description>Roads closed.</description></info></alert>";

        /// <summary>
        /// A hub web holding one hub item and, unless left out, the ZENTAVANDocuments stylesheets.
        /// </summary>
        private static string Render(Type webPart, string capVersion, bool withStylesheets = true, string listId = null)
        {
            SPWeb web = new SPWeb("http://views.test/" + Guid.NewGuid());
            SPList list = web.Lists.GetList(web.Lists.Add("ZENTAVAN Hub Items", "", SPListTemplateType.GenericList), false);
            SPListItem item = list.Items.Add();
            item["ZENTAVAN_EnclosureXML"] = string.Format(Alert, capVersion);
            item["ZENTAVAN_RawDataXML"] = "<gauge><station>RV-17</station><level>4.2</level></gauge>";
            item.Update();
            if (withStylesheets)
            {
                foreach (string stylesheet in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENTAVANDocuments")))
                {
                    web.Files.Add("ZENTAVANDocuments/" + Path.GetFileName(stylesheet), File.ReadAllBytes(stylesheet));
                }
            }
            // The query string has the form ListId=<guid>&HubItemID=<id>, and listId replaces the
            // real Guid when a test needs a bad one. Trim drops the surrounding whitespace so
            // comparisons against the whole output match.
            return SPPageHost.Render(webPart, web, "ListId=" + (listId ?? list.ID.ToString()) + "&HubItemID=" + item.ID).Trim();
        }

        [Fact]
        public void AlertWebPartRendersACap12AlertThroughCapV12()
        {
            string html = Render(typeof(ViewAlertWebPart), "1.2");
            Assert.Contains("CAP 1.2 alert from ops@county.test", html);
            Assert.Contains("<h3>Flood warning</h3>", html);
            Assert.Contains("Roads closed.", html);
        }

        [Fact]
        public void AlertWebPartRendersAnOlderAlertThroughCap()
        {
            string html = Render(typeof(ViewAlertWebPart), "1.1");
            Assert.Contains("CAP 1.1 alert from ops@county.test", html);
            Assert.Contains("<h3>Flood warning</h3>", html);
        }

        [Fact]
        public void AttachmentWebPartRendersEachRawDataValue()
        {
            string html = Render(typeof(ViewAttachmentWebPart), "1.2");
            // The \s* allows any whitespace, line breaks included, between a row's th and td.
            Assert.Matches(@"<th>station</th>\s*<td>RV-17</td>", html);
            Assert.Matches(@"<th>level</th>\s*<td>4.2</td>", html);
        }

        [Fact]
        public void AMissingStylesheetShowsTheMessage()
        {
            // Without stylesheets the whole output is this one paragraph, naming CAP_v12.xslt for
            // a 1.2 alert.
            Assert.Equal("<p>The required XSLT file could not be found (ZENTAVANDocuments/CAP_v12.xslt)</p>", Render(typeof(ViewAlertWebPart), "1.2", false));
        }

        [Fact]
        public void AListIdThatIsNoGuidRendersNothing()
        {
            // A ListId that does not parse as a Guid is expected to render nothing at all.
            Assert.Equal("", Render(typeof(ViewAlertWebPart), "1.2", listId: "not-a-guid"));
        }
    }
}
