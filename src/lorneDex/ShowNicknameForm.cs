/*
 * Edits the five nickname-display flags of a SettingsDataClass that the caller assigns to settings
 * before showing the form. Load copies the flags into the check boxes, and OK writes them back
 * into that same object.
 */
using lorneDex.DataModel;

using System;
using System.Windows.Forms;

namespace lorneDex
{
    public partial class ShowNicknameForm : Form
    {
        public SettingsDataClass settings;

        public ShowNicknameForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null settings makes these reads throw, so it must be set before showing the form.
        /// </summary>
        private void ShowNicknameForm_Load(object sender, EventArgs e)
        {
            userNN2CheckBox.Checked = settings.userNN2;
            clientNN2CheckBox.Checked = settings.clientNN2;
            refNN2CheckBox.Checked = settings.refNN2;
            actNN2CheckBox.Checked = settings.actNN2;
            nn2InsteadCheckBox.Checked = settings.nn2Instead;
        }

        /// <summary>
        /// Only OK writes back; Cancel closes and leaves settings as it was.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            settings.userNN2 = userNN2CheckBox.Checked;
            settings.clientNN2 = clientNN2CheckBox.Checked;
            settings.refNN2 = refNN2CheckBox.Checked;
            settings.actNN2 = actNN2CheckBox.Checked;
            settings.nn2Instead = nn2InsteadCheckBox.Checked;

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
