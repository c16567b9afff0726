/*
 * WPF value converter that turns a bound work item into its parent's id as text, or "-" when it
 * has no parent link; converting back is not supported.
 */
using System;
using System.Windows.Data;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TaskCardReport.Converters
{
    /// <summary>
    /// Converts workitem links to parent id
    /// </summary>
    class ParentIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var workItem = value as WorkItem;
            foreach(var link in workItem.Links)
            {
                var parent = link as RelatedLink;
                // Only related links whose link-type end is named "Parent" count, and the first
                // one found wins, e.g. a parent with id 42 yields "42".
                if(parent != null && parent.LinkTypeEnd.Name == "Parent")
                    return parent.RelatedWorkItemId.ToString();
            }
            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
