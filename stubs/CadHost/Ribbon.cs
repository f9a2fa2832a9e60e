// Stand-in for the CAD host's ribbon (Autodesk.AutoCAD.Ribbon, Autodesk.Windows and
// Autodesk.Internal.Windows): the ribbon as plain objects. The stand-in host shows no ribbon, so it
// creates none and raises none of these events; WPF types appear only in event accessors.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Text { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonSplitButton : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public bool IsLoaded { get; set; }

        public event RoutedEventHandler Loaded { add { } remove { } }

        public event EventHandler BackgroundRenderFinished;
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public string Command { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
    }

    /// <summary>
    /// The content of a ribbon help tooltip.
    /// </summary>
    public class UriKey
    {
    }

    public sealed class ComponentManager
    {
        public static event EventHandler ToolTipOpened;
    }
}

namespace Autodesk.Internal.Windows
{
    public class ToolTip
    {
        public object DataContext { get; set; }
        public object Content { get; set; }

        public void Close()
        {
        }
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A ribbon button that runs Macro as a command.
    /// </summary>
    public class RibbonCommandButton : Autodesk.Windows.RibbonItem
    {
        public string Macro { get; set; }
        public bool IsChecked { get; set; }
    }

    public class RibbonPaletteSet
    {
        public Autodesk.Windows.RibbonControl RibbonControl { get; } = new Autodesk.Windows.RibbonControl();
    }

    public sealed class RibbonServices
    {
        /// <summary>
        /// Null until a ribbon is created.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; set; }

        public static event EventHandler RibbonPaletteSetCreated;
    }
}
