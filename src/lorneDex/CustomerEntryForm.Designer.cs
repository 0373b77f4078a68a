namespace lorneDex
{
    partial class CustomerEntryForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox customerEmailGroup;
        private System.Windows.Forms.Label customerEmailLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox adminCheckBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Label defaultUserLabel;
        private System.Windows.Forms.ComboBox userComboBox;
        private System.Windows.Forms.CheckBox hideSlipsCheckBox;
        private System.Windows.Forms.CheckBox editRateSettingsCheckBox;
        private System.Windows.Forms.CheckBox viewEditRatesCheckBox;
        private System.Windows.Forms.CheckBox addEditClientsCheckBox;
        private System.Windows.Forms.GroupBox setClientGroupBox;
        private System.Windows.Forms.Label selectedClientsLabel;
        private System.Windows.Forms.Button clientsButton;
        private System.Windows.Forms.CheckBox canApproveSlipsCheckBox;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.OpenFileDialog openAbbrevFileDialog;
        private System.Windows.Forms.Button showNicknamesButton;
        private System.Windows.Forms.CheckBox decimalTimeCheckBox;
        private System.Windows.Forms.ComboBox timeIncrementComboBox;
        private System.Windows.Forms.Label timeIncrementLabel;
        private System.Windows.Forms.CheckBox multiTimerCheckBox;
        private System.Windows.Forms.CheckBox useTimersCheckBox;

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
            this.customerEmailGroup = new System.Windows.Forms.GroupBox();
            this.customerEmailLabel = new System.Windows.Forms.Label();
            this.adminCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.useTimersCheckBox = new System.Windows.Forms.CheckBox();
            this.showNicknamesButton = new System.Windows.Forms.Button();
            this.decimalTimeCheckBox = new System.Windows.Forms.CheckBox();
            this.timeIncrementComboBox = new System.Windows.Forms.ComboBox();
            this.timeIncrementLabel = new System.Windows.Forms.Label();
            this.multiTimerCheckBox = new System.Windows.Forms.CheckBox();
            this.canApproveSlipsCheckBox = new System.Windows.Forms.CheckBox();
            this.setClientGroupBox = new System.Windows.Forms.GroupBox();
            this.selectedClientsLabel = new System.Windows.Forms.Label();
            this.clientsButton = new System.Windows.Forms.Button();
            this.addEditClientsCheckBox = new System.Windows.Forms.CheckBox();
            this.editRateSettingsCheckBox = new System.Windows.Forms.CheckBox();
            this.viewEditRatesCheckBox = new System.Windows.Forms.CheckBox();
            this.defaultUserLabel = new System.Windows.Forms.Label();
            this.userComboBox = new System.Windows.Forms.ComboBox();
            this.hideSlipsCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.openAbbrevFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.customerEmailGroup.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.setClientGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // customerEmailGroup
            //
            this.customerEmailGroup.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.customerEmailGroup.Controls.Add(this.customerEmailLabel);
            this.customerEmailGroup.Controls.Add(this.adminCheckBox);
            this.customerEmailGroup.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.customerEmailGroup.Location = new System.Drawing.Point(12, 9);
            this.customerEmailGroup.Name = "customerEmailGroup";
            this.customerEmailGroup.Size = new System.Drawing.Size(410, 39);
            this.customerEmailGroup.TabIndex = 0;
            this.customerEmailGroup.TabStop = false;
            this.customerEmailGroup.Text = "Account";
            //
            // customerEmailLabel
            //
            this.customerEmailLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.customerEmailLabel.Location = new System.Drawing.Point(7, 16);
            this.customerEmailLabel.Name = "customerEmailLabel";
            this.customerEmailLabel.Size = new System.Drawing.Size(276, 13);
            this.customerEmailLabel.TabIndex = 0;
            this.customerEmailLabel.Text = "label1";
            //
            // adminCheckBox
            //
            this.adminCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.adminCheckBox.AutoSize = true;
            this.adminCheckBox.Location = new System.Drawing.Point(289, 15);
            this.adminCheckBox.Name = "adminCheckBox";
            this.adminCheckBox.Size = new System.Drawing.Size(113, 17);
            this.adminCheckBox.TabIndex = 1;
            this.adminCheckBox.Text = "quaraTor Administrator";
            this.adminCheckBox.UseVisualStyleBackColor = true;
            this.adminCheckBox.CheckedChanged += new System.EventHandler(this.adminCheckBox_CheckedChanged);
            //
            // groupBox1
            //
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.useTimersCheckBox);
            this.groupBox1.Controls.Add(this.showNicknamesButton);
            this.groupBox1.Controls.Add(this.decimalTimeCheckBox);
            this.groupBox1.Controls.Add(this.timeIncrementComboBox);
            this.groupBox1.Controls.Add(this.timeIncrementLabel);
            this.groupBox1.Controls.Add(this.multiTimerCheckBox);
            this.groupBox1.Controls.Add(this.canApproveSlipsCheckBox);
            this.groupBox1.Controls.Add(this.setClientGroupBox);
            this.groupBox1.Controls.Add(this.addEditClientsCheckBox);
            this.groupBox1.Controls.Add(this.editRateSettingsCheckBox);
            this.groupBox1.Controls.Add(this.viewEditRatesCheckBox);
            this.groupBox1.Controls.Add(this.defaultUserLabel);
            this.groupBox1.Controls.Add(this.userComboBox);
            this.groupBox1.Controls.Add(this.hideSlipsCheckBox);
            this.groupBox1.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.groupBox1.Location = new System.Drawing.Point(12, 54);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(410, 263);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings";
            //
            // useTimersCheckBox
            //
            this.useTimersCheckBox.AutoSize = true;
            this.useTimersCheckBox.Location = new System.Drawing.Point(184, 100);
            this.useTimersCheckBox.Name = "useTimersCheckBox";
            this.useTimersCheckBox.Size = new System.Drawing.Size(105, 17);
            this.useTimersCheckBox.TabIndex = 9;
            this.useTimersCheckBox.Text = "Start/Stop timers";
            this.useTimersCheckBox.UseVisualStyleBackColor = true;
            //
            // showNicknamesButton
            //
            this.showNicknamesButton.BackColor = System.Drawing.Color.White;
            this.showNicknamesButton.ForeColor = System.Drawing.Color.Black;
            this.showNicknamesButton.Location = new System.Drawing.Point(11, 169);
            this.showNicknamesButton.Name = "showNicknamesButton";
            this.showNicknamesButton.Size = new System.Drawing.Size(119, 23);
            this.showNicknamesButton.TabIndex = 12;
            this.showNicknamesButton.Text = "Show Nicknames...";
            this.showNicknamesButton.UseVisualStyleBackColor = false;
            this.showNicknamesButton.Click += new System.EventHandler(this.showNicknamesButton_Click);
            //
            // decimalTimeCheckBox
            //
            this.decimalTimeCheckBox.AutoSize = true;
            this.decimalTimeCheckBox.Location = new System.Drawing.Point(184, 77);
            this.decimalTimeCheckBox.Name = "decimalTimeCheckBox";
            this.decimalTimeCheckBox.Size = new System.Drawing.Size(106, 17);
            this.decimalTimeCheckBox.TabIndex = 8;
            this.decimalTimeCheckBox.Text = "Use decimal time";
            this.decimalTimeCheckBox.UseVisualStyleBackColor = true;
            //
            // timeIncrementComboBox
            //
            this.timeIncrementComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.timeIncrementComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.timeIncrementComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.timeIncrementComboBox.FormattingEnabled = true;
            this.timeIncrementComboBox.Items.AddRange(new object[] {
                    "1 second",
                    "1 minute",
                    "5 minutes",
                    "6 minutes",
                    "10 minutes",
                    "15 minutes",
                    "30 minutes"});
            this.timeIncrementComboBox.Location = new System.Drawing.Point(184, 46);
            this.timeIncrementComboBox.Name = "timeIncrementComboBox";
            this.timeIncrementComboBox.Size = new System.Drawing.Size(187, 21);
            this.timeIncrementComboBox.TabIndex = 3;
            //
            // timeIncrementLabel
            //
            this.timeIncrementLabel.Location = new System.Drawing.Point(8, 49);
            this.timeIncrementLabel.Name = "timeIncrementLabel";
            this.timeIncrementLabel.Size = new System.Drawing.Size(122, 16);
            this.timeIncrementLabel.TabIndex = 2;
            this.timeIncrementLabel.Text = "Time increment";
            //
            // multiTimerCheckBox
            //
            this.multiTimerCheckBox.AutoSize = true;
            this.multiTimerCheckBox.Location = new System.Drawing.Point(184, 123);
            this.multiTimerCheckBox.Name = "multiTimerCheckBox";
            this.multiTimerCheckBox.Size = new System.Drawing.Size(119, 17);
            this.multiTimerCheckBox.TabIndex = 10;
            this.multiTimerCheckBox.Text = "Allow multiple timers";
            this.multiTimerCheckBox.UseVisualStyleBackColor = true;
            //
            // canApproveSlipsCheckBox
            //
            this.canApproveSlipsCheckBox.AutoSize = true;
            this.canApproveSlipsCheckBox.Location = new System.Drawing.Point(184, 146);
            this.canApproveSlipsCheckBox.Name = "canApproveSlipsCheckBox";
            this.canApproveSlipsCheckBox.Size = new System.Drawing.Size(110, 17);
            this.canApproveSlipsCheckBox.TabIndex = 11;
            this.canApproveSlipsCheckBox.Text = "Can approve slips";
            this.canApproveSlipsCheckBox.UseVisualStyleBackColor = true;
            //
            // setClientGroupBox
            //
            this.setClientGroupBox.Controls.Add(this.selectedClientsLabel);
            this.setClientGroupBox.Controls.Add(this.clientsButton);
            this.setClientGroupBox.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.setClientGroupBox.Location = new System.Drawing.Point(11, 201);
            this.setClientGroupBox.Name = "setClientGroupBox";
            this.setClientGroupBox.Size = new System.Drawing.Size(389, 50);
            this.setClientGroupBox.TabIndex = 13;
            this.setClientGroupBox.TabStop = false;
            this.setClientGroupBox.Text = "Set the Clients that are available for this account:";
            //
            // selectedClientsLabel
            //
            this.selectedClientsLabel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.selectedClientsLabel.Location = new System.Drawing.Point(110, 22);
            this.selectedClientsLabel.Name = "selectedClientsLabel";
            this.selectedClientsLabel.Size = new System.Drawing.Size(273, 14);
            this.selectedClientsLabel.TabIndex = 1;
            this.selectedClientsLabel.Text = "label1";
            //
            // clientsButton
            //
            this.clientsButton.BackColor = System.Drawing.Color.White;
            this.clientsButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.clientsButton.Location = new System.Drawing.Point(8, 17);
            this.clientsButton.Name = "clientsButton";
            this.clientsButton.Size = new System.Drawing.Size(96, 23);
            this.clientsButton.TabIndex = 0;
            this.clientsButton.Text = "Select Clients...";
            this.clientsButton.UseVisualStyleBackColor = false;
            this.clientsButton.Click += new System.EventHandler(this.clientsButton_Click);
            //
            // addEditClientsCheckBox
            //
            this.addEditClientsCheckBox.AutoSize = true;
            this.addEditClientsCheckBox.Location = new System.Drawing.Point(11, 146);
            this.addEditClientsCheckBox.Name = "addEditClientsCheckBox";
            this.addEditClientsCheckBox.Size = new System.Drawing.Size(121, 17);
            this.addEditClientsCheckBox.TabIndex = 7;
            this.addEditClientsCheckBox.Text = "Add and Edit Clients";
            this.addEditClientsCheckBox.UseVisualStyleBackColor = true;
            //
            // editRateSettingsCheckBox
            //
            this.editRateSettingsCheckBox.AutoSize = true;
            this.editRateSettingsCheckBox.Location = new System.Drawing.Point(11, 123);
            this.editRateSettingsCheckBox.Name = "editRateSettingsCheckBox";
            this.editRateSettingsCheckBox.Size = new System.Drawing.Size(142, 17);
            this.editRateSettingsCheckBox.TabIndex = 6;
            this.editRateSettingsCheckBox.Text = "Edit rate settings on slips";
            this.editRateSettingsCheckBox.UseVisualStyleBackColor = true;
            //
            // viewEditRatesCheckBox
            //
            this.viewEditRatesCheckBox.AutoSize = true;
            this.viewEditRatesCheckBox.Location = new System.Drawing.Point(11, 100);
            this.viewEditRatesCheckBox.Name = "viewEditRatesCheckBox";
            this.viewEditRatesCheckBox.Size = new System.Drawing.Size(116, 17);
            this.viewEditRatesCheckBox.TabIndex = 5;
            this.viewEditRatesCheckBox.Text = "View and edit rates";
            this.viewEditRatesCheckBox.UseVisualStyleBackColor = true;
            //
            // defaultUserLabel
            //
            this.defaultUserLabel.AutoSize = true;
            this.defaultUserLabel.Location = new System.Drawing.Point(8, 21);
            this.defaultUserLabel.MinimumSize = new System.Drawing.Size(150, 0);
            this.defaultUserLabel.Name = "defaultUserLabel";
            this.defaultUserLabel.Size = new System.Drawing.Size(150, 13);
            this.defaultUserLabel.TabIndex = 0;
            this.defaultUserLabel.Text = "Default User";
            //
            // userComboBox
            //
            this.userComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.userComboBox.FormattingEnabled = true;
            this.userComboBox.Location = new System.Drawing.Point(184, 17);
            this.userComboBox.Name = "userComboBox";
            this.userComboBox.Size = new System.Drawing.Size(187, 21);
            this.userComboBox.TabIndex = 1;
            //
            // hideSlipsCheckBox
            //
            this.hideSlipsCheckBox.AutoSize = true;
            this.hideSlipsCheckBox.Location = new System.Drawing.Point(11, 77);
            this.hideSlipsCheckBox.Name = "hideSlipsCheckBox";
            this.hideSlipsCheckBox.Size = new System.Drawing.Size(143, 17);
            this.hideSlipsCheckBox.TabIndex = 4;
            this.hideSlipsCheckBox.Text = "Hide slips for other Users";
            this.hideSlipsCheckBox.UseVisualStyleBackColor = true;
            //
            // cancelButton
            //
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.Color.Black;
            this.cancelButton.Location = new System.Drawing.Point(347, 327);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            //
            // OKButton
            //
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.BackColor = System.Drawing.Color.White;
            this.OKButton.ForeColor = System.Drawing.Color.Black;
            this.OKButton.Location = new System.Drawing.Point(264, 327);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = false;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            //
            // importButton
            //
            this.importButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.importButton.BackColor = System.Drawing.Color.White;
            this.importButton.ForeColor = System.Drawing.SystemColors.WindowText;
            this.importButton.Location = new System.Drawing.Point(12, 327);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(121, 23);
            this.importButton.TabIndex = 2;
            this.importButton.Text = "Import Abbreviations...";
            this.importButton.UseVisualStyleBackColor = false;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            //
            // openAbbrevFileDialog
            //
            this.openAbbrevFileDialog.Filter = "Personal Abbreviations|*.abr";
            //
            // CustomerEntryForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (65)))), ((int) (((byte) (97)))), ((int) (((byte) (35)))));
            this.ClientSize = new System.Drawing.Size(434, 362);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.customerEmailGroup);
            this.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomerEntryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Account";
            this.Load += new System.EventHandler(this.CustomerEntryForm_Load);
            this.customerEmailGroup.ResumeLayout(false);
            this.customerEmailGroup.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.setClientGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
