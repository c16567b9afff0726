/*
 * Hosts a WPF control that lists the given reports, keeps one selected, and loads work items for a
 * query string off the UI thread. QueriesSelectionChanged shows the progress indicator, clears
 * WorkItems and starts one reused BackgroundWorker. BwDoWork runs the query against
 * workItemStoreService, and BwRunWorkerCompleted copies the results into WorkItems back on the UI
 * thread. A query arriving while the worker is busy is parked in pendingRequest, replacing any
 * earlier one, and started once the current run completes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using WorkItemReportInterface;

namespace TaskCardCreator {

    /// <summary>
    /// ReportPropertyUserControl
    /// </summary>
    public partial class ReportPropertyUserControl : UserControl, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        public WorkItemStore workItemStoreService;

        private IWorkItemReport selectedReport;

        private BackgroundWorker worker;

        /// <summary>
        /// Empty means no query is waiting; only the latest query received while busy is kept.
        /// </summary>
        private string pendingRequest = string.Empty;

        public ObservableCollection<IWorkItemReport> Reports { get; set; }

        public IWorkItemReport SelectedReport {
            get { return selectedReport; }
            set {
                selectedReport = value;
                OnPropertyChanged("SelectedReport");
            }
        }

        public ObservableCollection<WorkItem> WorkItems { get; set; }

        public ReportPropertyUserControl(IEnumerable<IWorkItemReport> reports) {
            // The control is its own binding source, and both collections exist before
            // InitializeComponent so bindings find non-null values.
            this.DataContext = this;
            WorkItems = new ObservableCollection<WorkItem>();
            Reports = new ObservableCollection<IWorkItemReport>();
            InitializeComponent();
            foreach (IWorkItemReport report in reports) {
                Reports.Add(report);
                // The first report in enumeration order becomes the selection; an empty sequence
                // leaves SelectedReport null.
                if (SelectedReport == null) {
                    SelectedReport = report;
                }
            }
        }

        protected void OnPropertyChanged(string name) {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Opens the link with the shell's default handler, and marks the event handled so the
            // control does not navigate itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void QueriesSelectionChanged(string queryString) {
            Logger.Write("Entering QueriesSelectionChanged method");
            progress.Visibility = Visibility.Visible;
            WorkItems.Clear();
            // Created once and reused, so the handlers are attached only one time.
            if (worker == null) {
                worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = false;
                worker.WorkerReportsProgress = false;
                worker.DoWork += BwDoWork;
                worker.RunWorkerCompleted += BwRunWorkerCompleted;
            }
            // A busy worker cannot start again, so the query is saved and replayed from
            // BwRunWorkerCompleted.
            if (worker.IsBusy) {
                pendingRequest = queryString;
                return;
            }
            worker.RunWorkerAsync(queryString);
        }

        private void BwDoWork(object sender, DoWorkEventArgs e) {
            Logger.Write("Entering BwDoWork method");
            // Runs on a thread-pool thread, so results go into a local collection instead of the
            // bound WorkItems.
            ObservableCollection<WorkItem> workItems = new ObservableCollection<WorkItem>();
            string queryString = e.Argument as string;
            // A null or empty query yields an empty result rather than an error.
            if (!string.IsNullOrEmpty(queryString)) {
                Query query = new Query(workItemStoreService, queryString);
                // Link queries return link pairs, so each target is fetched separately: three
                // links mean three GetWorkItem calls, and a target reached by two links appears
                // twice.
                if (query.IsLinkQuery) {
                    WorkItemLinkInfo[] links = query.RunLinkQuery();
                    foreach (WorkItemLinkInfo link in links) {
                        WorkItem workItem = workItemStoreService.GetWorkItem(link.TargetId);
                        workItems.Add(workItem);
                    }
                } else {
                    WorkItemCollection results = query.RunQuery();
                    foreach (WorkItem workItem in results) {
                        workItems.Add(workItem);
                    }
                }
            }
            e.Result = workItems;
        }

        private void BwRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            Logger.Write("Entering BwRunWorkerCompleted method");
            if (!e.Cancelled) {
                // An exception thrown in BwDoWork arrives here and is logged and shown instead of
                // being rethrown.
                if (e.Error != null) {
                    Logger.Write(string.Format("Exception: {0}", e.Error.Message));
                    MessageBox.Show(string.Format("Error: {0}", e.Error.Message));
                } else {
                    ObservableCollection<WorkItem> workItems = (ObservableCollection<WorkItem>)e.Result;
                    Logger.Write(string.Format("Work items loaded: {0}", workItems.Count));
                    foreach (WorkItem workItem in workItems) {
                        WorkItems.Add(workItem);
                    }
                    listView.SelectAll();
                }
            }
            progress.Visibility = Visibility.Collapsed;
            // Replays the parked query; the worker is no longer busy at this point, so the call
            // starts it at once.
            if (pendingRequest != string.Empty) {
                QueriesSelectionChanged(pendingRequest);
                pendingRequest = string.Empty;
            }
        }
    }
}
