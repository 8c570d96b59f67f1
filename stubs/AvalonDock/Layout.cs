// Stand-in for AvalonDock, which the registry does not serve: no docking, only plain WPF controls
// with the members that Shangri-la Studio uses. Panels lay their children out in equal cells and
// panes are tab controls.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]

namespace Xceed.Wpf.AvalonDock
{
    public class DockingManager : ContentControl
    {
    }
}

namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutRoot : ContentControl
    {
    }

    public class LayoutPanel : UniformGrid
    {
        public Orientation Orientation
        {
            get { return Rows == 1 ? Orientation.Horizontal : Orientation.Vertical; }
            set
            {
                Rows = value == Orientation.Horizontal ? 1 : 0;
                Columns = value == Orientation.Horizontal ? 0 : 1;
            }
        }
    }

    [ContentProperty("Children")]
    public class LayoutPane : TabControl
    {
        public ObservableCollection<LayoutContent> Children { get; } = new ObservableCollection<LayoutContent>();

        public LayoutPane()
        {
            ItemsSource = Children;
        }

        public int SelectedContentIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public new LayoutContent SelectedContent
        {
            get { return SelectedItem as LayoutContent; }
        }

        public int IndexOfChild(LayoutContent content)
        {
            return Children.IndexOf(content);
        }
    }

    public class LayoutDocumentPane : LayoutPane
    {
    }

    public class LayoutAnchorablePane : LayoutPane
    {
        /// <summary>
        /// Only stored in this stub and read by nothing, so unlike in AvalonDock they do not size
        /// the docked pane.
        /// </summary>
        public GridLength DockWidth { get; set; }

        public GridLength DockHeight { get; set; }
    }

    public class LayoutContent : TabItem
    {
        public string Title
        {
            // Title here is the tab Header, so a non-string Header reads back as null. In
            // AvalonDock, Title is its own string property.
            get { return Header as string; }
            set { Header = value; }
        }

        public string ContentId { get; set; }

        public bool CanClose { get; set; } = true;

        public void Close()
        {
            var pane = ItemsControl.ItemsControlFromItemContainer(this) as LayoutPane;
            if (CanClose && pane != null)
            {
                pane.Children.Remove(this);
            }
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public class LayoutAnchorable : LayoutContent
    {
    }
}
