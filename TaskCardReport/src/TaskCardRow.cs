/*
 * Holds a "Task" work item; TaskCardReportTemplate.Create builds one for each item of that type.
 */
using Microsoft.TeamFoundation.WorkItemTracking;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TaskCardReport
{
    public class TaskCardRow
    {
        public TaskCardRow(WorkItem workItem)
        {
            this.WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }
    }
}
