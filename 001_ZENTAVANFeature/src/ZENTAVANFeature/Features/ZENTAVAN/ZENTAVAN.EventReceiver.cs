using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace ZENTAVANFeature.Features.ZENTAVAN
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("f14e7522-e40d-46d2-aa20-67d146a4aa1a")]
    public class ZENTAVANEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Activation does nothing, so turning the feature on creates no lists or files.
        /// </summary>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Removes the named list only if it exists; an absent name is ignored. Nothing shown calls
        /// this.
        /// </summary>
        private void DeleteList(SPListCollection lists, string listName)
        {
            var list = lists.TryGetList(listName);
            if (list != null)
            {
                lists.Delete(list.ID);
            }
        }

    }
}
