/*
 * WinForms view item that embeds a WPF UserControl through an ElementHost so it can be shown in a
 * Smart Client view. The constructor runs the designer layout and, if asked, switches to
 * content-driven sizing. It then attaches the WPF control, docks itself to fill its parent and
 * registers for the client's automatic theming.
 */
using System.ComponentModel;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using VideoOS.Platform.Client;
using VideoOS.Platform;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    public class SmartClientHostUserControl : ViewItemUserControl, IUIControl
    {
        private IContainer components;
        private ElementHost elementHost1;

        public UserControl WpfUserControl { get; private set; }

        public SmartClientHostUserControl(UserControl wpfUserControl, bool useControlSize = false)
        {
            WpfUserControl = wpfUserControl;
            InitializeComponent();

            // With useControlSize the control grows and shrinks to fit the WPF content. The host
            // is set to 1x1 so the designer's 701x498 size is not left as its starting size.
            if (useControlSize)
            {
                AutoSize = true;
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                elementHost1.AutoSize = true;
                elementHost1.Height = 1;
                elementHost1.Width = 1;
            }

            elementHost1.Child = wpfUserControl;
            Dock = System.Windows.Forms.DockStyle.Fill;
            base.Update();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        /// <summary>
        /// Hides the Smart Client view item toolbar for this view.
        /// </summary>
        public override bool ShowToolbar => false;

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
            this.elementHost1.Size = new System.Drawing.Size(701, 498);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // SmartClientHostUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.elementHost1);
            this.Name = "HostUserControl";
            this.Size = new System.Drawing.Size(701, 498);
            this.ResumeLayout(false);

        }
    }
}
