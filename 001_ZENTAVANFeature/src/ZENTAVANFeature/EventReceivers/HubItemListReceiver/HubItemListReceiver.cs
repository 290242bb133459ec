using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;


namespace ZENTAVANFeature.EventReceivers.HubItemListReceiver
{
    /// <summary>
    /// List Item Events
    /// </summary>
    public class HubItemListReceiver : SPItemEventReceiver
    {
        /// <summary>
        /// Adds one notification entry per new hub item; if the "ZENTAVAN Notifications" list is
        /// missing, nothing is written and no error is raised.
        /// </summary>
        public override void ItemAdded(SPItemEventProperties properties)
        {
            // OpenWeb returns a new SPWeb that this receiver owns, so the using block disposes it.
            using (SPWeb web = properties.OpenWeb())
            {
                SPList notificationList = web.Lists.TryGetList("ZENTAVAN Notifications");
                if (notificationList != null)
                {
                    SPListItem item = notificationList.Items.Add();
                    item["Title"] = "New ZENTAVAN Hub item!";
                    // ZENTAVAN_TrackingState from the hub item becomes the notification's Importance value.
                    item["Importance"] = properties.ListItem["ZENTAVAN_TrackingState"];
                    item["Item"] = properties.ListItemId.ToString();
                    item["Expiration"] = properties.ListItem["ZENTAVAN_Expiration"];
                    item.Update();
                }
            }
        }
        /// <summary>
        /// Every update adds a new notification entry, so several updates to one item give several
        /// entries.
        /// </summary>
        public override void ItemUpdated(SPItemEventProperties properties)
        {
            using (SPWeb web = properties.OpenWeb())
            {
                SPList notificationList = web.Lists.TryGetList("ZENTAVAN Notifications");
                if (notificationList != null)
                {
                    SPListItem item = notificationList.Items.Add();
                    item["Title"] = "Updated ZENTAVAN Hub item!";
                    item["Importance"] = properties.ListItem["ZENTAVAN_TrackingState"];
                    item["Item"] = properties.ListItemId.ToString();
                    item["Expiration"] = properties.ListItem["ZENTAVAN_Expiration"];
                    item.Update();
                }
            }
        }
    }
}
