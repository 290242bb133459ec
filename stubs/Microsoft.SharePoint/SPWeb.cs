// Stand-in for SharePoint Server's object model (Microsoft.SharePoint): sites, webs, lists, items
// and files held in memory, with the host's part for item event receivers. Not SharePoint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site collection opened by address; the stand-in keeps every web it has made by address.
    /// </summary>
    public class SPSite : IDisposable
    {
        internal static readonly Dictionary<string, SPWeb> Webs = new Dictionary<string, SPWeb>(StringComparer.OrdinalIgnoreCase);
        private readonly SPWeb _web;

        /// <summary>
        /// Opens the site at the address; an address that holds no web throws FileNotFoundException.
        /// </summary>
        public SPSite(string requestUrl)
        {
            if (!Webs.TryGetValue(requestUrl.TrimEnd('/'), out _web))
            {
                throw new FileNotFoundException("The site " + requestUrl + " could not be found.");
            }
        }

        public SPWeb OpenWeb()
        {
            return _web;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A web with its lists and files; creating one registers it at its address.
    /// </summary>
    [Serializable]
    public class SPWeb : IDisposable
    {
        public SPWeb(string url)
        {
            Url = url.TrimEnd('/');
            Lists = new SPListCollection(this);
            Files = new SPFileCollection();
            SPSite.Webs[Url] = this;
        }

        public string Url { get; private set; }
        public SPListCollection Lists { get; private set; }
        public SPFileCollection Files { get; private set; }

        public SPFile GetFile(string strUrl)
        {
            SPFile file;
            return Files.Files.TryGetValue(strUrl.TrimStart('/'), out file) ? file : new SPFile(null);
        }

        public string GetFileAsString(string strUrl)
        {
            SPFile file = GetFile(strUrl);
            if (!file.Exists)
            {
                throw new FileNotFoundException("The file " + strUrl + " does not exist.");
            }
            return Encoding.UTF8.GetString(file.Content);
        }

        /// <summary>
        /// The stand-in's webs live as long as the process, so disposing one keeps its data.
        /// </summary>
        public void Dispose()
        {
        }
    }

    [Serializable]
    public class SPFile
    {
        internal SPFile(byte[] content)
        {
            Content = content;
        }

        internal byte[] Content { get; private set; }
        public bool Exists { get { return Content != null; } }
    }

    [Serializable]
    public class SPFileCollection
    {
        internal readonly Dictionary<string, SPFile> Files = new Dictionary<string, SPFile>(StringComparer.OrdinalIgnoreCase);

        public SPFile Add(string urlOfFile, byte[] file)
        {
            return Files[urlOfFile.TrimStart('/')] = new SPFile(file);
        }
    }

    public enum SPListTemplateType
    {
        GenericList = 100
    }

    [Serializable]
    public class SPListCollection
    {
        private readonly List<SPList> _lists = new List<SPList>();
        private readonly SPWeb _web;

        internal SPListCollection(SPWeb web)
        {
            _web = web;
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = new SPList(_web, title);
            _lists.Add(list);
            return list.ID;
        }

        public SPList TryGetList(string listTitle)
        {
            return _lists.Find(l => string.Equals(l.Title, listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public SPList GetList(Guid uniqueID, bool fetchMetadata)
        {
            SPList list = _lists.Find(l => l.ID == uniqueID);
            if (list == null)
            {
                throw new ArgumentException("List does not exist.");
            }
            return list;
        }

        public void Delete(Guid uniqueID)
        {
            _lists.Remove(GetList(uniqueID, false));
        }
    }

    [Serializable]
    public class SPList
    {
        internal SPList(SPWeb web, string title)
        {
            ID = Guid.NewGuid();
            Title = title;
            ParentWeb = web;
            Items = new SPListItemCollection(this);
            EventReceivers = new List<Type>();
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public SPWeb ParentWeb { get; private set; }
        public SPListItemCollection Items { get; private set; }

        /// <summary>
        /// Item event receiver classes registered on the list; each is made anew for every event.
        /// </summary>
        public List<Type> EventReceivers { get; private set; }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = Items.Saved.Find(i => i.ID == id);
            if (item == null)
            {
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            }
            return item;
        }
    }

    [Serializable]
    public class SPListItemCollection : IEnumerable
    {
        internal readonly List<SPListItem> Saved = new List<SPListItem>();
        private readonly SPList _list;
        private int _lastId;

        internal SPListItemCollection(SPList list)
        {
            _list = list;
        }

        public int Count { get { return Saved.Count; } }

        /// <summary>
        /// A new item that joins the list at its first Update().
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(_list);
        }

        internal int Save(SPListItem item)
        {
            Saved.Add(item);
            return ++_lastId;
        }

        public IEnumerator GetEnumerator()
        {
            return Saved.GetEnumerator();
        }
    }

    [Serializable]
    public class SPListItem
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal SPListItem(SPList list)
        {
            ParentList = list;
        }

        public int ID { get; private set; }
        public SPList ParentList { get; private set; }

        public object this[string fieldName]
        {
            get
            {
                object value;
                return _values.TryGetValue(fieldName, out value) ? value : null;
            }
            set { _values[fieldName] = value; }
        }

        /// <summary>
        /// Saves the item; as SharePoint does once a change is saved, the list's receivers then get
        /// ItemAdded for a new item and ItemUpdated for a saved one.
        /// </summary>
        public void Update()
        {
            bool added = ID == 0;
            if (added)
            {
                ID = ParentList.Items.Save(this);
            }
            foreach (Type receiverType in ParentList.EventReceivers)
            {
                SPItemEventReceiver receiver = (SPItemEventReceiver)Activator.CreateInstance(receiverType);
                SPItemEventProperties properties = new SPItemEventProperties(this);
                if (added)
                {
                    receiver.ItemAdded(properties);
                }
                else
                {
                    receiver.ItemUpdated(properties);
                }
            }
        }
    }
}
