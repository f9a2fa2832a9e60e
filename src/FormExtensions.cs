using System.Windows.Forms;

namespace BraveLix
{
    static class FormExtensions
    {
        /// <summary>
        /// Replaces the text of the control and of every control nested in it by its translation.
        /// </summary>
        public static void TranslateControls(this Control control)
        {
            control.Text = PluginExtension.Instance.TranslateString(control.Text);

            foreach (Control child in control.Controls)
                TranslateControls(child);
        }
    }
}
