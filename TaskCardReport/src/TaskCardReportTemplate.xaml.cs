/*
 * Report that prints work items as cards in a fixed document. Create wraps each work item in a row
 * class chosen by its type name, then hands that list and a per-page info factory to the base
 * Report's GenerateReport, which returns the finished document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Microsoft.TeamFoundation.WorkItemTracking;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using WorkItemReportInterface;

namespace TaskCardReport
{
    public partial class TaskCardReportTemplate : ReportingFramework.Report, IWorkItemReport
    {
        public TaskCardReportTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One constant string, so that ReportSelectPopup finds the report by reference.
        /// </summary>
        public string Description
        {
            get { return "Task cards"; }
        }

        public FixedDocument Create(IEnumerable<WorkItem> data)
        {
            List<object> viewModel = new List<object>();
            foreach (WorkItem item in data)
            {
                // Type names are matched exactly and case-sensitively; any other type, e.g.
                // "Epic", becomes an UnknownCardRow, so no item is dropped.
                if (item.Type.Name == "Product Backlog Item")
                    viewModel.Add(new ProductBacklogItemCardRow(item));
                else if (item.Type.Name == "Task")
                    viewModel.Add(new TaskCardRow(item));
                else if (item.Type.Name == "Bug")
                    viewModel.Add(new BugCardRow(item));
                else
                    viewModel.Add(new UnknownCardRow(item));
            }
            return GenerateReport(
                page => new PageInfo(page, DateTime.Now),
                viewModel);
        }

        /// <summary>
        /// Per-page data made by the factory passed to GenerateReport, holding the page number and
        /// the report time.
        /// </summary>
        public class PageInfo
        {
            public PageInfo(int pageNumber, DateTime reportDate)
            {
                this.PageNumber = pageNumber;
                this.ReportDate = reportDate;
            }

            public int PageNumber
            {
                get;
                set;
            }
            /// <summary>
            /// True only when PageNumber is exactly 1.
            /// </summary>
            public bool IsFirstPage
            {
                get { return this.PageNumber == 1; }
            }
            public DateTime ReportDate
            {
                get;
                set;
            }
        }
    }
}
