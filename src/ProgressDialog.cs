/*
 * A fixed form holding one progress bar, shown modeless by the host application and driven by
 * ProgressBar through Start, Progress, SetText and Stop. Its title shows the last non-empty text
 * given, or else the bar's value as a percentage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;



namespace BraveLix
{
    public class ProgressDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar m_progressBar;
        private System.ComponentModel.IContainer components;
        private string m_text = String.Empty;

        public ProgressDialog()
        {
            InitializeComponent();
            Text = PluginExtension.Instance.ResourceManager.GetString("ProgressDialogTitle");
            // These run after InitializeComponent and so replace its AutoScaleMode of None and its
            // CenterParent start position.
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            StartPosition = FormStartPosition.CenterScreen;

            FormExtensions.TranslateControls(this);
        }

        public void Start()
        {
            // Show modeless dialog instead of ShowDialog because ShowDialog()
            // will create problems when e.g. the current command (import) is cancelled
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(null, this, false);
            // This replaces the resource title set in the constructor; with no text yet and a
            // value of 0 the title reads "0%".
            Text = m_text == String.Empty ? GetDefaultText() : m_text;
        }

        public void Progress(int percent)
        {
            // The value must lie between the bar's Minimum and Maximum, left by the designer at 0
            // and 100, or the assignment throws.
            m_progressBar.Value = percent;
            Text = m_text == String.Empty ? GetDefaultText() : m_text;
            BringToFront();
        }

        public void Stop()
        {  
            // Closing a modeless form also disposes it, so a stopped dialog is not started again;
            // ProgressBar makes a new one.
            Close();
        }

        public void SetText(string text)
        {
            m_text = text;
            // An empty string brings back the percentage title.
            Text = m_text == String.Empty ? GetDefaultText() : m_text;
            BringToFront();
        }

        public int GetMaxValue()
        {
            return m_progressBar.Maximum;
        }

        private string GetDefaultText()
        {
            return String.Format("{0}%", m_progressBar.Value);
        }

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
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // m_progressBar
            // 
            this.m_progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_progressBar.Location = new System.Drawing.Point(12, 12);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(560, 48);
            this.m_progressBar.TabIndex = 0;
            // 
            // ProgressDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(580, 69);
            this.ControlBox = false;
            this.Controls.Add(this.m_progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Progress";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
