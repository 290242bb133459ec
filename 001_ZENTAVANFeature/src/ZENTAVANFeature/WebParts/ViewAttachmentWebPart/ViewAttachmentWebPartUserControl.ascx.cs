/*
 * Renders a SharePoint list item's raw data XML as an attachment view through the single
 * Attachment.xslt stylesheet stored in the current web. Page_Load reads the list GUID and item ID
 * from the query string. Render writes the control's own markup and then calls
 * LoadHubItemAttachments only when both values were supplied. The lookup steps write nothing when
 * the list or item cannot be found, and a short message is written only when the stylesheet itself
 * is missing.
 */
using Microsoft.SharePoint;
using System;
using System.Web.UI;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace ZENTAVANFeature.WebParts.ViewAttachmentWebPart
{
    /// <summary>
    /// Render the ZENTAVAN Hub Item side attachment
    /// </summary>
    public class ViewAttachmentWebPartUserControl : UserControl
    {
        // Variables containing HubItem identifier information
        private string _listId = string.Empty;
        /// <summary>
        /// An empty value marks an identifier as not supplied, and Render checks both fields
        /// against string.Empty.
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
            // If either identifier is missing, only the base markup from the .ascx is emitted.
            if (_listId != string.Empty && _hubItemId != string.Empty)
            {
                LoadHubItemAttachments(writer);
            }
        }

        /// <summary>
        /// Process the contents of the Hub Item with the Display XSLT
        /// </summary>
        /// <param name="htmlWriter"></param>
        private void LoadHubItemAttachments(HtmlTextWriter htmlWriter)
        {
            Microsoft.SharePoint.SPWeb web = Microsoft.SharePoint.SPContext.Current.Web;
            SPList HubItemList = null;

            // Any exception here, such as a FormatException from a malformed GUID, is swallowed
            // and leaves HubItemList null.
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
                // Convert.ToInt32 throws for text like "12a", and GetItemById throws for an
                // unknown ID; both leave HubItem null, so the method returns without output.
                try
                {
                    HubItem = HubItemList.GetItemById(Convert.ToInt32(_hubItemId));
                }
                catch (Exception)
                {
                }

                if (HubItem != null)
                {
                    // Items without the raw data field produce neither output nor a message.
                    if (HubItem["ZENTAVAN_RawDataXML"] != null)
                    {
                        string xmlData = HubItem["ZENTAVAN_RawDataXML"].ToString();

                        SPFile file = web.GetFile("ZENTAVANDocuments/Attachment.xslt");
                        if (file.Exists)
                        {
                            string xslString = web.GetFileAsString("ZENTAVANDocuments/Attachment.xslt");
                            using (StringReader xslReader = new StringReader(xslString))
                            {
                                using (StringReader xmlReader = new StringReader(xmlData))
                                {
                                    using (XmlReader xslTransformReader = XmlReader.Create(xslReader))
                                    {
                                        using (XmlReader sourceReader = XmlReader.Create(xmlReader))
                                        {
                                            // A new transform is compiled from the stylesheet text
                                            // on every render.
                                            XslCompiledTransform xslTransform = new XslCompiledTransform();

                                            xslTransform.Load(xslTransformReader);
                                            xslTransform.Transform(sourceReader, null, htmlWriter);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The slash is written as the HTML entity &#47;, so the browser shows
                            // the same path that was looked up above.
                            htmlWriter.Write("<p>The required XSLT file could not be found (ZENTAVANDocuments&#47;Attachment.xslt)</p>");
                        }
                    }
                }
            }
        }
    }
}
