/*
 * Shows a dialog that lists work item reports and loads work items for a query string on a
 * background thread. The constructor fills Reports and preselects the first one.
 * queries_SelectionChanged clears WorkItems, shows the progress indicator and starts one reused
 * BackgroundWorker, or parks the query in pendingRequest while the worker is busy. bw_DoWork runs
 * the query through workItemStoreService. bw_RunWorkerCompleted copies the results into WorkItems
 * on the UI thread, selects them all and then launches any parked query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using WorkItemReportInterface;
using System.Windows.Controls;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using WpfControlLibrary;

namespace TaskCardCreator
{
    /// <summary>
    /// Interaction logic for TaskCardDetailsPopup.xaml
    /// </summary>
    public partial class TaskCardDetailsPopup : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing in this class assigns this field, but bw_DoWork uses it for any non-empty query,
        /// so the caller must set it before a query runs.
        /// </summary>
        public WorkItemStore workItemStoreService;
        public ObservableCollection<IWorkItemReport> Reports { get; set; }
        private IWorkItemReport selectedReport = null;
        public IWorkItemReport SelectedReport
        {
            get { return selectedReport; }
            set
            {
                selectedReport = value;
                OnPropertyChanged("SelectedReport");
            }
        }
        public ObservableCollection<WorkItem> WorkItems { get; set; }
        private BackgroundWorker worker;
        /// <summary>
        /// Holds only the latest query requested while the worker was busy, and empty means none. A
        /// newer request overwrites an older one, so intermediate queries are dropped.
        /// </summary>
        private string pendingRequest = string.Empty;

        public TaskCardDetailsPopup(IEnumerable<IWorkItemReport> reports)
        {
            // The context and both collections are set before InitializeComponent, so XAML
            // bindings find this window and non-null collections.
            this.DataContext = this;
            WorkItems = new ObservableCollection<WorkItem>();
            Reports = new ObservableCollection<IWorkItemReport>();
            InitializeComponent();

            foreach (var report in reports)
            {
                this.Reports.Add(report);
                // Only the first report is preselected, so for reports A, B and C SelectedReport
                // becomes A and PropertyChanged fires once.
                if (this.SelectedReport == null)
                {
                    this.SelectedReport = report;
                }
            }           
        }
        
        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps the last subscriber from detaching between the null check
            // and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this,
                        new PropertyChangedEventArgs(name));
            }
        }

        private void Button_ClickOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Button_ClickCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops further processing of the navigation after the URI
            // is passed to Process.Start.
            e.Handled = true;
        }
        private void queries_SelectionChanged(string queryString)
        {
            Logger.Write("Entering queries_SelectionChanged method");
            this.progress.Visibility = Visibility.Visible;
            // The list is cleared at once, even when the query is only parked as pending.
            this.WorkItems.Clear();

            // The worker is created lazily and reused, and its handlers are attached only at
            // creation, so they never run twice per job.
            if (this.worker == null)
            {
                this.worker = new BackgroundWorker();
                this.worker.WorkerSupportsCancellation = false;
                this.worker.WorkerReportsProgress = false;
                this.worker.DoWork += new DoWorkEventHandler(bw_DoWork);
                this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    bw_RunWorkerCompleted);
            }

            if (this.worker.IsBusy)
            {
                // We don't block the UI, so the last query entered by the user is
                // kept as pending. As the BackgroundWorker will issue a
                // RunWorkerCompleted in any case we will eventually enter that
                // method and be able to process the pending request and launch it.
                this.pendingRequest = queryString;
            }
            else
            {
                this.worker.RunWorkerAsync(queryString);
            }
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Write("Entering bw_DoWork method");
            // Results go into a local collection because this runs off the UI thread, and the
            // bound WorkItems is only touched in the completion handler.
            var workItems = new ObservableCollection<WorkItem>();
            if (!string.IsNullOrEmpty((string)e.Argument))
            {
                Query wiQuery = new Query(this.workItemStoreService, (string)e.Argument);
                // A link query yields link info rather than work items, so each target is fetched
                // with its own GetWorkItem call, and a target reached by several links is added
                // once per link.
                if (wiQuery.IsLinkQuery)
                {
                    WorkItemLinkInfo[] links = wiQuery.RunLinkQuery();
                    foreach (WorkItemLinkInfo link in links)
                    {
                        var targetWorkItem = this.workItemStoreService.GetWorkItem(
                            link.TargetId);
                        workItems.Add(targetWorkItem);
                    }
                }
                else
                {
                    WorkItemCollection witemsFromTfsQuery = wiQuery.RunQuery();
                    foreach (WorkItem witem in witemsFromTfsQuery)
                    {
                        workItems.Add(witem);
                    }
                }
            }

            e.Result = workItems;
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.Write("Entering bw_RunWorkerCompleted method");
            if (!e.Cancelled)
            {
                // An exception thrown in bw_DoWork arrives here as e.Error; it is logged and
                // shown, and no items are added.
                if (e.Error != null)
                {
                    Logger.Write(string.Format("Exception: {0}", e.Error.Message));
                    MessageBox.Show(string.Format("Error: {0}", e.Error.Message));
                }
                else
                {
                    var workItems = (ObservableCollection<WorkItem>)e.Result;
                    Logger.Write(string.Format("Work items loaded: {0}", workItems.Count));
                    foreach (WorkItem workItem in workItems)
                    {
                        this.WorkItems.Add(workItem);
                    }
                    // Every loaded work item starts out selected.
                    this.listView.SelectAll();
                }
            }
            this.progress.Visibility = Visibility.Hidden;
            // By now the worker is no longer busy, so the call starts the parked query instead of
            // parking it again. It also clears the items just added, so only the newest query's
            // results remain.
            if (this.pendingRequest != string.Empty)
            {
                this.queries_SelectionChanged(this.pendingRequest);
                this.pendingRequest = string.Empty;
            }
        }
    }
}
