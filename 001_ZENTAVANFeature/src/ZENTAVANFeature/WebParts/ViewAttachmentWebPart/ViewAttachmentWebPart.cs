using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace ZENTAVANFeature.WebParts.ViewAttachmentWebPart
{
    /// <summary>
    /// Hidden from the toolbox; this part only hosts the user control at the fixed path below.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ViewAttachmentWebPart : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/15/ZENTAVANFeature.WebParts/ViewAttachmentWebPart/ViewAttachmentWebPartUserControl.ascx";

        protected override void CreateChildControls()
        {
            // The path must match the deployed control template location or loading fails at page
            // build time.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
