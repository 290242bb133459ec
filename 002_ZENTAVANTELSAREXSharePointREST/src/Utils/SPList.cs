/*
 * Wraps one SharePoint list and reads or writes its items through SPHelper_REST. Reads address the
 * list by its Id GUID and parse the verbose {"d":{"results":[...]}} reply into SPListItem objects.
 * Writes address the list by Title and send each item's ToJSON output, together with the form
 * digest from the owning SPWeb's ClientContext. Nothing is cached, so each read of Items and each
 * query issues a fresh request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Utils
{
    internal class SPList
    {
        internal string Id { get; set; }
        internal string Title { get; set; }
        internal string ListItemEntityType { get; set; }
        /// <summary>
        /// Runs a GET on every access, so reading Items twice makes two requests and yields two
        /// separate lists.
        /// </summary>
        internal List<SPListItem> Items { get { return GetItems(); } }
        internal SPWeb Web { get; private set; }
        
        internal SPList(SPWeb web)
        {
            Web = web;
        }

        /// <summary>
        /// Builds a list from the "d" object of a REST reply. A missing key or a non-string value
        /// leaves that property null, because as string gives null.
        /// </summary>
        internal static SPList Create(SPWeb web, Dictionary<string, object> attributes)
        {
            SPList value = new SPList(web);
            object attribute;
            if (attributes.TryGetValue("Title", out attribute))
            {
                value.Title = attribute as string;
            }

            if (attributes.TryGetValue("Id", out attribute))
            {
                value.Id = attribute as string;
            }
            // The full entity type name is what new items carry in __metadata.type and what
            // AddNewItem looks for in the reply.
            if (attributes.TryGetValue("ListItemEntityTypeFullName", out attribute))
            {
                value.ListItemEntityType = attribute as string;
            }
           
            return value;
        }
        
        private List<SPListItem> GetItems()
        {
            string items = SPHelper_REST.RequestData(Web.Url + "/_api/web/lists(guid'" + Id + "')/items", Web.ConfigData);
            return ParseItems(items);
        }

        /// <summary>
        /// Any reply without d.results as an array, including a null deserialization result, yields
        /// an empty list. Array entries that are not JSON objects are skipped.
        /// </summary>
        List<SPListItem> ParseItems(string response)
        {

            List<SPListItem> listItems = new List<SPListItem>();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> result = serializer.Deserialize<Dictionary<string, object>>(response);
            object dValue;
            if (result != null && result.TryGetValue("d", out dValue) && dValue is Dictionary<string, object>)
            {
                Dictionary<string, object> dDictionary = dValue as Dictionary<string, object>;
                if (dDictionary != null && dDictionary.TryGetValue("results", out dValue) && dValue is System.Collections.ArrayList)
                {
                    System.Collections.ArrayList arrayList = dValue as System.Collections.ArrayList;

                    foreach (object item in arrayList)
                    {
                        if (item is Dictionary<string, object>)
                        {
                            Dictionary<string, object> attributes = item as Dictionary<string, object>;
                            SPListItem listItem = SPListItem.Create(attributes);
                            listItems.Add(listItem);
                        }
                    }
                }
            }
            return listItems;
        }

        internal SPListItem GetItemById(int itemId)
        {
            SPListItem item = null;
            // For itemId 7 the filter is ID eq '7', appended after $filter= without URL encoding.
            string query ="ID eq '"+itemId.ToString()+"'";
            List<SPListItem> items = GetItemsByQuery(query);
            // Only the first match is returned; null means either no match or a failed request.
            if (items.Count > 0)
            {
                item = items[0];
            }
            return item;
        }
        internal SPListItem GetItemByUniqueId(System.Guid itemId)
        {
            SPListItem item = null;
            string query = "GUID eq '" + itemId.ToString()+ "'";
            List<SPListItem> items = GetItemsByQuery(query);
            if (items.Count > 0)
            {
                item = items[0];
            }
            return item;
        }
        internal List<SPListItem> GetItemsByQuery(string query)
        {
            string queryUrl = Web.Url + "/_api/web/lists(guid'" + Id + "')/items?$filter=" + query;

            string listItems = SPHelper_REST.RequestData(queryUrl, Web.ConfigData);
            return ParseItems(listItems);
        }

        internal bool AddNewItem(SPListItem newItem)
        {
            bool success = false;
            // Single quotes in the title are doubled to form an OData string literal, and the
            // result is then percent-encoded; a title of A'B becomes A''B before escaping.
            string queryUrl = Web.Url + "/_api/web/lists/GetByTitle('" + System.Uri.EscapeDataString(Title.Replace("'", "''")) + "')/items";
            string postData = newItem.ToJSON();
            string response = SPHelper_REST.PostData(queryUrl, postData, Web.ConfigData, Web.ClientContext.FormDigest);

            // PostData returns the error body on failure, so success is judged by whether the
            // reply mentions the list's entity type name. ListItemEntityType must be set, as
            // Create does; a null value makes Contains throw ArgumentNullException.
            if (response.Contains(ListItemEntityType)) 
            {
                success = true;
            }

            return success;
        }


        internal bool UpdateItem(SPListItem listItem)
        {
            // listItem.ID must hold the item's numeric ID, as set by SPListItem.Create, because it
            // is placed in the URL as items(ID).
            string queryUrl = Web.Url + "/_api/web/lists/GetByTitle('" + System.Uri.EscapeDataString(Title.Replace("'", "''")) + "')/items(" + listItem.ID + ")";
            string postData = listItem.ToJSON();
            return SPHelper_REST.UpdateData(queryUrl, postData, Web.ConfigData, Web.ClientContext.FormDigest);
        }

    }
}
