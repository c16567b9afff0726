/*
 * Turns one startup event into a chain of modal dialogs whose results feed each other. The
 * picker's work item store and project name fill the details popup's query tree, and the report
 * chosen first is preset there. The report used is the one the details popup finally holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using TaskCardReport;
using WorkItemReportInterface;

namespace TaskCardCreator
{
    /// <summary>
    /// Interaction logic for App.xaml: the report, the project, the work items, then the cards to
    /// print. Cancel at any step, or closing the cards, ends the program.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var reports = new List<IWorkItemReport> { new TaskCardReportTemplate() };

            var reportSelectPopup = new ReportSelectPopup(reports);
            if (reportSelectPopup.ShowDialog() != true)
            {
                this.Shutdown();
                return;
            }

            string projectName;
            WorkItemStore workItemStore;
            using (var picker = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false))
            {
                if (picker.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    this.Shutdown();
                    return;
                }
                // In SingleProject mode one project is chosen on OK, so the first entry is taken.
                projectName = picker.SelectedProjects[0].Name;
                workItemStore = picker.SelectedTeamProjectCollection.GetService<WorkItemStore>();
            }

            var detailsPopup = new TaskCardDetailsPopup(reports);
            detailsPopup.workItemStoreService = workItemStore;
            detailsPopup.SelectedReport = reportSelectPopup.SelectedReport;
            // Projects is keyed by project name, so the picked name must be a key there or the
            // lookup throws.
            detailsPopup.queries.BuildQueryTree(workItemStore.Projects[projectName].QueryHierarchy, projectName);
            if (detailsPopup.ShowDialog() != true)
            {
                this.Shutdown();
                return;
            }

            IWorkItemReport report = detailsPopup.SelectedReport;
            // Each selected list entry must be a WorkItem or the cast throws; the selection order
            // is the order Create receives.
            var viewer = new DocumentViewer { Document = report.Create(detailsPopup.listView.SelectedItems.Cast<WorkItem>()) };
            var window = new Window { Title = report.Description, Content = viewer };
            window.Closed += (s, args) => this.Shutdown();
            window.Show();
        }
    }
}
