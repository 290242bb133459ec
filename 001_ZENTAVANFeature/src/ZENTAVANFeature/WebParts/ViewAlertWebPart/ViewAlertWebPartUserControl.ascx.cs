/*
 * Renders a SharePoint list item's stored alert XML as HTML, using a stylesheet kept in the
 * current web. Page_Load copies the list GUID and item ID from the query string into two fields.
 * Render, which runs later in the page lifecycle, uses them only when both are set.
 * LoadHubItemAlert looks up the list and item, picks the CAP 1.2 or the generic CAP stylesheet by
 * scanning the XML for the CAP 1.2 namespace, and writes the transform result after the control's
 * own markup.
 */
using System;
using Microsoft.SharePoint;
using System.Xml;
using System.Xml.Xsl;
using System.Web.UI;
using System.IO;

namespace ZENTAVANFeature.WebParts.ViewAlertWebPart
{
    public class ViewAlertWebPartUserControl : UserControl
    {
        // Variables containing HubItem identifier information
        private string _listId = string.Empty;
        /// <summary>
        /// Both fields stay empty unless the matching query string key is present, and an empty
        /// field makes Render skip the lookup.
        /// </summary>
        private string _hubItemId = string.Empty;

        /// <summary>
        /// Load the querystring variables to identify the HubItem to return
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["ListId"] != null)
            {
                _listId = Request.QueryString["ListId"];
            }
            if (Request.QueryString["HubItemID"] != null)
            {
                _hubItemId = Request.QueryString["HubItemID"];
            }
        }

        /// <summary>
        /// Render the Webpart html
        /// </summary>
        /// <param name="writer">Html writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (_listId != string.Empty && _hubItemId != string.Empty)
            {
                LoadHubItemAlert(writer);
            }
        }

        /// <summary>
        /// Process the contents of the Hub Item with the Display XSLT
        /// </summary>
        /// <param name="htmlWriter"></param>
        private void LoadHubItemAlert(HtmlTextWriter htmlWriter)
        {
            Microsoft.SharePoint.SPWeb web = Microsoft.SharePoint.SPContext.Current.Web;
            SPList HubItemList = null;

            // A malformed GUID or a list that cannot be fetched throws here, and the empty catch
            // leaves HubItemList null so nothing is written.
            try
            {
                HubItemList = web.Lists.GetList(new Guid(_listId), false);
            }
            catch (Exception)
            {
            }

            if (HubItemList != null)
            {
                SPListItem HubItem = null;
                // A non-numeric ID such as "abc" fails in Convert.ToInt32, and an ID with no item
                // fails in GetItemById; either way HubItem stays null and only the base markup is
                // rendered.
                try
                {
                    HubItem = HubItemList.GetItemById(Convert.ToInt32(_hubItemId));
                }
                catch (Exception)
                {
                }

                if (HubItem != null)
                {
                    if (HubItem["ZENTAVAN_EnclosureXML"] != null)
                    {
                        string xmlData = HubItem["ZENTAVAN_EnclosureXML"].ToString();

                        string capV12Signature = "urn:oasis:names:tc:emergency:cap:1.2";
                        string xsltPath = "";
                        // IndexOf returns -1 when the namespace is absent, so the CAP 1.2
                        // stylesheet is chosen only when the text occurs after the first
                        // character, for example in the root element's xmlns attribute.
                        if (xmlData.IndexOf(capV12Signature) > 0) //Check for CAP 1.2 signature
                        {
                            xsltPath = "ZENTAVANDocuments/CAP_v12.xslt";

                        }
                        else
                        {
                            xsltPath = "ZENTAVANDocuments/CAP.xslt";
                        }
                        // The path is resolved relative to the current web, and Exists is checked
                        // first so that a missing stylesheet produces a visible message instead of
                        // an exception.
                        SPFile file = web.GetFile(xsltPath);
                        if (file.Exists)
                        {
                            string xslString = web.GetFileAsString(xsltPath);
                            using (StringReader xslReader = new StringReader(xslString))
                            {
                                using (StringReader xmlReader = new StringReader(xmlData))
                                {
                                    using (XmlReader xslTransformReader = XmlReader.Create(xslReader))
                                    {
                                        using (XmlReader sourceReader = XmlReader.Create(xmlReader))
                                        {
                                            XslCompiledTransform xslTransform = new XslCompiledTransform();

                                            xslTransform.Load(xslTransformReader);
                                            // Passing null supplies no stylesheet parameters, and
                                            // the output goes directly to the response writer.
                                            xslTransform.Transform(sourceReader, null, htmlWriter);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            htmlWriter.Write("<p>The required XSLT file could not be found (" + xsltPath + ")</p>");
                        }
                    }
                }
            }
        }
    }
}
