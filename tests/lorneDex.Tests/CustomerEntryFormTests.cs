/*
 * Drives CustomerEntryForm in-process through its named controls, found with Ui.Find. The tests
 * check the defaults a new account gets, the default-user check on OK, the guard on the
 * administrator box, and the nickname and client dialogs that change the account only on OK. Open
 * gives the form one account, also as the whole customers list, and shows it modelessly so a test
 * can set controls and click buttons. Modal message boxes are closed by the timer from
 * Ui.CloseMessageBoxes, which collects their text. Each sub-dialog's actions are registered with
 * Ui.WhenOpen before the button that opens it is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using lorneDex.DataModel;
using lorneDex.DataSync;
using Xunit;

namespace lorneDex.Tests
{
    public class CustomerEntryFormTests
    {
        public CustomerEntryFormTests()
        {
            // The form lists host users and clients, so the host database must be set up before
            // any form opens.
            TestEnvironment.Ensure();
        }

        private static CustomerEntryForm Open(CustomerOnlineContainerClass customer)
        {
            CustomerEntryForm form = new CustomerEntryForm();
            form.customer = customer;
            form.customers = new List<CustomerOnlineContainerClass>() { customer };
            form.Show();
            return form;
        }

        private static CustomerOnlineContainerClass ExistingAccount(bool admin)
        {
            // Filling record_data makes the form treat this as an existing account rather than
            // apply new-account defaults. A defaultUser of -1 leaves no default user chosen, and a
            // timeIncrement of 1 differs from the default of 3.
            CustomerOnlineContainerClass customer = new CustomerOnlineContainerClass() { email = "kim@example.com", record_data = new CustomerDataClass() { admin = admin } };
            customer.record_data.security = new CustomerSecurityClass() { defaultUser = -1, visibleClients = new List<RecIdClass>() };
            customer.record_data.settings = new SettingsDataClass() { timeIncrement = 1 };
            return customer;
        }

        [Fact]
        public void ANewAccountTakesTheCompanyDefaultsAndListsTheHostUsersSorted()
        {
            // With no record_data, the form creates security and settings with the company
            // defaults asserted below.
            CustomerOnlineContainerClass customer = new CustomerOnlineContainerClass() { email = "sam@example.com" };
            CustomerEntryForm form = Open(customer);

            CustomerSecurityClass security = customer.record_data.security;
            Assert.True(security.hideSlips);
            Assert.False(security.seeRates);
            Assert.False(security.setRates);
            Assert.True(security.addEditClients);
            Assert.Equal(3, customer.record_data.settings.timeIncrement);
            Assert.True(customer.record_data.settings.decimalTime);
            // The stored timeIncrement 3 appears as the combo text "6 minutes", which shows the
            // setting is kept as the combo's index.
            Assert.Equal("6 minutes", Ui.Find<ComboBox>(form, "timeIncrementComboBox").Text);
            List<long> hostUsers = DataSyncManager.Instance.GetUsers().Select(u => u.RECID).OrderBy(id => id).ToList();
            Assert.NotEmpty(hostUsers);
            // The user combo must hold the host users ordered by RECID ascending, whatever order
            // GetUsers returns.
            Assert.Equal(hostUsers, Ui.Find<ComboBox>(form, "userComboBox").Items.Cast<UserObj>().Select(u => u.id));
            // A new account with no chosen clients shows "All".
            Assert.Equal("All", Ui.Find<Label>(form, "selectedClientsLabel").Text);
            form.Close();
        }

        [Fact]
        public void HidingSlipsNeedsADefaultUserAndOkThenWritesTheChoicesIntoTheAccount()
        {
            CustomerOnlineContainerClass customer = ExistingAccount(false);
            CustomerEntryForm form = Open(customer);
            Ui.Find<CheckBox>(form, "hideSlipsCheckBox").Checked = true;
            List<string> messages = new List<string>();
            // The timer is started before the click because the warning box is modal and would
            // otherwise block PerformClick. It is stopped as soon as the click returns.
            Timer closer = Ui.CloseMessageBoxes(messages);
            Ui.Find<Button>(form, "OKButton").PerformClick();
            closer.Stop();
            Assert.Contains(messages, m => m.Contains("you must select a Default User"));
            Assert.True(form.Visible);
            // A refused OK keeps the form open and writes nothing into the account, not even the
            // hideSlips choice.
            Assert.False(customer.record_data.security.hideSlips);

            ComboBox users = Ui.Find<ComboBox>(form, "userComboBox");
            // Choosing the last user gives a known id to compare with defaultUser after OK.
            users.SelectedIndex = users.Items.Count - 1;
            Ui.Find<CheckBox>(form, "canApproveSlipsCheckBox").Checked = true;
            // Index 5 is stored as timeIncrement 5, the same index-as-value mapping as 3 giving "6
            // minutes".
            Ui.Find<ComboBox>(form, "timeIncrementComboBox").SelectedIndex = 5;
            Ui.Find<CheckBox>(form, "multiTimerCheckBox").Checked = true;

            Ui.Find<Button>(form, "OKButton").PerformClick();

            // With a default user chosen, OK closes with DialogResult.OK and copies every
            // control's choice into record_data.
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(((UserObj) users.Items[users.Items.Count - 1]).id, customer.record_data.security.defaultUser);
            Assert.True(customer.record_data.security.hideSlips);
            Assert.True(customer.record_data.security.canApproveSlips);
            Assert.Equal(5, customer.record_data.settings.timeIncrement);
            Assert.True(customer.record_data.settings.multipleTimer);
        }

        [Fact]
        public void TheAdministratorCannotBeUncheckedButANewOneCanBeMade()
        {
            List<string> messages = new List<string>();
            // The timer has to run before the box is unchecked, because the refusal message
            // appears during the Checked change itself.
            Timer closer = Ui.CloseMessageBoxes(messages);
            CustomerEntryForm adminForm = Open(ExistingAccount(true));
            CheckBox adminCheckBox = Ui.Find<CheckBox>(adminForm, "adminCheckBox");
            adminCheckBox.Checked = false;
            closer.Stop();

            // The form puts the check back on an account that is already the administrator, and
            // does not count it as newly made one.
            Assert.True(adminCheckBox.Checked);
            Assert.False(adminForm.madeCustomerAdmin);
            Assert.Contains(messages, m => m.Contains("existing quaraTor Administrator"));
            adminForm.Close();

            CustomerEntryForm form = Open(ExistingAccount(false));
            // Checking the box on an account that is not yet the administrator records it in
            // madeCustomerAdmin.
            Ui.Find<CheckBox>(form, "adminCheckBox").Checked = true;
            Assert.True(form.madeCustomerAdmin);
            form.Close();
        }

        [Fact]
        public void TheNicknameAndClientDialogsChangeTheAccountOnlyOnOk()
        {
            CustomerOnlineContainerClass customer = ExistingAccount(false);
            CustomerEntryForm form = Open(customer);

            Ui.WhenOpen<ShowNicknameForm>(dialog =>
            {
                Ui.Find<CheckBox>(dialog, "clientNN2CheckBox").Checked = true;
                // After a cancel, the dialog's changes must not reach the settings.
                Ui.Find<Button>(dialog, "cancelButton").PerformClick();
            });
            Ui.Find<Button>(form, "showNicknamesButton").PerformClick();
            Assert.False(customer.record_data.settings.clientNN2);

            Ui.WhenOpen<ShowNicknameForm>(dialog =>
            {
                Ui.Find<CheckBox>(dialog, "clientNN2CheckBox").Checked = true;
                Ui.Find<CheckBox>(dialog, "nn2InsteadCheckBox").Checked = true;
                Ui.Find<Button>(dialog, "OKButton").PerformClick();
            });
            Ui.Find<Button>(form, "showNicknamesButton").PerformClick();
            Assert.True(customer.record_data.settings.clientNN2);
            Assert.True(customer.record_data.settings.nn2Instead);
            // userNN2 was never checked, so OK must leave it false instead of turning on every
            // nickname option.
            Assert.False(customer.record_data.settings.userNN2);

            // Holds the list instance so the test can prove that cancelling leaves the very same
            // object, not just an equal one.
            List<RecIdClass> before = customer.record_data.security.visibleClients;
            Ui.WhenOpen<SelectClientsForm>(dialog =>
            {
                Ui.Find<CheckedListBox>(dialog, "clientsCheckedListBox").SetItemChecked(0, true);
                Ui.Find<Button>(dialog, "cancelButton").PerformClick();
            });
            Ui.Find<Button>(form, "clientsButton").PerformClick();
            Assert.Same(before, customer.record_data.security.visibleClients);
            Assert.Empty(customer.record_data.security.visibleClients);

            // The first client's id is captured inside the dialog action, because the client list
            // exists only while the dialog is open.
            long firstClient = 0;
            Ui.WhenOpen<SelectClientsForm>(dialog =>
            {
                CheckedListBox clients = Ui.Find<CheckedListBox>(dialog, "clientsCheckedListBox");
                firstClient = ((ClientObj) clients.Items[0]).id;
                clients.SetItemChecked(0, true);
                Ui.Find<Button>(dialog, "OKButton").PerformClick();
            });
            Ui.Find<Button>(form, "clientsButton").PerformClick();
            // OK replaces visibleClients with exactly the checked client, and the summary label
            // changes from "All" to "Some".
            Assert.Equal(new[] { firstClient }, customer.record_data.security.visibleClients.Select(c => c.RECID));
            Assert.Equal("Some", Ui.Find<Label>(form, "selectedClientsLabel").Text);
            form.Close();
        }
    }
}
