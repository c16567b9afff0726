// Stand-in for the TFS 2010 client's Query (Microsoft.TeamFoundation.WorkItemTracking.Client),
// which no package registry here serves. It evaluates a small part of WIQL against the work items
// of TeamProjectCollection.xml and refuses the rest with a NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    /// <summary>
    /// A WIQL query: "SELECT … FROM WorkItems [WHERE …] [ORDER BY …]" is flat, "FROM WorkItemLinks"
    /// is a link query of parents ([Source]) and their children ([Target]). Conditions are
    /// [Field] = 'value', joined with AND; a field is matched against the work item's attribute
    /// named by the part of its reference name after the last dot.
    /// </summary>
    public class Query
    {
        private static readonly Regex Statement = new Regex(
            @"^\s*SELECT\s+.+?\s+FROM\s+(?<source>WorkItems|WorkItemLinks)(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>.+?))?(?:\s+MODE\s*\([^)]*\))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Condition = new Regex(
            @"\G\s*(?:[()]|AND\b|(?:\[(?<end>Source|Target)\]\.)?\[(?<field>[^\]]+)\]\s*=\s*'(?<value>(?:[^']|'')*)')\s*",
            RegexOptions.IgnoreCase);

        private static readonly Regex OrderKey = new Regex(
            @"^\s*\[(?<field>[^\]]+)\](?:\s+(?<direction>ASC|DESC))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly WorkItemStore store;
        private readonly List<KeyValuePair<string, string>> sourceConditions = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> targetConditions = new List<KeyValuePair<string, string>>();
        private readonly List<Match> orderKeys = new List<Match>();

        public Query(WorkItemStore store, string wiql)
        {
            this.store = store;
            Match statement = Statement.Match(wiql);
            if (!statement.Success)
            {
                throw new NotSupportedException("WIQL not supported: " + wiql);
            }
            this.IsLinkQuery = statement.Groups["source"].Value.Equals("WorkItemLinks", StringComparison.OrdinalIgnoreCase);

            string where = statement.Groups["where"].Value;
            for (int position = 0; position < where.Length; )
            {
                Match condition = Condition.Match(where, position);
                if (!condition.Success || (condition.Groups["end"].Success && !this.IsLinkQuery))
                {
                    throw new NotSupportedException("WIQL not supported: " + where.Substring(position));
                }
                position += condition.Length;
                string field = condition.Groups["field"].Value;
                // The link type is passed over: every link is taken as parent to child.
                if (!condition.Groups["field"].Success || field.Equals("System.Links.LinkType", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var fieldCondition = new KeyValuePair<string, string>(
                    field.Substring(field.LastIndexOf('.') + 1), condition.Groups["value"].Value.Replace("''", "'"));
                if (condition.Groups["end"].Value.Equals("Target", StringComparison.OrdinalIgnoreCase))
                {
                    this.targetConditions.Add(fieldCondition);
                }
                else
                {
                    this.sourceConditions.Add(fieldCondition);
                }
            }

            if (statement.Groups["order"].Success)
            {
                foreach (string key in statement.Groups["order"].Value.Split(','))
                {
                    Match orderKey = OrderKey.Match(key);
                    if (!orderKey.Success)
                    {
                        throw new NotSupportedException("WIQL not supported: ORDER BY " + key);
                    }
                    this.orderKeys.Add(orderKey);
                }
            }
        }

        public bool IsLinkQuery { get; private set; }

        public WorkItemCollection RunQuery()
        {
            return new WorkItemCollection(this.Ordered().Where(w => Matches(w, this.sourceConditions)).ToList());
        }

        /// <summary>
        /// Answers each matching parent, each followed by its matching children.
        /// </summary>
        public WorkItemLinkInfo[] RunLinkQuery()
        {
            List<WorkItem> workItems = this.Ordered().ToList();
            var links = new List<WorkItemLinkInfo>();
            foreach (WorkItem parent in workItems.Where(w => Matches(w, this.sourceConditions)))
            {
                links.Add(new WorkItemLinkInfo { TargetId = parent.Id });
                string parentId = parent.Id.ToString();
                foreach (WorkItem child in workItems.Where(w => w.GetField("Parent") == parentId && Matches(w, this.targetConditions)))
                {
                    links.Add(new WorkItemLinkInfo { TargetId = child.Id });
                }
            }
            return links.ToArray();
        }

        private static bool Matches(WorkItem workItem, IEnumerable<KeyValuePair<string, string>> conditions)
        {
            return conditions.All(c => string.Equals(workItem.GetField(c.Key), c.Value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The store's work items sorted by the ORDER BY keys; numbers compare as numbers.
        /// </summary>
        private IEnumerable<WorkItem> Ordered()
        {
            IEnumerable<WorkItem> workItems = this.store.WorkItems;
            Comparer<string> comparer = Comparer<string>.Create(CompareValues);
            // Stable sorts applied from the last key to the first sort by all the keys.
            foreach (Match orderKey in Enumerable.Reverse(this.orderKeys))
            {
                string field = orderKey.Groups["field"].Value;
                field = field.Substring(field.LastIndexOf('.') + 1);
                workItems = orderKey.Groups["direction"].Value.Equals("DESC", StringComparison.OrdinalIgnoreCase)
                    ? workItems.OrderByDescending(w => w.GetField(field), comparer)
                    : workItems.OrderBy(w => w.GetField(field), comparer);
            }
            return workItems;
        }

        private static int CompareValues(string x, string y)
        {
            int first, second;
            if (int.TryParse(x, out first) && int.TryParse(y, out second))
            {
                return first.CompareTo(second);
            }
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
