// Stand-in for the TFS 2010 work item tracking client (Microsoft.TeamFoundation.WorkItemTracking.Client),
// which no package registry here serves. The server's data is TeamProjectCollection.xml: its
// projects with their query folders and queries, and its work items with their fields as attributes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    /// <summary>
    /// The projects and work items of one collection.
    /// </summary>
    public class WorkItemStore
    {
        internal WorkItemStore(XElement collection)
        {
            this.Projects = collection.Elements("Project").ToDictionary(p => (string)p.Attribute("Name"), p => new Project(p));
            this.WorkItems = collection.Elements("WorkItem").Select(w => new WorkItem(w)).ToList();
        }

        public Dictionary<string, Project> Projects { get; private set; }

        internal List<WorkItem> WorkItems { get; private set; }

        public WorkItem GetWorkItem(int id)
        {
            return this.WorkItems.First(w => w.Id == id);
        }
    }

    /// <summary>
    /// A team project and its stored queries.
    /// </summary>
    public class Project
    {
        internal Project(XElement project)
        {
            this.QueryHierarchy = new QueryHierarchy(project);
        }

        public QueryHierarchy QueryHierarchy { get; private set; }
    }

    /// <summary>
    /// A stored query or query folder.
    /// </summary>
    public abstract class QueryItem
    {
        internal QueryItem(XElement item)
        {
            this.Name = (string)item.Attribute("Name");
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A folder of queries and further folders.
    /// </summary>
    public class QueryFolder : QueryItem, IEnumerable<QueryItem>
    {
        private readonly List<QueryItem> items = new List<QueryItem>();

        internal QueryFolder(XElement folder) : base(folder)
        {
            this.IsPersonal = (bool?)folder.Attribute("IsPersonal") ?? false;
            foreach (XElement item in folder.Elements())
            {
                this.items.Add(item.Name == "QueryFolder" ? new QueryFolder(item) : (QueryItem)new QueryDefinition(item));
            }
        }

        public bool IsPersonal { get; private set; }

        public IEnumerator<QueryItem> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The top folders of a project's queries.
    /// </summary>
    public class QueryHierarchy : QueryFolder
    {
        internal QueryHierarchy(XElement project) : base(project)
        {
        }
    }

    /// <summary>
    /// How a query's results are shaped.
    /// </summary>
    public enum QueryType
    {
        List,
        Tree,
        OneHop
    }

    /// <summary>
    /// A stored query: its name, shape and WIQL.
    /// </summary>
    public class QueryDefinition : QueryItem
    {
        internal QueryDefinition(XElement query) : base(query)
        {
            this.QueryType = (QueryType)System.Enum.Parse(typeof(QueryType), (string)query.Attribute("QueryType"));
            this.QueryText = query.Value.Trim();
        }

        public QueryType QueryType { get; private set; }

        public string QueryText { get; private set; }
    }

    /// <summary>
    /// A work item, read from its element's attributes.
    /// </summary>
    public class WorkItem
    {
        private readonly XElement element;

        internal WorkItem(XElement element)
        {
            this.element = element;
            this.Type = new WorkItemType(this.GetField("WorkItemType"));
            this.Links = new List<Link>();
            if (element.Attribute("Parent") != null)
            {
                this.Links.Add(new RelatedLink("Parent", (int)element.Attribute("Parent")));
            }
        }

        public int Id
        {
            get { return (int)this.element.Attribute("Id"); }
        }

        public WorkItemType Type { get; private set; }

        public string Title
        {
            get { return this.GetField("Title"); }
        }

        public string State
        {
            get { return this.GetField("State"); }
        }

        public List<Link> Links { get; private set; }

        /// <summary>
        /// The field's value, or null where the work item has no such field.
        /// </summary>
        internal string GetField(string name)
        {
            return (string)this.element.Attribute(name);
        }
    }

    /// <summary>
    /// A work item type.
    /// </summary>
    public class WorkItemType
    {
        internal WorkItemType(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A link of a work item.
    /// </summary>
    public abstract class Link
    {
    }

    /// <summary>
    /// A link to another work item; the end's name says what that item is to this one.
    /// </summary>
    public class RelatedLink : Link
    {
        internal RelatedLink(string linkTypeEndName, int relatedWorkItemId)
        {
            this.LinkTypeEnd = new WorkItemLinkTypeEnd(linkTypeEndName);
            this.RelatedWorkItemId = relatedWorkItemId;
        }

        public WorkItemLinkTypeEnd LinkTypeEnd { get; private set; }

        public int RelatedWorkItemId { get; private set; }
    }

    /// <summary>
    /// One end of a link type, such as "Parent".
    /// </summary>
    public class WorkItemLinkTypeEnd
    {
        internal WorkItemLinkTypeEnd(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// One row of a link query's answer: the work item it reaches.
    /// </summary>
    public class WorkItemLinkInfo
    {
        public int TargetId { get; internal set; }
    }

    /// <summary>
    /// The work items that a flat query answers.
    /// </summary>
    public class WorkItemCollection : ReadOnlyCollection<WorkItem>
    {
        internal WorkItemCollection(IList<WorkItem> workItems) : base(workItems)
        {
        }
    }
}
