using System.Windows.Controls;

namespace Solsalix.SyncAxisConfig.Controls
{
    public partial class SyncAxisEditorControl
    {
        public SyncAxisEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the text of the XML preview
        /// </summary>
        /// <param name="text">Text to set</param>
        public void SetXmlPreview(string text)
        {
            // The getter below reads the same TextBox, so it also returns any text the user typed.
            XmlPreView.Text = text;
        }

        public string XmlPreview
        {
            get
            {
                return XmlPreView.Text;
            }
        }
    }
}
