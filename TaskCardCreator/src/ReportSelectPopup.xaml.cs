/*
 * Shows a dialog that lists report descriptions and returns the chosen report. The constructor
 * fills the list box with each description and keeps the reports in a parallel list; the button
 * looks up the report whose description is the selected item, stores it in SelectedReport and
 * closes with a true dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;

using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.Client;
using System.Windows.Forms;
using WorkItemReportInterface;

namespace TaskCardCreator
{
    /// <summary>
    /// Interaction logic for ReportSelectPopup.xaml
    /// </summary>
    public partial class ReportSelectPopup : Window
    {
        public IWorkItemReport SelectedReport;
        private List<IWorkItemReport> localReportList = new List<IWorkItemReport>();

        public ReportSelectPopup(IEnumerable<IWorkItemReport> reports)
        {
            InitializeComponent();

            foreach (var report in reports)
            {
                reportListBox.Items.Add(report.Description);
                localReportList.Add(report);
            }

            // Preselects the first entry so clicking without choosing still yields a report.
            reportListBox.SelectedIndex = 0;
        }
                

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            object selected = reportListBox.SelectedItem;
            // The cast makes this a reference comparison against the description object added to
            // the list box; FirstOrDefault takes the first match and leaves null when none
            // matches.
            SelectedReport = localReportList.Where(r => (object)r.Description == selected).FirstOrDefault();

            this.DialogResult = true;
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops it from routing further.
            e.Handled = true;
        }
    }
}
