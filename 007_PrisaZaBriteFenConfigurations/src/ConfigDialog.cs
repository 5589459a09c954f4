using PrisaZa.BriteFen.Objects.Configurations;
using System;
using System.Windows.Forms;

namespace PrisaZa.BriteFen.Configurations
{
    /// <summary>
    /// Edits a PreParserConfiguration in a property grid. On OK the [Verify] defaults replace
    /// rejected values; when opened for a service (ServiceName set, the -gui command) the dialog
    /// saves the configuration itself, otherwise the caller saves on DialogResult.OK.
    /// </summary>
    public class ConfigDialog : Form
    {
        private readonly PropertyGrid propertyGrid;
        private PreParserConfiguration configuration;

        public ConfigDialog()
        {
            propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };
            var okButton = new Button { Text = "OK", Dock = DockStyle.Right };
            var cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            okButton.Click += OkButton_Click;

            Width = 600;
            Height = 700;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(propertyGrid);
            Controls.Add(buttons);
        }

        public PreParserConfiguration Configuration
        {
            get { return configuration; }
            set { configuration = value; propertyGrid.SelectedObject = value; }
        }

        /// <summary>
        /// Null when opened from the UI program.
        /// </summary>
        public string ServiceName { get; set; }

        private void OkButton_Click(object sender, EventArgs e)
        {
            ConfigManager.Verify(Configuration);
            if (ServiceName != null)
            {
                ConfigManager.Save(Configuration);
            }

            DialogResult = DialogResult.OK;
        }
    }
}
