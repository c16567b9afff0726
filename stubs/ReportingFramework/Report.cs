// Stand-in for the ReportingFramework library, which no package registry here serves. A report
// holds its DataTemplates as resources and lays its rows out on A4 pages, each page starting with
// a header.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ReportingFramework
{
    /// <summary>
    /// A report: the DataTemplates that show its page header and rows, keyed by their data types.
    /// It is no visual element, so a list of reports shows their names.
    /// </summary>
    public class Report : ResourceDictionary
    {
        // A4 at 96 dpi, and the margin around each page's content.
        private static readonly Size PageSize = new Size(793.7, 1122.5);
        private const double PageMargin = 48;

        /// <summary>
        /// Fills pages, numbered from 1, with rows in their order until the next one would not fit.
        /// </summary>
        protected FixedDocument GenerateReport(Func<int, object> pageHeader, IEnumerable<object> rows)
        {
            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = PageSize;
            WrapPanel rowPanel = this.AddPage(document, pageHeader);
            foreach (object row in rows)
            {
                ContentPresenter presenter = this.Present(row);
                rowPanel.Children.Add(presenter);
                // Adding a row invalidates only the row panel, so the content is invalidated too
                // before it measures again; it measures with its margins, so it must fit the page.
                var content = (FrameworkElement)rowPanel.Parent;
                content.InvalidateMeasure();
                content.Measure(new Size(PageSize.Width, double.PositiveInfinity));
                // A row too tall for an empty page stays alone on its page.
                if (content.DesiredSize.Height > PageSize.Height && rowPanel.Children.Count > 1)
                {
                    rowPanel.Children.Remove(presenter);
                    rowPanel = this.AddPage(document, pageHeader);
                    rowPanel.Children.Add(presenter);
                }
            }
            return document;
        }

        /// <summary>
        /// Adds a page that starts with its header, and answers the panel that takes its rows.
        /// </summary>
        private WrapPanel AddPage(FixedDocument document, Func<int, object> pageHeader)
        {
            var rowPanel = new WrapPanel();
            var content = new StackPanel { Width = PageSize.Width - 2 * PageMargin, Margin = new Thickness(PageMargin) };
            content.Children.Add(this.Present(pageHeader(document.Pages.Count + 1)));
            content.Children.Add(rowPanel);
            var page = new FixedPage { Width = PageSize.Width, Height = PageSize.Height };
            page.Children.Add(content);
            document.Pages.Add(new PageContent { Child = page });
            return rowPanel;
        }

        private ContentPresenter Present(object item)
        {
            return new ContentPresenter { Content = item, ContentTemplate = (DataTemplate)this[new DataTemplateKey(item.GetType())] };
        }
    }
}
