using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace ZENTAVANFeature.WebParts.ViewAlertWebPart
{
    /// <summary>
    /// Hidden from the toolbox; it only wraps the alert user control loaded from the path below.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ViewAlertWebPart : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/15/ZENTAVANFeature.WebParts/ViewAlertWebPart/ViewAlertWebPartUserControl.ascx";

        protected override void CreateChildControls()
        {
            // The path must match where the control template is deployed, or the page fails when
            // building controls.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
