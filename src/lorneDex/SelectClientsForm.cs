/*
 * Lets the user choose which clients an account may see. On load it lists every client from
 * DataSyncManager, sorted, and checks those whose RECID is in visibleClients. OK replaces
 * visibleClients with the ids of the checked items. The caller sets visibleClients before showing
 * the form and reads it back after an OK result.
 */
using lorneDex.DataModel;
using lorneDex.DataSync;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace lorneDex
{
    public partial class SelectClientsForm : Form
    {
        // The clients an account may see; an empty list means all of them.
        public List<RecIdClass> visibleClients;

        public SelectClientsForm()
        {
            InitializeComponent();
        }

        private void SelectClientsForm_Load(object sender, EventArgs e)
        {
            List<ClientObj> clients = new List<ClientObj>();
            foreach (ClientDataClass client in DataSyncManager.Instance.GetClients())
            {
                // A null visibleClients leaves every box unchecked.
                bool selected = visibleClients != null && visibleClients.Any(visible => visible.RECID == client.RECID);
                clients.Add(new ClientObj(client.NN1, client.RECID, selected));
            }

            clients.Sort((ClientObj c1, ClientObj c2) => c1.CompareTo(c2));

            foreach (ClientObj client in clients)
            {
                clientsCheckedListBox.Items.Add(client, client.selected == 1);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // A fresh list, so OK with nothing checked gives an empty list rather than null.
            visibleClients = new List<RecIdClass>();
            foreach (ClientObj client in clientsCheckedListBox.CheckedItems)
            {
                visibleClients.Add(new RecIdClass() { RECID = client.id });
            }

            // Cancel closes through the designer's cancel button and leaves visibleClients as the
            // caller passed it.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
