namespace lorneDex
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox accountsGroupBox;
        private System.Windows.Forms.ListView accountsListView;
        private System.Windows.Forms.ColumnHeader emailColumnHeader;
        private System.Windows.Forms.ColumnHeader devicesColumnHeader;
        private System.Windows.Forms.Label accountsStatusLabel;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.GroupBox wifiGroupBox;
        private System.Windows.Forms.Label syncStatusLabel;
        private System.Windows.Forms.CheckBox demoCheckBox;
        private System.Windows.Forms.Button syncButton;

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
            this.accountsGroupBox = new System.Windows.Forms.GroupBox();
            this.accountsListView = new System.Windows.Forms.ListView();
            this.emailColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.devicesColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.accountsStatusLabel = new System.Windows.Forms.Label();
            this.editButton = new System.Windows.Forms.Button();
            this.wifiGroupBox = new System.Windows.Forms.GroupBox();
            this.syncStatusLabel = new System.Windows.Forms.Label();
            this.demoCheckBox = new System.Windows.Forms.CheckBox();
            this.syncButton = new System.Windows.Forms.Button();
            this.accountsGroupBox.SuspendLayout();
            this.wifiGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // accountsGroupBox
            //
            this.accountsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.accountsGroupBox.Controls.Add(this.accountsListView);
            this.accountsGroupBox.Controls.Add(this.accountsStatusLabel);
            this.accountsGroupBox.Controls.Add(this.editButton);
            this.accountsGroupBox.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.accountsGroupBox.Location = new System.Drawing.Point(12, 9);
            this.accountsGroupBox.Name = "accountsGroupBox";
            this.accountsGroupBox.Size = new System.Drawing.Size(460, 250);
            this.accountsGroupBox.TabIndex = 0;
            this.accountsGroupBox.TabStop = false;
            this.accountsGroupBox.Text = "Online Accounts";
            //
            // accountsListView
            //
            this.accountsListView.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.accountsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.emailColumnHeader,
                    this.devicesColumnHeader});
            this.accountsListView.FullRowSelect = true;
            this.accountsListView.HideSelection = false;
            this.accountsListView.Location = new System.Drawing.Point(11, 19);
            this.accountsListView.MultiSelect = false;
            this.accountsListView.Name = "accountsListView";
            this.accountsListView.Size = new System.Drawing.Size(438, 187);
            this.accountsListView.TabIndex = 0;
            this.accountsListView.UseCompatibleStateImageBehavior = false;
            this.accountsListView.View = System.Windows.Forms.View.Details;
            this.accountsListView.DoubleClick += new System.EventHandler(this.editButton_Click);
            //
            // emailColumnHeader
            //
            this.emailColumnHeader.Text = "Email";
            this.emailColumnHeader.Width = 220;
            //
            // devicesColumnHeader
            //
            this.devicesColumnHeader.Text = "Devices";
            this.devicesColumnHeader.Width = 210;
            //
            // accountsStatusLabel
            //
            this.accountsStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.accountsStatusLabel.Location = new System.Drawing.Point(11, 219);
            this.accountsStatusLabel.Name = "accountsStatusLabel";
            this.accountsStatusLabel.Size = new System.Drawing.Size(357, 18);
            this.accountsStatusLabel.TabIndex = 1;
            //
            // editButton
            //
            this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editButton.BackColor = System.Drawing.Color.White;
            this.editButton.ForeColor = System.Drawing.Color.Black;
            this.editButton.Location = new System.Drawing.Point(374, 214);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 2;
            this.editButton.Text = "Edit...";
            this.editButton.UseVisualStyleBackColor = false;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            //
            // wifiGroupBox
            //
            this.wifiGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.wifiGroupBox.Controls.Add(this.syncStatusLabel);
            this.wifiGroupBox.Controls.Add(this.demoCheckBox);
            this.wifiGroupBox.Controls.Add(this.syncButton);
            this.wifiGroupBox.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.wifiGroupBox.Location = new System.Drawing.Point(12, 265);
            this.wifiGroupBox.Name = "wifiGroupBox";
            this.wifiGroupBox.Size = new System.Drawing.Size(460, 52);
            this.wifiGroupBox.TabIndex = 1;
            this.wifiGroupBox.TabStop = false;
            this.wifiGroupBox.Text = "WiFi Sync";
            //
            // syncStatusLabel
            //
            this.syncStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.syncStatusLabel.Location = new System.Drawing.Point(11, 22);
            this.syncStatusLabel.Name = "syncStatusLabel";
            this.syncStatusLabel.Size = new System.Drawing.Size(297, 18);
            this.syncStatusLabel.TabIndex = 0;
            this.syncStatusLabel.Text = "Press Sync to look for devices.";
            //
            // demoCheckBox
            //
            this.demoCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.demoCheckBox.Location = new System.Drawing.Point(314, 20);
            this.demoCheckBox.Name = "demoCheckBox";
            this.demoCheckBox.Size = new System.Drawing.Size(54, 20);
            this.demoCheckBox.TabIndex = 1;
            this.demoCheckBox.Text = "Demo";
            this.demoCheckBox.CheckedChanged += new System.EventHandler(this.demoCheckBox_CheckedChanged);
            //
            // syncButton
            //
            this.syncButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.syncButton.BackColor = System.Drawing.Color.White;
            this.syncButton.ForeColor = System.Drawing.Color.Black;
            this.syncButton.Location = new System.Drawing.Point(374, 17);
            this.syncButton.Name = "syncButton";
            this.syncButton.Size = new System.Drawing.Size(75, 23);
            this.syncButton.TabIndex = 2;
            this.syncButton.Text = "Sync";
            this.syncButton.UseVisualStyleBackColor = false;
            this.syncButton.Click += new System.EventHandler(this.syncButton_Click);
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (65)))), ((int) (((byte) (97)))), ((int) (((byte) (35)))));
            this.ClientSize = new System.Drawing.Size(484, 329);
            this.Controls.Add(this.accountsGroupBox);
            this.Controls.Add(this.wifiGroupBox);
            this.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sync";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.accountsGroupBox.ResumeLayout(false);
            this.wifiGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
