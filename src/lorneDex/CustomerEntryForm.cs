/*
 * Edits one account record in a dialog. The caller sets customer before showing the form. Load
 * fills any missing data, security or settings parts with defaults, taken from the first entry
 * returned by the network client's Info call when there is one, and then copies the record into
 * the controls. The nickname and client sub-dialogs write straight back into the record. OK copies
 * the control values back and closes with DialogResult.OK. Import loads an abbreviation file, tags
 * each entry with the account's email and sends them to the network client.
 */
using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.Online.Networking;
using lorneDex.TimeslipsAPI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace lorneDex
{
    public partial class CustomerEntryForm : Form
    {
        /// <summary>
        /// Must be set before the form loads, since Load dereferences it without a check. The form
        /// edits its record_data in place, so defaults filled in by Load and results from the
        /// sub-dialogs stay in the object even when the user cancels.
        /// </summary>
        public CustomerOnlineContainerClass customer;
        public List<CustomerOnlineContainerClass> customers;
        /// <summary>
        /// Set to true only when the admin box goes from unchecked to checked on a record that is
        /// not admin; nothing in this form sets it back to false.
        /// </summary>
        public bool madeCustomerAdmin = false;
        private List<UserDataClass> tsUsers;

        public CustomerEntryForm()
        {
            InitializeComponent();
        }

        private void CustomerEntryForm_Load(object sender, EventArgs e)
        {
            // setIndividual means some part was created here and defaults must be fetched;
            // setSecurity and setSettings say which of the new parts receive those defaults.
            bool setIndividual = false;
            bool setSecurity = false;
            bool setSettings = false;

            if (customer.record_data == null)
            {
                setIndividual = true;
                customer.record_data = new CustomerDataClass();
            }

            if (customer.record_data.security == null)
            {
                setIndividual = true;
                setSecurity = true;
                customer.record_data.security = new CustomerSecurityClass();
            }

            // A missing client list is replaced with an empty one without triggering the defaults
            // fetch; SelectedClientsLook shows an empty list as "All".
            if (customer.record_data.security.visibleClients == null)
            {
                customer.record_data.security.visibleClients = new List<RecIdClass>();
            }

            if (customer.record_data.settings == null)
            {
                setIndividual = true;
                setSettings = true;
                customer.record_data.settings = new SettingsDataClass();
            }

            if (setIndividual)
            {
                // This fixed timestamp is passed to Info. If the call returns null or an empty
                // list, the newly created parts keep their constructor values.
                DateTime tmpDateTime = new DateTime(1999, 1, 1, 1, 1, 0);
                List<InfoOnlineContainerClass> infos = quaraTorNetworkClient.Instance.Info(tmpDateTime);

                if (infos != null && infos.Count > 0)
                {
                    var info = infos.First();

                    if (setSecurity)
                    {
                        // Each SEC_ field must equal "YES" exactly to give true; any other
                        // non-null value gives false, and a null field gives true. For example,
                        // SEC_RATE "yes" in lowercase yields seeRates false.
                        if (info.record_data.SEC_HIDESLIPS != null)
                        {
                            customer.record_data.security.hideSlips = info.record_data.SEC_HIDESLIPS == "YES";
                        }
                        else
                        {
                            customer.record_data.security.hideSlips = true;
                        }
                        if (info.record_data.SEC_RATE != null)
                        {
                            customer.record_data.security.seeRates = info.record_data.SEC_RATE == "YES";
                        }
                        else
                        {
                            customer.record_data.security.seeRates = true;
                        }
                        if (info.record_data.SEC_RATESET != null)
                        {
                            customer.record_data.security.setRates = info.record_data.SEC_RATESET == "YES";
                        }
                        else
                        {
                            customer.record_data.security.setRates = true;
                        }

                        // These three have no server field and take fixed values: default user id
                        // 0, client editing allowed and slip approval off.
                        customer.record_data.security.defaultUser = 0;
                        customer.record_data.security.addEditClients = true;
                        customer.record_data.security.canApproveSlips = false;
                    }

                    if (setSettings)
                    {
                        // Replaces the settings object created above with the one built by
                        // getSettings.
                        customer.record_data.settings = info.record_data.getSettings();
                    }
                }
            }

            customerEmailLabel.Text = customer.email;
            adminCheckBox.Checked = customer.record_data.admin;
            hideSlipsCheckBox.Checked = customer.record_data.security.hideSlips;
            viewEditRatesCheckBox.Checked = customer.record_data.security.seeRates;
            editRateSettingsCheckBox.Checked = customer.record_data.security.setRates;
            addEditClientsCheckBox.Checked = customer.record_data.security.addEditClients;
            canApproveSlipsCheckBox.Checked = customer.record_data.security.canApproveSlips;

            SettingsDataClass settings = customer.record_data.settings;
            // timeIncrement is an index into the seven designer items, "1 second" through "30
            // minutes", and OK stores the index back, so the item order is part of the stored
            // value. A value outside -1 to 6 makes this assignment throw
            // ArgumentOutOfRangeException.
            timeIncrementComboBox.SelectedIndex = settings.timeIncrement;
            decimalTimeCheckBox.Checked = settings.decimalTime;
            useTimersCheckBox.Checked = settings.useTimer;
            multiTimerCheckBox.Checked = settings.multipleTimer;

            tsUsers = DataSyncManager.Instance.GetUsers();
            // Each user is wrapped as a UserObj from NN1 and RECID, and the list is sorted with
            // UserObj.CompareTo before it fills the combo.
            List<UserObj> tempNames = new List<UserObj>();

            foreach (UserDataClass user in tsUsers)
            {
                UserObj temp = new UserObj(user.NN1, user.RECID, false);
                tempNames.Add(temp);
            }

            tempNames.Sort((UserObj c1, UserObj c2) => c1.CompareTo(c2));

            // i tracks the combo index of each added item, so the entry whose id matches
            // defaultUser becomes selected. If no id matches, for example a default of 0 with no
            // user whose id is 0, nothing is selected.
            int i = 0;
            foreach (UserObj user in tempNames)
            {
                userComboBox.Items.Add(user);

                if (user.id == customer.record_data.security.defaultUser)
                {
                    userComboBox.SelectedIndex = i;
                }

                i++;
            }

            SelectedClientsLook();
        }

        private void showNicknamesButton_Click(object sender, EventArgs e)
        {
            // The dialog receives the record's settings object, and on OK the object it holds
            // afterwards replaces the record's settings.
            ShowNicknameForm sentf = new ShowNicknameForm()
            {
                settings = customer.record_data.settings
            };
            if (sentf.ShowDialog(this) == DialogResult.OK)
            {
                customer.record_data.settings = sentf.settings;
            }
        }

        private void clientsButton_Click(object sender, EventArgs e)
        {
            SelectClientsForm temp = new SelectClientsForm();
            // The record's current list is passed in. On OK the returned list replaces it and the
            // label is refreshed.
            temp.visibleClients = customer.record_data.security.visibleClients;
            if (temp.ShowDialog() == DialogResult.OK)
            {
                customer.record_data.security.visibleClients = temp.visibleClients;
                SelectedClientsLook();
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Hiding slips needs a default user. The message leaves the form open so the user can
            // pick one.
            if (hideSlipsCheckBox.Checked == true && userComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("In order to hide slips for other Users, you must select a Default User.");
            }
            else
            {
                // With no selection the stored defaultUser is kept as it was.
                if (userComboBox.SelectedIndex > -1)
                {
                    UserObj tsUser = (UserObj) userComboBox.SelectedItem;
                    customer.record_data.security.defaultUser = Convert.ToInt32(tsUser.id);
                }

                customer.record_data.security.hideSlips = hideSlipsCheckBox.Checked;
                customer.record_data.security.seeRates = viewEditRatesCheckBox.Checked;
                customer.record_data.security.setRates = editRateSettingsCheckBox.Checked;
                customer.record_data.security.addEditClients = addEditClientsCheckBox.Checked;
                customer.record_data.security.canApproveSlips = canApproveSlipsCheckBox.Checked;

                customer.record_data.admin = adminCheckBox.Checked;

                SettingsDataClass settings = customer.record_data.settings;
                settings.timeIncrement = timeIncrementComboBox.SelectedIndex;
                settings.decimalTime = decimalTimeCheckBox.Checked;
                settings.useTimer = useTimersCheckBox.Checked;
                settings.multipleTimer = multiTimerCheckBox.Checked;

                // Setting DialogResult before Close makes the caller's ShowDialog return OK.
                // cancelButton closes with Cancel through its DialogResult property and copies
                // nothing from the controls.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            if (openAbbrevFileDialog.ShowDialog() == DialogResult.OK)
            {
                string path = openAbbrevFileDialog.FileName;
                // Every loaded entry gets customerId set to the account email, and all are sent in
                // one CreateAbbreviations call before PublishTableChanged is called with "AB". The
                // count shown in the message is the number read from the file.
                List<AbbreviationDataClass> abbrevs = AbbreviationFileManager.LoadAbbreviationFile(path);

                if (abbrevs.Count > 0)
                {
                    List<AbbreviationDataClass> abbrevsToInsert = new List<AbbreviationDataClass>();

                    foreach (AbbreviationDataClass abbrev in abbrevs)
                    {
                        abbrev.customerId = customer.email;
                        abbrevsToInsert.Add(abbrev);
                    }

                    quaraTorNetworkClient.Instance.CreateAbbreviations(abbrevsToInsert);

                    DataSyncManager.Instance.PublishTableChanged("AB");

                    MessageBox.Show($"{abbrevsToInsert.Count().ToString()} Personal Abbreviations were added successfully.");
                }
                else
                {
                    MessageBox.Show($"There were no Abbreviations found in the file {path}.");
                }
            }
        }

        private void SelectedClientsLook()
        {
            if (customer.record_data.security != null && customer.record_data.security.visibleClients != null)
            {
                // A non-empty list shows "Some"; an empty or null list shows "All".
                selectedClientsLabel.Text = customer.record_data.security.visibleClients.Count > 0 ? "Some" : "All";
            }
            else
            {
                selectedClientsLabel.Text = "All";
            }
        }

        private void adminCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // An account whose record is already admin can't be unticked. The handler ticks the
            // box again, which raises this event once more with neither branch taken, and then
            // warns. Ticking a non-admin account sets madeCustomerAdmin, and unticking it
            // afterwards leaves the flag true.
            if (customer.record_data.admin && !adminCheckBox.Checked)
            {
                adminCheckBox.Checked = true;
                MessageBox.Show("You can not change the status of the existing quaraTor Administrator.\n\nYou must make another Account the quaraTor Administrator.");
            }
            else if (!customer.record_data.admin && adminCheckBox.Checked)
            {
                madeCustomerAdmin = true;
            }
        }
    }
}
