using System.CodeDom;
namespace BraveLix
{
    partial class AvailableUpdatesDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvailableUpdatesDialog));
            this.groupBoxFeatures = new System.Windows.Forms.GroupBox();
            this.groupBoxNewVersion = new System.Windows.Forms.GroupBox();
            this.labelNewVersion = new System.Windows.Forms.Label();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.buttonReleaseNotes = new System.Windows.Forms.Button();
            this.groupBoxLastCheck = new System.Windows.Forms.GroupBox();
            this.buttonApplyUpdates = new System.Windows.Forms.Button();
            this.labelLastCheck = new System.Windows.Forms.Label();
            this.listViewFeatures = new System.Windows.Forms.ListView();
            this.columnHeaderFeature = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBoxFeatures.SuspendLayout();
            this.groupBoxNewVersion.SuspendLayout();
            this.groupBoxLastCheck.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxFeatures
            // 
            this.groupBoxFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFeatures.Controls.Add(this.groupBoxNewVersion);
            this.groupBoxFeatures.Controls.Add(this.groupBoxLastCheck);
            this.groupBoxFeatures.Controls.Add(this.listViewFeatures);
            this.groupBoxFeatures.Location = new System.Drawing.Point(12, 10);
            this.groupBoxFeatures.Name = "groupBoxFeatures";
            this.groupBoxFeatures.Size = new System.Drawing.Size(566, 356);
            this.groupBoxFeatures.TabIndex = 0;
            this.groupBoxFeatures.TabStop = false;
            this.groupBoxFeatures.Text = "Features";
            // 
            // groupBoxNewVersion
            // 
            this.groupBoxNewVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxNewVersion.Controls.Add(this.labelNewVersion);
            this.groupBoxNewVersion.Controls.Add(this.buttonInstall);
            this.groupBoxNewVersion.Controls.Add(this.buttonReleaseNotes);
            this.groupBoxNewVersion.Location = new System.Drawing.Point(6, 296);
            this.groupBoxNewVersion.Name = "groupBoxNewVersion";
            this.groupBoxNewVersion.Size = new System.Drawing.Size(553, 54);
            this.groupBoxNewVersion.TabIndex = 2;
            this.groupBoxNewVersion.TabStop = false;
            // 
            // labelNewVersion
            // 
            this.labelNewVersion.AutoSize = true;
            this.labelNewVersion.Location = new System.Drawing.Point(6, 24);
            this.labelNewVersion.Name = "labelNewVersion";
            this.labelNewVersion.Size = new System.Drawing.Size(99, 13);
            this.labelNewVersion.TabIndex = 2;
            this.labelNewVersion.Text = "New version found:";
            // 
            // buttonInstall
            // 
            this.buttonInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInstall.Location = new System.Drawing.Point(364, 19);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(75, 23);
            this.buttonInstall.TabIndex = 1;
            this.buttonInstall.Text = "Install";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // buttonReleaseNotes
            // 
            this.buttonReleaseNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReleaseNotes.Location = new System.Drawing.Point(445, 19);
            this.buttonReleaseNotes.Name = "buttonReleaseNotes";
            this.buttonReleaseNotes.Size = new System.Drawing.Size(101, 23);
            this.buttonReleaseNotes.TabIndex = 0;
            this.buttonReleaseNotes.Text = "Release notes";
            this.buttonReleaseNotes.UseVisualStyleBackColor = true;
            this.buttonReleaseNotes.Click += new System.EventHandler(this.buttonReleaseNotes_Click);
            // 
            // groupBoxLastCheck
            // 
            this.groupBoxLastCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxLastCheck.Controls.Add(this.buttonApplyUpdates);
            this.groupBoxLastCheck.Controls.Add(this.labelLastCheck);
            this.groupBoxLastCheck.Location = new System.Drawing.Point(7, 241);
            this.groupBoxLastCheck.Name = "groupBoxLastCheck";
            this.groupBoxLastCheck.Size = new System.Drawing.Size(553, 49);
            this.groupBoxLastCheck.TabIndex = 1;
            this.groupBoxLastCheck.TabStop = false;
            // 
            // buttonApplyUpdates
            // 
            this.buttonApplyUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApplyUpdates.Location = new System.Drawing.Point(445, 15);
            this.buttonApplyUpdates.Name = "buttonApplyUpdates";
            this.buttonApplyUpdates.Size = new System.Drawing.Size(102, 23);
            this.buttonApplyUpdates.TabIndex = 1;
            this.buttonApplyUpdates.Text = "Apply updates";
            this.buttonApplyUpdates.UseVisualStyleBackColor = true;
            this.buttonApplyUpdates.Click += new System.EventHandler(this.buttonApplyUpdates_Click);
            // 
            // labelLastCheck
            // 
            this.labelLastCheck.AutoSize = true;
            this.labelLastCheck.Location = new System.Drawing.Point(7, 20);
            this.labelLastCheck.Name = "labelLastCheck";
            this.labelLastCheck.Size = new System.Drawing.Size(85, 13);
            this.labelLastCheck.TabIndex = 0;
            this.labelLastCheck.Text = "Previous check time:";
            // 
            // listViewFeatures
            // 
            this.listViewFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewFeatures.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFeature,
            this.columnHeaderDescription,
            this.columnHeaderDate,
            this.columnHeaderType});
            this.listViewFeatures.FullRowSelect = true;
            this.listViewFeatures.GridLines = true;
            this.listViewFeatures.Location = new System.Drawing.Point(6, 19);
            this.listViewFeatures.Name = "listViewFeatures";
            this.listViewFeatures.Size = new System.Drawing.Size(554, 216);
            this.listViewFeatures.TabIndex = 0;
            this.listViewFeatures.UseCompatibleStateImageBehavior = false;
            this.listViewFeatures.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderFeature
            // 
            this.columnHeaderFeature.Text = "Feature";
            this.columnHeaderFeature.Width = 100;
            // 
            // columnHeaderDescription
            // 
            this.columnHeaderDescription.Text = "Description";
            this.columnHeaderDescription.Width = 200;
            // 
            // columnHeaderDate
            // 
            this.columnHeaderDate.Text = "Date";
            this.columnHeaderDate.Width = 50;
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 100;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(258, 372);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // AvailableUpdatesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(590, 407);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.groupBoxFeatures);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AvailableUpdatesDialog";
            this.Text = "Available Updates";
            this.groupBoxFeatures.ResumeLayout(false);
            this.groupBoxNewVersion.ResumeLayout(false);
            this.groupBoxNewVersion.PerformLayout();
            this.groupBoxLastCheck.ResumeLayout(false);
            this.groupBoxLastCheck.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxFeatures;
        private System.Windows.Forms.GroupBox groupBoxNewVersion;
        private System.Windows.Forms.Label labelNewVersion;
        private System.Windows.Forms.Button buttonInstall;
        private System.Windows.Forms.Button buttonReleaseNotes;
        private System.Windows.Forms.GroupBox groupBoxLastCheck;
        private System.Windows.Forms.Button buttonApplyUpdates;
        private System.Windows.Forms.Label labelLastCheck;
        private System.Windows.Forms.ListView listViewFeatures;
        private System.Windows.Forms.ColumnHeader columnHeaderFeature;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ColumnHeader columnHeaderDate;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.Button buttonClose;
    }
}
