/*
 * Tests HubItemListReceiver on in-memory webs. Each test builds its own web and a hub list that
 * has the receiver registered, then saves or changes an item there. It then reads the entries the
 * receiver is expected to have written to that web's ZENTAVAN Notifications list.
 * PublishItemToHubTests also uses HubList to give a hub web its receiving list.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using Xunit;
using ZENTAVANFeature.EventReceivers.HubItemListReceiver;

namespace ZENTAVAN.Tests
{
    public class HubItemListReceiverTests
    {
        internal static SPList HubList(SPWeb web)
        {
            // Lists.Add returns the new list's Guid, which GetList turns into the list. The
            // receiver is registered before any item exists, so even the first save of an item
            // goes through it.
            SPList list = web.Lists.GetList(web.Lists.Add("ZENTAVAN Hub Items", "", SPListTemplateType.GenericList), false);
            list.EventReceivers.Add(typeof(HubItemListReceiver));
            return list;
        }

        private static SPListItem AddHubItem(SPList hubList)
        {
            SPListItem item = hubList.Items.Add();
            item["ZENTAVAN_TrackingState"] = "Action";
            item["ZENTAVAN_Expiration"] = new DateTime(2027, 1, 15);
            item.Update();
            return item;
        }

        private static SPListItem[] Entries(SPWeb web)
        {
            return web.Lists.TryGetList("ZENTAVAN Notifications").Items.Cast<SPListItem>().ToArray();
        }

        [Fact]
        public void AddingAHubItemWritesANewEntry()
        {
            SPWeb web = new SPWeb("http://receiver.test/added");
            // The notification list is made before the hub item is saved, because an entry is
            // expected from that very first save.
            web.Lists.Add("ZENTAVAN Notifications", "", SPListTemplateType.GenericList);
            SPListItem hubItem = AddHubItem(HubList(web));

            SPListItem entry = Assert.Single(Entries(web));
            Assert.Equal("New ZENTAVAN Hub item!", entry["Title"]);
            Assert.Equal("Action", entry["Importance"]);
            Assert.Equal(hubItem.ID.ToString(), entry["Item"]);
            Assert.Equal(new DateTime(2027, 1, 15), entry["Expiration"]);
        }

        [Fact]
        public void UpdatingAHubItemWritesAnUpdatedEntry()
        {
            SPWeb web = new SPWeb("http://receiver.test/updated");
            web.Lists.Add("ZENTAVAN Notifications", "", SPListTemplateType.GenericList);
            SPListItem hubItem = AddHubItem(HubList(web));
            hubItem["ZENTAVAN_TrackingState"] = "Monitor";
            hubItem.Update();

            // Index 1, because the add already wrote the first entry. The expiration is not
            // touched by the update, yet it is expected to be carried into the second entry.
            SPListItem entry = Entries(web)[1];
            Assert.Equal("Updated ZENTAVAN Hub item!", entry["Title"]);
            Assert.Equal("Monitor", entry["Importance"]);
            Assert.Equal(hubItem.ID.ToString(), entry["Item"]);
            Assert.Equal(new DateTime(2027, 1, 15), entry["Expiration"]);
        }

        [Fact]
        public void WithoutANotificationListNothingIsWritten()
        {
            SPWeb web = new SPWeb("http://receiver.test/bare");
            SPListItem hubItem = AddHubItem(HubList(web));
            // This is a second save, as in the update case. Still the hub list keeps one item, and
            // no notification list appears for the receiver's entries.
            hubItem.Update();
            Assert.Equal(1, hubItem.ParentList.Items.Count);
            Assert.Null(web.Lists.TryGetList("ZENTAVAN Notifications"));
        }
    }
}
