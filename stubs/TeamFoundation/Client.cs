// Stand-in for the TFS 2010 client's project picker (Microsoft.TeamFoundation.Client), which no
// package registry here serves. It shows no dialog: it loads the collection from
// TeamProjectCollection.xml beside the program and selects its first project.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.Client
{
    /// <summary>
    /// How many projects the picker lets the user choose.
    /// </summary>
    public enum TeamProjectPickerMode
    {
        SingleProject
    }

    /// <summary>
    /// Picks a team project from the collection held in TeamProjectCollection.xml.
    /// </summary>
    public class TeamProjectPicker : IDisposable
    {
        public TeamProjectPicker(TeamProjectPickerMode mode, bool disableCollectionChange)
        {
        }

        public ProjectInfo[] SelectedProjects { get; private set; }

        public TfsTeamProjectCollection SelectedTeamProjectCollection { get; private set; }

        /// <summary>
        /// Answers Cancel where the file is missing or holds no project.
        /// </summary>
        public DialogResult ShowDialog()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeamProjectCollection.xml");
            if (!File.Exists(path))
            {
                return DialogResult.Cancel;
            }
            XElement collection = XElement.Load(path);
            XElement project = collection.Element("Project");
            if (project == null)
            {
                return DialogResult.Cancel;
            }
            this.SelectedProjects = new[] { new ProjectInfo((string)project.Attribute("Name")) };
            this.SelectedTeamProjectCollection = new TfsTeamProjectCollection(new WorkItemStore(collection));
            return DialogResult.OK;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The collection that the picker loaded, serving its work item store.
    /// </summary>
    public class TfsTeamProjectCollection
    {
        private readonly WorkItemStore workItemStore;

        internal TfsTeamProjectCollection(WorkItemStore workItemStore)
        {
            this.workItemStore = workItemStore;
        }

        public T GetService<T>() where T : class
        {
            return this.workItemStore as T;
        }
    }
}

namespace Microsoft.TeamFoundation.Server
{
    /// <summary>
    /// A project chosen in the picker.
    /// </summary>
    public class ProjectInfo
    {
        internal ProjectInfo(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
