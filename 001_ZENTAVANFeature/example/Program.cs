// Does SharePoint's part for 001 on the stand-in: makes the hub web and its lists, publishes an item
// of a source web to the hub through the ZENTAVANPublishItemToHub workflow, updates the hub item, prints the notification entries that the receiver wrote, and serves the view web
// parts for the hub item.
using System;
using System.Globalization;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Workflow;
using ZENTAVANFeature.EventReceivers.HubItemListReceiver;
using ZENTAVANFeature.WebParts.ViewAlertWebPart;
using ZENTAVANFeature.WebParts.ViewAttachmentWebPart;

namespace ZENTAVANFeature.Example
{
    /// <summary>
    /// Arguments: CAP alert file, raw data file, tracking state, expiration date, and optionally
    /// the tracking state that the update sets (Monitor by default).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ZENTAVANFeature.Example.exe <cap alert file> <raw data file> <tracking state> <expiration yyyy-MM-dd> [<updated tracking state>]");
                return 2;
            }
            SPWeb hub = new SPWeb("http://hub.zentavan.example/sites/hub");
            SPList hubList = hub.Lists.GetList(hub.Lists.Add("ZENTAVAN Hub Items", "", SPListTemplateType.GenericList), false);
            // Update only calls receivers registered at save time, so this must come before any
            // hub item is saved.
            hubList.EventReceivers.Add(typeof(HubItemListReceiver));
            hub.Lists.Add("ZENTAVAN Notifications", "", SPListTemplateType.GenericList);

            SPWeb source = new SPWeb("http://source.zentavan.example/sites/team");
            SPList connections = source.Lists.GetList(source.Lists.Add("ZENTAVAN Hub Connections", "", SPListTemplateType.GenericList), false);
            SPListItem connection = connections.Items.Add();
            connection["URL"] = hub.Url;
            connection.Update();
            SPList alerts = source.Lists.GetList(source.Lists.Add("Alerts", "", SPListTemplateType.GenericList), false);
            SPListItem alert = alerts.Items.Add();
            alert["Title"] = Path.GetFileNameWithoutExtension(args[0]);
            alert["ZENTAVAN_EnclosureXML"] = File.ReadAllText(args[0]);
            alert["ZENTAVAN_RawDataXML"] = File.ReadAllText(args[1]);
            alert["ZENTAVAN_TrackingState"] = args[2];
            // Invariant culture parses yyyy-MM-dd the same on any machine; any other form throws
            // FormatException.
            alert["ZENTAVAN_Expiration"] = DateTime.Parse(args[3], CultureInfo.InvariantCulture);
            alert.Update();

            ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub workflow = new ZENTAVANPublishItemToHub.ZENTAVANPublishItemToHub();
            SPWorkflowManager.StartWorkflow(alert, workflow);
            Console.WriteLine("Result: " + workflow.Result);
            Console.WriteLine("Message: " + workflow.Message);
            if (!workflow.Result)
            {
                return 1;
            }

            SPListItem hubItem = hubList.GetItemById(hubList.Items.Count);
            hubItem["ZENTAVAN_TrackingState"] = args.Length > 4 ? args[4] : "Monitor";
            // The item already has an ID, so this Update fires ItemUpdated on the receiver.
            hubItem.Update();

            Console.WriteLine("Notifications:");
            foreach (SPListItem entry in hub.Lists.TryGetList("ZENTAVAN Notifications").Items)
            {
                Console.WriteLine("  {0} | Importance: {1} | Item: {2} | Expiration: {3:yyyy-MM-dd}", entry["Title"], entry["Importance"], entry["Item"], entry["Expiration"]);
            }

            // Copies the program folder's ZENTAVANDocuments files into the hub, where the web
            // parts look them up; a missing folder throws DirectoryNotFoundException.
            foreach (string stylesheet in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENTAVANDocuments")))
            {
                hub.Files.Add("ZENTAVANDocuments/" + Path.GetFileName(stylesheet), File.ReadAllBytes(stylesheet));
            }
            // Gives e.g. ListId=<list guid>&HubItemID=1.
            string query = "ListId=" + hubList.ID + "&HubItemID=" + hubItem.ID;
            Console.WriteLine("ViewAlertWebPart (?" + query + "):");
            Console.WriteLine(SPPageHost.Render(typeof(ViewAlertWebPart), hub, query));
            Console.WriteLine("ViewAttachmentWebPart (?" + query + "):");
            Console.WriteLine(SPPageHost.Render(typeof(ViewAttachmentWebPart), hub, query));
            return 0;
        }
    }
}
