/*
 * Copies one list item of the workflow's web into a hub site. The hub's address is the URL field
 * of item HubListItem in the current web's list titled HubListId, and the hub's 'ZENTAVAN Hub
 * Items' list gets a new item with five fields taken from the source item. Execute holds all the
 * logic; the wrapper properties store through the registered dependency properties, so the
 * workflow can bind __Context, ListId and ListItem to its own data and read the two result
 * properties afterwards. __Context must be set before Execute runs, since its Web is the starting
 * point of every lookup. A missing connection list, connection item, hub site or hub list ends the
 * activity as Closed with a message rather than an exception.
 */
using System;
using System.IO;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;

namespace PublishingWorkflowAction
{
    /// <summary>
    /// Workflow action that publishes the workflow's list item to the hub: the hub connection,
    /// item HubListItem of the list titled HubListId, gives the hub web's address in its URL field.
    /// </summary>
    public class PublishingAction : Activity
    {
        /// <summary>
        /// Register gives each wrapper below its key; the wrappers go through GetValue and
        /// SetValue, so a binding set on the property, not a field of this class, decides where the
        /// value lives.
        /// </summary>
        public static DependencyProperty __ContextProperty = DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(PublishingAction));
        public static DependencyProperty ListIdProperty = DependencyProperty.Register("ListId", typeof(string), typeof(PublishingAction));
        public static DependencyProperty ListItemProperty = DependencyProperty.Register("ListItem", typeof(int), typeof(PublishingAction));
        public static DependencyProperty PublicationResultProperty = DependencyProperty.Register("PublicationResult", typeof(bool), typeof(PublishingAction));
        public static DependencyProperty PublicationResultMsgProperty = DependencyProperty.Register("PublicationResultMsg", typeof(string), typeof(PublishingAction));

        /// <summary>
        /// The hub item's fields, copied from the published item.
        /// </summary>
        private static readonly string[] PublishedFields = { "Title", "ZENTAVAN_EnclosureXML", "ZENTAVAN_RawDataXML", "ZENTAVAN_TrackingState", "ZENTAVAN_Expiration" };

        /// <summary>
        /// Title of the list holding the hub connections.
        /// </summary>
        public string HubListId { get; set; }

        /// <summary>
        /// Id of the hub connection item in that list.
        /// </summary>
        public int HubListItem { get; set; }

        public WorkflowContext __Context
        {
            get { return (WorkflowContext)GetValue(__ContextProperty); }
            set { SetValue(__ContextProperty, value); }
        }

        public string ListId
        {
            get { return (string)GetValue(ListIdProperty); }
            set { SetValue(ListIdProperty, value); }
        }

        public int ListItem
        {
            get { return (int)GetValue(ListItemProperty); }
            set { SetValue(ListItemProperty, value); }
        }

        public bool PublicationResult
        {
            get { return (bool)GetValue(PublicationResultProperty); }
            set { SetValue(PublicationResultProperty, value); }
        }

        public string PublicationResultMsg
        {
            get { return (string)GetValue(PublicationResultMsgProperty); }
            set { SetValue(PublicationResultMsgProperty, value); }
        }

        /// <summary>
        /// Adds a hub item copied from the workflow's item; a missing connection, hub web or hub list
        /// leaves PublicationResult false with the reason in PublicationResultMsg.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Cleared first so that every early return below reports failure, whatever value was
            // bound or set before.
            PublicationResult = false;
            SPWeb web = __Context.Web;
            // TryGetList matches by title and returns null when the list is absent instead of
            // throwing, which the check below relies on.
            SPList connections = web.Lists.TryGetList(HubListId);
            if (connections == null)
            {
                PublicationResultMsg = "The hub connection list '" + HubListId + "' was not found.";
                return ActivityExecutionStatus.Closed;
            }
            string hubUrl;
            try
            {
                // GetItemById throws ArgumentException for an id not in the list; the URL field is
                // read with as string, so a value of any other type becomes null.
                hubUrl = connections.GetItemById(HubListItem)["URL"] as string;
            }
            catch (ArgumentException)
            {
                PublicationResultMsg = "The hub connection item " + HubListItem + " was not found in '" + HubListId + "'.";
                return ActivityExecutionStatus.Closed;
            }
            SPSite hubSite;
            try
            {
                // Built outside the using block so the catch covers only opening the site; an
                // address with no site behind it throws FileNotFoundException.
                hubSite = new SPSite(hubUrl);
            }
            catch (FileNotFoundException)
            {
                PublicationResultMsg = "The hub web at " + hubUrl + " was not found.";
                return ActivityExecutionStatus.Closed;
            }
            // Both hubSite and hubWeb are disposed when their blocks end, including on the early
            // return for a missing hub list.
            using (hubSite)
            {
                using (SPWeb hubWeb = hubSite.OpenWeb())
                {
                    SPList hubList = hubWeb.Lists.TryGetList("ZENTAVAN Hub Items");
                    if (hubList == null)
                    {
                        PublicationResultMsg = "The hub at " + hubUrl + " has no 'ZENTAVAN Hub Items' list.";
                        return ActivityExecutionStatus.Closed;
                    }
                    // The source item comes from the workflow's own web, not the hub; ListId must
                    // be the list's GUID in string form, or new Guid throws FormatException, and
                    // an unknown list or item id makes GetList or GetItemById throw
                    // ArgumentException.
                    SPListItem item = web.Lists.GetList(new Guid(ListId), false).GetItemById(ListItem);
                    SPListItem hubItem = hubList.Items.Add();
                    // Values go across by internal field name, so every name in PublishedFields
                    // must exist on both lists.
                    foreach (string field in PublishedFields)
                    {
                        hubItem[field] = item[field];
                    }
                    // Update saves the new item, and the item gets its ID only then, which is why
                    // the message below reads hubItem.ID after this call.
                    hubItem.Update();
                    PublicationResult = true;
                    PublicationResultMsg = "Published as hub item " + hubItem.ID + " at " + hubUrl + ".";
                }
            }
            return ActivityExecutionStatus.Closed;
        }
    }
}
