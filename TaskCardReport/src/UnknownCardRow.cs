/*
 * Holds any work item whose type is not a backlog item, task or bug, as Create's fallback.
 */
using Microsoft.TeamFoundation.WorkItemTracking;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TaskCardReport
{
    public class UnknownCardRow
    {
        public UnknownCardRow(WorkItem workItem)
        {
            this.WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }
    }
}
