/*
 * Shows release notes read-only in a multiline text box inside a group box, with an OK button that
 * closes the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace BraveLix
{
    public class ReleaseNotesDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxFeatures;
        private System.Windows.Forms.TextBox textBoxFeatures;

        public ReleaseNotesDialog(string release_notes)
        {
            InitializeComponent();

            // These resource strings replace the texts that InitializeComponent has just set.
            Text = PluginExtension.Instance.ResourceManager.GetString("ReleaseNotesDialogTitle");
            groupBoxFeatures.Text = PluginExtension.Instance.ResourceManager.GetString("ReleaseNotesDialogGroupBoxFeatures");
            buttonOK.Text = PluginExtension.Instance.ResourceManager.GetString("ReleaseNotesDialogButtonOK");

            // Null or empty notes leave the box empty. For "x" LF "y" CRLF "z" the result is "x"
            // CRLF "y" CRLF "z"; turning CRLF into LF first keeps the second Replace from
            // producing CR CRLF.
            if (!string.IsNullOrEmpty(release_notes))
            {
                // A multiline TextBox breaks lines only on CRLF, so bare LF endings are converted;
                // CRLF endings stay as they are.
                textBoxFeatures.Text = release_notes.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The window icon is read from the form's resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BraveLix.ReleaseNotesDialog));
            buttonOK = new System.Windows.Forms.Button();
            groupBoxFeatures = new System.Windows.Forms.GroupBox();
            textBoxFeatures = new System.Windows.Forms.TextBox();
            groupBoxFeatures.SuspendLayout();
            this.SuspendLayout();

            buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;

            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(266, 627);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;

            groupBoxFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));

            groupBoxFeatures.Controls.Add(textBoxFeatures);
            groupBoxFeatures.Location = new System.Drawing.Point(13, 13);
            groupBoxFeatures.Name = "groupBoxFeatures";
            groupBoxFeatures.Size = new System.Drawing.Size(581, 608);
            groupBoxFeatures.TabIndex = 1;
            groupBoxFeatures.TabStop = false;
            groupBoxFeatures.Text = "Features";

            textBoxFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));

            textBoxFeatures.Location = new System.Drawing.Point(7, 20);
            textBoxFeatures.Multiline = true;
            textBoxFeatures.Name = "textBoxFeatures";
            textBoxFeatures.ReadOnly = true;
            textBoxFeatures.Size = new System.Drawing.Size(568, 582);
            textBoxFeatures.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 662);
            this.Controls.Add(this.groupBoxFeatures);
            this.Controls.Add(this.buttonOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReleaseNotesDialog";
            this.Text = "Release Notes";
            groupBoxFeatures.ResumeLayout(false);
            groupBoxFeatures.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
