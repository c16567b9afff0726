using System.Collections.Generic;
using System.Windows.Documents;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace WorkItemReportInterface
{
    /// <summary>
    /// A report that the program can make from the chosen work items.
    /// </summary>
    public interface IWorkItemReport
    {
        string Description { get; }

        FixedDocument Create(IEnumerable<WorkItem> data);
    }
}
