/*
 * WinForms properties panel that embeds a WPF UserControl through an ElementHost. After the
 * designer layout runs, the WPF control becomes the host's child. Both the host and this control
 * are then docked to fill, and the control is registered for the client's automatic theming.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    public class SmartClientPropertiesUserControl : PropertiesUserControl, IUIControl
    {
        private IContainer components;
        private ElementHost elementHost1;

        public SmartClientPropertiesUserControl(UserControl wpfUserControl)
        {
            WpfUserControl = wpfUserControl;
            InitializeComponent();
            // The child must be assigned after InitializeComponent, which creates elementHost1 and
            // sets its Child to null.
            elementHost1.Child = wpfUserControl;
            elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            Dock = System.Windows.Forms.DockStyle.Fill;
            base.Update();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        public UserControl WpfUserControl { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.BackColor = System.Drawing.SystemColors.Control;
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(400, 600);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // SmartClientPropertiesUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.elementHost1);
            this.Name = "SmartClientSidePanelHostUserControl";
            this.Size = new System.Drawing.Size(400, 600);
            this.ResumeLayout(false);
        }
    }
}
