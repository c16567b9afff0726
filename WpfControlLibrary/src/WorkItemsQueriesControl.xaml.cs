/*
 * Builds a WPF tree of work item queries from a QueryHierarchy and reports the query text of
 * whichever node the user selects. BuildQueryTree stores the project name and adds one root node
 * labelled with it; folders recurse into their subfolders and queries, and each header is an icon
 * plus name chosen by folder or query kind. Query nodes keep their QueryDefinition in Tag, which
 * the selection handler uses to tell them apart from folders. On selection, SelectionChanged
 * receives the query text with @project replaced by the quoted project name, or an empty string
 * for folders and the root.
 */
using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfControlLibrary
{
	/// <summary>
	/// Receives the resolved query text, or an empty string when the selected node is not a query.
	/// </summary>
	public delegate void SelectionChangeEventHandler(string query);

	public partial class WorkItemsQueriesControl
	{
		private enum QueryTypes
		{
			Folder,
			MyQ,
			TeamQ,
			FView,
			DView,
			HView,
			None
		}

		public event SelectionChangeEventHandler SelectionChanged;

		private string projectName;

		public WorkItemsQueriesControl()
		{
			InitializeComponent();
		}

		public void BuildQueryTree(QueryHierarchy queryHierarchy, String project)
		{
			projectName = project;

			BuildQueryHierarchy(queryHierarchy, project);
		}

		private void BuildQueryHierarchy(QueryHierarchy queryHierarchy, String project)
		{
			// Every call adds another root; roots from earlier calls stay in Queries.
			var root = new TreeViewItem { IsExpanded = true, Header = project };

			foreach (QueryFolder folder in queryHierarchy)
			{
				DefineFolder(folder, root);
			}

			Queries.Items.Add(root);
		}

		private void DefineFolder(QueryFolder folder, TreeViewItem father)
		{
			var branch = new TreeViewItem { IsExpanded = true };

			var type = QueryTypes.Folder;
			// The personal check runs first, so a personal folder named "Team Queries" still gets
			// the MyQ icon.
			if (folder.IsPersonal)
			{
				type = QueryTypes.MyQ;
			}
			else if (folder.Name == "Team Queries")
			{
				type = QueryTypes.TeamQ;
			}

			branch.Header = CreateTreeItem(folder.Name, type);

			father.Items.Add(branch);

			foreach (QueryItem item in folder)
			{
				// Only an exact QueryFolder type recurses; every other item is cast to
				// QueryDefinition.
				if (item.GetType() == typeof(QueryFolder))
				{
					DefineFolder((QueryFolder)item, branch);
				}
				else
				{
					DefineQuery((QueryDefinition)item, branch);
				}
			}
		}

		private static StackPanel CreateTreeItem(string value, QueryTypes type)
		{
			var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2, 2, 0, 2) };

			var image = new Image
							{
								Stretch = Stretch.Uniform,
								Source = GetImage(type),
								Margin = new Thickness(0, 0, 5, 0)
							};

			var textBlock = new TextBlock { Text = value };

			stackPanel.Children.Add(image);
			stackPanel.Children.Add(textBlock);

			return stackPanel;
		}

		private void DefineQuery(QueryDefinition query, TreeViewItem father)
		{
			var branch = new TreeViewItem { IsExpanded = true };

			QueryTypes type;
			switch (query.QueryType)
			{
				case QueryType.List:
					type = QueryTypes.FView;

					break;
				case QueryType.Tree:
					type = QueryTypes.DView;

					break;
				case QueryType.OneHop:
					type = QueryTypes.HView;

					break;
				default:
					type = QueryTypes.None;

					break;
			}

			branch.Header = CreateTreeItem(query.Name, type);

			// A non-null Tag is what marks this node as a query when it is selected.
			branch.Tag = query;

			father.Items.Add(branch);
		}

		private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var treeView = (TreeView)sender;

			var queryText = String.Empty;

			var selectedNode = (TreeViewItem)treeView.SelectedItem;

			if (selectedNode != null)
			{
				if (selectedNode.Tag != null)
				{
					queryText = ((QueryDefinition)selectedNode.Tag).QueryText;
					// Embedded quotes are doubled, e.g. project A'B gives 'A''B', so the inserted
					// literal stays closed.
					queryText = queryText.Replace("@project", "'" + (projectName ?? String.Empty).Replace("'", "''") + "'");
				}
			}

			// Raised for every selection change, including folders, which pass an empty string.
			if (SelectionChanged != null)
			{
				SelectionChanged(queryText);
			}
		}

		private static BitmapSource GetImage(QueryTypes type)
		{
			switch (type)
			{
				case QueryTypes.MyQ:
					return DisplayImage.GetImageSource(Properties.Resources.MyQ);
				case QueryTypes.TeamQ:
					return DisplayImage.GetImageSource(Properties.Resources.TeamQ);
				case QueryTypes.Folder:
					return DisplayImage.GetImageSource(Properties.Resources.Folder);
				case QueryTypes.FView:
					return DisplayImage.GetImageSource(Properties.Resources.FView);
				case QueryTypes.DView:
					return DisplayImage.GetImageSource(Properties.Resources.DView);
				case QueryTypes.HView:
					return DisplayImage.GetImageSource(Properties.Resources.HView);
				default:
					// QueryTypes.None yields no image, so the header shows only its text.
					return null;
			}
		}
	}
}
