// Drives the REST library the way its larger program does: run in a working directory holding
// ZENTAVAN_SharePointSites.config (a template is written where there is none).
using System;
using System.Diagnostics;
using ZENTAVAN.TELSAREX.SharePoint.REST.Config;
using ZENTAVAN.TELSAREX.SharePoint.REST.Utils;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Example
{
    /// <summary>
    /// Arguments: the title of a list and the title of the item to add to it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Both arguments are required; with too few, the usage line is printed and 2 returned
            // before any site is touched.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ZENTAVAN.TELSAREX.SharePoint.REST.Example.exe <list title> <item title>");
                return 2;
            }
            // From here on, anything written to Trace, such as Logger's entries, goes to standard
            // error.
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Error));
            SiteConfigurationManager configuration = new SiteConfigurationManager();
            // With no sites the loop below does nothing and Main still returns 0.
            if (configuration.SiteConfigurations.Count == 0)
            {
                Console.WriteLine("No sites configured in ZENTAVAN_SharePointSites.config.");
            }
            foreach (SiteConfigData site in configuration.SiteConfigurations)
            {
                SPWeb web = new SPWeb(site);
                Console.WriteLine("Site: " + web.Title + " (" + web.Url + ")");
                foreach (SPWeb subWeb in web.Webs)
                {
                    Console.WriteLine("  Sub-web: " + subWeb.Title + " (" + subWeb.Url + ")");
                }
                SPList list = web.GetListByTitle(args[0]);
                if (list == null)
                {
                    Console.WriteLine("No list " + args[0]);
                    // A site without the list is reported and skipped, and the remaining sites are
                    // still processed.
                    continue;
                }
                // The item is built in memory for the list with only a Title, and AddNewItem's
                // result is printed.
                SPListItem newItem = new SPListItem(list);
                newItem["Title"] = args[1];
                Console.WriteLine("Added: " + list.AddNewItem(newItem));
                // Finds the item just added by an OData filter on its title; [0] takes the first
                // match returned.
                SPListItem byFilter = list.GetItemsByQuery("Title eq '" + args[1] + "'")[0];
                Console.WriteLine("By filter: ID " + byFilter.ID + ", " + byFilter.Title);
                // ID comes back as a string, so it is parsed before the lookup by number.
                SPListItem byId = list.GetItemById(int.Parse(byFilter.ID));
                Console.WriteLine("By id: ID " + byId.ID + ", " + byId.Title);
                byId["Title"] = args[1] + " (updated)";
                Console.WriteLine("Updated: " + list.UpdateItem(byId));
                // Lists every item of the list with its current title, including the one just
                // renamed.
                foreach (SPListItem item in list.Items)
                {
                    Console.WriteLine("  Item " + item.ID + ": " + item.Title);
                }
            }
            return 0;
        }
    }
}
