/*
 * Runs the ZENTAVANPublishItemToHub workflow against in-memory webs. Publish builds a source web
 * with two lists: a ZENTAVAN Hub Connections list pointing at the hub web, and an Alerts list
 * holding the item to publish. It then starts the workflow on that item and returns the workflow,
 * so the tests can read its Result and Message. The hub web gets its receiving list from
 * HubItemListReceiverTests.HubList, so a copy arriving there also triggers the notification
 * receiver.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Xunit;

namespace ZENTAVAN.Tests
{
    public class PublishItemToHubTests
    {
        /// <summary>
        /// Starts the workflow on an item of a source web whose hub connection item is connectionId.
        /// </summary>
        private static ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub Publish(SPWeb hub, int connectionId)
        {
            SPWeb source = new SPWeb("http://source.test/" + Guid.NewGuid());
            SPList connections = source.Lists.GetList(source.Lists.Add("ZENTAVAN Hub Connections", "", SPListTemplateType.GenericList), false);
            // Adds connectionId items, each pointing at the hub. A value of 0 leaves the list
            // empty, and the failing test then expects the workflow to name connection item 1 as
            // missing.
            for (int id = 1; id <= connectionId; id++)
            {
                SPListItem connection = connections.Items.Add();
                connection["URL"] = hub.Url;
                connection.Update();
            }
            SPList alerts = source.Lists.GetList(source.Lists.Add("Alerts", "", SPListTemplateType.GenericList), false);
            // An empty item is saved first, so the alert being published is not the first item of
            // its list.
            alerts.Items.Add().Update();
            SPListItem alert = alerts.Items.Add();
            alert["Title"] = "Flood";
            alert["ZENTAVAN_EnclosureXML"] = "<alert/>";
            alert["ZENTAVAN_RawDataXML"] = "<gauge/>";
            alert["ZENTAVAN_TrackingState"] = "Action";
            alert["ZENTAVAN_Expiration"] = new DateTime(2027, 1, 15);
            alert.Update();

            ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub workflow = new ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub();
            SPWorkflowManager.StartWorkflow(alert, workflow);
            return workflow;
        }

        [Fact]
        public void TheWorkflowCopiesTheItemToTheHub()
        {
            SPWeb hub = new SPWeb("http://hub.test/" + Guid.NewGuid());
            SPList hubList = HubItemListReceiverTests.HubList(hub);
            hub.Lists.Add("ZENTAVAN Notifications", "", SPListTemplateType.GenericList);

            ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub workflow = Publish(hub, 1);

            // Message is passed as the failure text, so a false Result shows the workflow's own
            // reason.
            Assert.True(workflow.Result, workflow.Message);
            Assert.Contains(hub.Url, workflow.Message);
            SPListItem hubItem = hubList.GetItemById(1);
            Assert.Equal("Flood", hubItem["Title"]);
            Assert.Equal("<alert/>", hubItem["ZENTAVAN_EnclosureXML"]);
            Assert.Equal("<gauge/>", hubItem["ZENTAVAN_RawDataXML"]);
            Assert.Equal("Action", hubItem["ZENTAVAN_TrackingState"]);
            Assert.Equal(new DateTime(2027, 1, 15), hubItem["ZENTAVAN_Expiration"]);
            // A single notification shows that the receiver on the hub list ran for the copied
            // item.
            Assert.Equal(1, hub.Lists.TryGetList("ZENTAVAN Notifications").Items.Count);
        }

        [Fact]
        public void AMissingConnectionItemFailsWithTheReason()
        {
            SPWeb hub = new SPWeb("http://hub.test/" + Guid.NewGuid());
            SPList hubList = HubItemListReceiverTests.HubList(hub);

            ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub workflow = Publish(hub, 0);

            Assert.False(workflow.Result);
            Assert.Contains("hub connection item 1", workflow.Message);
            Assert.Equal(0, hubList.Items.Count);
        }
    }
}
