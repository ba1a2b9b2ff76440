// Stand-in for SharePoint's object model: the site's lists and their columns, only the members
// that SPPivotViewer calls. The page that plays the host fills SPContext.Current.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        public static SPContext Current { get; set; }

        private SPWeb web = new SPWeb();

        public SPWeb Web
        {
            get { return web; }
        }
    }

    public class SPWeb
    {
        private SPListCollection lists = new SPListCollection();

        public SPListCollection Lists
        {
            get { return lists; }
        }
    }

    public class SPListCollection : List<SPList>
    {
        public SPList this[string title]
        {
            // A title with no list gives null in this stub, unlike SharePoint, which throws
            // ArgumentException.
            get { return Find(list => list.Title == title); }
        }
    }

    public class SPList
    {
        private SPFieldCollection fields = new SPFieldCollection();

        public string Title { get; set; }

        public SPFieldCollection Fields
        {
            get { return fields; }
        }
    }

    public class SPFieldCollection : List<SPField>
    {
    }

    public class SPField
    {
        public string InternalName { get; set; }
        public string Title { get; set; }
        public SPFieldType Type { get; set; }
        public bool Hidden { get; set; }
    }

    public enum SPFieldType
    {
        Computed,
        URL,
        Choice,
        MultiChoice,
        DateTime,
        User,
        Number,
        Integer,
        Currency
    }
}
