/*
 * Holds one list item's fields in a dictionary that is serialized as-is for create and update
 * requests, with Title and ID copied out as properties.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Utils
{
    internal class SPListItem
    {
        /// <summary>
        /// Field values keyed by field name; this is the only data ToJSON sends, so assigning the
        /// Title or ID properties does not change the JSON.
        /// </summary>
        Dictionary<string, object> _values;
        internal string ID { get; set; }
        internal string Title { get; set; }

        internal object this[string key]
        {
            get
            {
                // Throws KeyNotFoundException for a field the item does not hold.
                return _values[key];
            }
            set
            {
                _values[key] = value;
            }
        }

        internal SPListItem(SPList parent = null)
        {
            _values = new Dictionary<string, object>();
            // Sets __metadata.type to the list's entity type for a verbose-mode create; without a
            // parent, no metadata entry is added.
            if (parent != null)
            {
                Dictionary<string, object> metadata = new Dictionary<string, object>();
                metadata["type"] = parent.ListItemEntityType;
                _values["__metadata"] = metadata;
            }
        }

        internal string ToJSON()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(_values);
        }

        internal static SPListItem Create(Dictionary<string, object> attributes)
        {
            SPListItem value = new SPListItem();
            // Uses the server's dictionary directly, so ToJSON on a fetched item sends back every
            // field it was read with.
            value._values = attributes;

            object attribute;
            if (attributes.TryGetValue("Title", out attribute))
            {
                value.Title = attribute as string;
            }

            if (attributes.TryGetValue("ID", out attribute))
            {
                // Convert.ToString turns the numeric ID from the JSON reply into text, for example
                // 12 into "12".
                value.ID = System.Convert.ToString(attribute);
            }
            return value;
        }
    }
}
