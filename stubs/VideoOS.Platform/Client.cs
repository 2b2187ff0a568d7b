/*
 * Plain stand-in for the Smart Client part of the plug-in SDK (not served): the view item, side
 * panel and workspace plug-in types that a Smart Client plug-in hands its host, and plain WinForms
 * user controls where the SDK has its own. The host that shows them is not rebuilt here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public enum WorkSpaceState
    {
        Normal,
        Setup
    }

    public class ViewItemUserControl : UserControl
    {
        public virtual bool ShowToolbar => true;
    }

    public class PropertiesUserControl : UserControl
    {
    }

    public class SidePanelUserControl : UserControl
    {
    }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        /// <summary>
        /// The host's theming follows the control; there is no theming here.
        /// </summary>
        public void RegisterUIControlForAutoTheming(Control control)
        {
        }
    }

    public abstract class ViewItemManager
    {
        public abstract ViewItemUserControl GenerateViewItemUserControl();
    }

    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract Image Icon { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemManager GenerateViewItemManager();
    }

    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; }
    }

    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract SidePanelUserControl GenerateUserControl();
    }

    public abstract class WorkSpacePlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();

        /// <summary>
        /// The view items that the workspace shows, in order.
        /// </summary>
        public List<ViewItemPlugin> ViewItemPlugins { get; } = new List<ViewItemPlugin>();
    }
}
