// Stand-in for SharePoint Server's feature and item event receiver classes (Microsoft.SharePoint),
// and one type for each further namespace of SharePoint that the project imports. Not SharePoint.
using System;

namespace Microsoft.SharePoint
{
    public class SPFeatureReceiverProperties
    {
    }

    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }
    }

    /// <summary>
    /// What an item event tells its receiver: the item and the web of its list.
    /// </summary>
    public class SPItemEventProperties
    {
        internal SPItemEventProperties(SPListItem item)
        {
            ListItem = item;
        }

        public SPListItem ListItem { get; private set; }
        public int ListItemId { get { return ListItem.ID; } }

        public SPWeb OpenWeb()
        {
            return ListItem.ParentList.ParentWeb;
        }
    }

    public class SPItemEventReceiver
    {
        public virtual void ItemAdded(SPItemEventProperties properties)
        {
        }

        public virtual void ItemUpdated(SPItemEventProperties properties)
        {
        }
    }

    /// <summary>
    /// The web of the current request; the stand-in's page host sets it.
    /// </summary>
    public class SPContext
    {
        public static SPContext Current { get; internal set; }
        public SPWeb Web { get; internal set; }
    }
}

namespace Microsoft.SharePoint.Security
{
    public sealed class SharePointPermissionAttribute : Attribute
    {
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
    }
}

namespace Microsoft.SharePoint.Administration
{
    public sealed class SPFarm
    {
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class SPControl
    {
    }
}
