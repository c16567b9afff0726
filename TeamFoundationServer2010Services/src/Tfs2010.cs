/*
 * Exports Team Foundation Server 2010 to the host as a task-server service: the user picks one
 * team project, chooses a query in a user control, and the query's work items come back as report
 * items. The calls depend on each other's fields. OpenProject sets the project, work item store
 * and type list. CreateUserControl then builds the query tree from that store, and WorkItems and
 * SelectedReport read from the control it created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using TaskServerServiceInterface;
using ReportInterface;

namespace TeamFoundationServer2010Services
{
    [Export(typeof(ITaskServerService))]
    public class Tfs2010 : ITaskServerService
    {
        const string descriptionKey = "Description";
        const string descriptionHtmlKey = "Description HTML";

        ProjectInfo projInfo;
        WorkItemStore workItemStoreService;
        WorkItemTypeCollection wiTypes;
        Tfs2010UserControl uc;

        public Tfs2010()
        {
        }

        public string Name
        {
            get { return "Team Foundation Server 2010"; }
        }

        public bool IsInstalled
        {
            get
            {
                // Any exception while creating or disposing a picker reports the service as not
                // installed.
                try
                {
                    using (var ps = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false))
                    {
                    }                 
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }

        public System.Windows.Controls.UserControl CreateUserControl(IEnumerable<IReport> reports)
        {
            uc = new Tfs2010UserControl(reports);
            // Reads the selected project's query hierarchy, so OpenProject must already have
            // succeeded.
            uc.BuildQueryTree(workItemStoreService.Projects[projInfo.Name].QueryHierarchy, projInfo.Name);
            uc.workItemStoreService = workItemStoreService;
            return uc;
        }

        public void OpenProject(Window window)
        {
            using (TeamProjectPicker tpp = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false))
            {
                // The native handle of the WPF window is wrapped so it can be passed as the owner
                // of the dialog.
                var windowWrapper = new WindowWrapper(new WindowInteropHelper(window).Handle);
                var result = tpp.ShowDialog(windowWrapper);
                // Cancelling the dialog leaves all earlier project state as it was.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // The picker runs in single-project mode, so only the first selection is used.
                    projInfo = tpp.SelectedProjects[0];
                    workItemStoreService = tpp.SelectedTeamProjectCollection.GetService<WorkItemStore>();
                    // A matching name sets the type list and stops the loop. Each non-matching
                    // project clears it, so it ends null when no project matches.
                    foreach (Project project in workItemStoreService.Projects)
                    {
                        if (project.Name == projInfo.Name)
                        {
                            wiTypes = project.WorkItemTypes;
                            break;
                        }
                        wiTypes = null;
                    }
                }
            }
        }

        public bool IsProjectSelected
        {
            get
            {
                // Becomes true after the first dialog confirmed with OK.
                return !(projInfo == null);
            }
        }

        public System.Collections.Generic.IEnumerable<string> WorkItemTypeCollection
        {
            get
            {
                List<string> result = new List<string>();
                // Reads the list set in OpenProject, which is null if the project name was not
                // found there.
                foreach (WorkItemType wiType in wiTypes)
                {
                    result.Add(wiType.Name);
                }

                return result;
            }
        }

        public List<ReportItem> WorkItems
        {
            get
            {
                List<ReportItem> result = new List<ReportItem>();
                // Work items come from the query chosen in the control, so CreateUserControl must
                // have run.
                foreach (var item in uc.WorkItems)
                {
                    ReportItem reportItem = new ReportItem
                        {
                            Id = item.Id.ToString(),
                            Title = item.Title,
                            Type = item.Type.Name,
                            State = item.State,
                            Description = GetDescription(item)                            
                        };

                    // Only the first link whose end is named "Parent" is used. With none, ParentId
                    // is left unset.
                    var parent = item.Links.OfType<RelatedLink>().Where(relatedLink => relatedLink.LinkTypeEnd.Name == "Parent");
                    foreach (RelatedLink relatedLink in parent)
                    {
                        reportItem.ParentId = relatedLink.RelatedWorkItemId.ToString();
                        break;
                    }

                    // Every field is copied by its name, and the iteration and area paths are then
                    // added under their own keys.
                    foreach (Field field in item.Fields)
                    {
                        reportItem.Fields.Add(field.Name, field.Value);
                    }
                    reportItem.Fields.Add("IterationPath", item.IterationPath);
                    reportItem.Fields.Add("AreaPath", item.AreaPath);
                    result.Add(reportItem);
                }
                return result;
            }
        }

        /// <summary>
        /// Prefers the plain "Description" field and falls back to the HTML one with its tags
        /// stripped. A work item with neither gets an empty string.
        /// </summary>
        private string GetDescription(WorkItem workItem)
        {
            if (workItem.Fields.Contains(descriptionKey))
            {
                return Convert.ToString(workItem.Fields[descriptionKey].Value);
            }
            if (workItem.Fields.Contains(descriptionHtmlKey))
            {
                var value = Convert.ToString(workItem.Fields[descriptionHtmlKey].Value);
                return HtmlRemoval.StripTagsRegex(value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Delegates to the control created by CreateUserControl.
        /// </summary>
        public IReport SelectedReport { get { return uc.SelectedReport; } }
    }
}
