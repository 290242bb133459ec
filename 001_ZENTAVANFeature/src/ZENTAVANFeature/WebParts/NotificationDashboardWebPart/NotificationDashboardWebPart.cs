using System.ComponentModel; // Needed for Attributes
using System.Web.UI; //  Needed for Control
using System.Web.UI.WebControls.WebParts; //  Needed for WebParts
using System.Web.UI.HtmlControls; //  Needed for UI controls
using Microsoft.SharePoint; //Basic SharePoint UI
using Microsoft.SharePoint.WebControls; //Need for SharePoint UI Controls
using System.Web; //HTTPUitility.HTMLEncode

namespace ZENTAVANFeature.WebParts.NotificationDashboardWebPart
{
    /// <summary>
    /// Kept out of the web part gallery toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class NotificationDashboardWebPart : WebPart
    {
        /// <summary>
        /// Adds no child controls, so the part renders nothing.
        /// </summary>
        protected override void CreateChildControls()
        {
        }
    }
}
