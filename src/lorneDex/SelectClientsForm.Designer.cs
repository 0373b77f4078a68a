namespace lorneDex
{
    partial class SelectClientsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label clientsLabel;
        private System.Windows.Forms.CheckedListBox clientsCheckedListBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button OKButton;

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
            this.clientsLabel = new System.Windows.Forms.Label();
            this.clientsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // clientsLabel
            //
            this.clientsLabel.AutoSize = true;
            this.clientsLabel.Location = new System.Drawing.Point(12, 9);
            this.clientsLabel.Name = "clientsLabel";
            this.clientsLabel.TabIndex = 0;
            this.clientsLabel.Text = "Clients this Account can see (none checked: all)";
            //
            // clientsCheckedListBox
            //
            this.clientsCheckedListBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.clientsCheckedListBox.CheckOnClick = true;
            this.clientsCheckedListBox.FormattingEnabled = true;
            this.clientsCheckedListBox.Location = new System.Drawing.Point(12, 29);
            this.clientsCheckedListBox.Name = "clientsCheckedListBox";
            this.clientsCheckedListBox.Size = new System.Drawing.Size(260, 214);
            this.clientsCheckedListBox.TabIndex = 1;
            //
            // cancelButton
            //
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.Color.Black;
            this.cancelButton.Location = new System.Drawing.Point(197, 253);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            //
            // OKButton
            //
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.BackColor = System.Drawing.Color.White;
            this.OKButton.ForeColor = System.Drawing.Color.Black;
            this.OKButton.Location = new System.Drawing.Point(116, 253);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = false;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            //
            // SelectClientsForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (65)))), ((int) (((byte) (97)))), ((int) (((byte) (35)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 288);
            this.Controls.Add(this.clientsLabel);
            this.Controls.Add(this.clientsCheckedListBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectClientsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Clients";
            this.Load += new System.EventHandler(this.SelectClientsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
