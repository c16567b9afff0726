/*
 * Holds a "Product Backlog Item" work item; TaskCardReportTemplate.Create builds one for each item
 * of that type.
 */
using Microsoft.TeamFoundation.WorkItemTracking;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TaskCardReport
{
    public class ProductBacklogItemCardRow
    {
        public ProductBacklogItemCardRow(WorkItem workItem)
        {
            this.WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }
    }
}
