/*
 * Builds a fixed-size about box in code and fills it with the plug-in's assembly details.
 * InitializeComponent creates six auto-sized labels stacked 22 pixels apart, plus an OK button
 * that closes the dialog with DialogResult.OK. The constructor then copies the plug-in singleton's
 * six details into those labels.
 */
using System;
using System.Windows.Forms;

namespace BraveLix
{
    /// <summary>
    /// Shows the plug-in's title, version, description, product, copyright and build date.
    /// </summary>
    public class AboutDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelProduct;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Label labelBuildDate;

        public AboutDialog()
        {
            // This must run first, because the labels written below are created here and are null
            // before it.
            InitializeComponent();

            PluginExtension plugin = PluginExtension.Instance;
            Text = plugin.AssemblyTitle;
            labelTitle.Text = plugin.AssemblyTitle;
            labelVersion.Text = plugin.AssemblyVersion;
            labelDescription.Text = plugin.AssemblyDescription;
            labelProduct.Text = plugin.AssemblyProduct;
            labelCopyright.Text = plugin.AssemblyCopyright;
            labelBuildDate.Text = plugin.AssemblyBuildDate;
        }

        /// <summary>
        /// Each label sits at x 12 and its width follows its text.
        /// </summary>
        private Label AddLabel(int top)
        {
            Label label = new System.Windows.Forms.Label();
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(12, top);
            this.Controls.Add(label);
            return label;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            labelTitle = AddLabel(12);
            labelVersion = AddLabel(34);
            labelDescription = AddLabel(56);
            labelProduct = AddLabel(78);
            labelCopyright = AddLabel(100);
            labelBuildDate = AddLabel(122);

            buttonOK = new System.Windows.Forms.Button();
            buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(172, 152);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            this.Controls.Add(buttonOK);

            this.AcceptButton = buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 187);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
