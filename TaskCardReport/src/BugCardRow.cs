/*
 * Holds a "Bug" work item; TaskCardReportTemplate.Create builds one per bug, giving bugs their own
 * row type.
 */
using Microsoft.TeamFoundation.WorkItemTracking;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TaskCardReport
{
    public class BugCardRow
    {
        public BugCardRow(WorkItem workItem)
        {
            this.WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }
    }
}
