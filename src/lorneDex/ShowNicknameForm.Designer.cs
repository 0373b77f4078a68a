namespace lorneDex
{
    partial class ShowNicknameForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox nicknamesGroupBox;
        private System.Windows.Forms.CheckBox userNN2CheckBox;
        private System.Windows.Forms.CheckBox clientNN2CheckBox;
        private System.Windows.Forms.CheckBox refNN2CheckBox;
        private System.Windows.Forms.CheckBox actNN2CheckBox;
        private System.Windows.Forms.CheckBox nn2InsteadCheckBox;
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
            this.nicknamesGroupBox = new System.Windows.Forms.GroupBox();
            this.userNN2CheckBox = new System.Windows.Forms.CheckBox();
            this.clientNN2CheckBox = new System.Windows.Forms.CheckBox();
            this.refNN2CheckBox = new System.Windows.Forms.CheckBox();
            this.actNN2CheckBox = new System.Windows.Forms.CheckBox();
            this.nn2InsteadCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.nicknamesGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // nicknamesGroupBox
            //
            this.nicknamesGroupBox.Controls.Add(this.userNN2CheckBox);
            this.nicknamesGroupBox.Controls.Add(this.clientNN2CheckBox);
            this.nicknamesGroupBox.Controls.Add(this.refNN2CheckBox);
            this.nicknamesGroupBox.Controls.Add(this.actNN2CheckBox);
            this.nicknamesGroupBox.Controls.Add(this.nn2InsteadCheckBox);
            this.nicknamesGroupBox.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.nicknamesGroupBox.Location = new System.Drawing.Point(12, 9);
            this.nicknamesGroupBox.Name = "nicknamesGroupBox";
            this.nicknamesGroupBox.Size = new System.Drawing.Size(260, 148);
            this.nicknamesGroupBox.TabIndex = 0;
            this.nicknamesGroupBox.TabStop = false;
            this.nicknamesGroupBox.Text = "Show Nickname 2 for";
            //
            // userNN2CheckBox
            //
            this.userNN2CheckBox.AutoSize = true;
            this.userNN2CheckBox.Location = new System.Drawing.Point(11, 21);
            this.userNN2CheckBox.Name = "userNN2CheckBox";
            this.userNN2CheckBox.TabIndex = 0;
            this.userNN2CheckBox.Text = "Users";
            //
            // clientNN2CheckBox
            //
            this.clientNN2CheckBox.AutoSize = true;
            this.clientNN2CheckBox.Location = new System.Drawing.Point(11, 44);
            this.clientNN2CheckBox.Name = "clientNN2CheckBox";
            this.clientNN2CheckBox.TabIndex = 1;
            this.clientNN2CheckBox.Text = "Clients";
            //
            // refNN2CheckBox
            //
            this.refNN2CheckBox.AutoSize = true;
            this.refNN2CheckBox.Location = new System.Drawing.Point(11, 67);
            this.refNN2CheckBox.Name = "refNN2CheckBox";
            this.refNN2CheckBox.TabIndex = 2;
            this.refNN2CheckBox.Text = "References";
            //
            // actNN2CheckBox
            //
            this.actNN2CheckBox.AutoSize = true;
            this.actNN2CheckBox.Location = new System.Drawing.Point(11, 90);
            this.actNN2CheckBox.Name = "actNN2CheckBox";
            this.actNN2CheckBox.TabIndex = 3;
            this.actNN2CheckBox.Text = "Activities";
            //
            // nn2InsteadCheckBox
            //
            this.nn2InsteadCheckBox.AutoSize = true;
            this.nn2InsteadCheckBox.Location = new System.Drawing.Point(11, 118);
            this.nn2InsteadCheckBox.Name = "nn2InsteadCheckBox";
            this.nn2InsteadCheckBox.TabIndex = 4;
            this.nn2InsteadCheckBox.Text = "Show Nickname 2 instead of Nickname 1";
            //
            // cancelButton
            //
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.Color.Black;
            this.cancelButton.Location = new System.Drawing.Point(197, 167);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            //
            // OKButton
            //
            this.OKButton.BackColor = System.Drawing.Color.White;
            this.OKButton.ForeColor = System.Drawing.Color.Black;
            this.OKButton.Location = new System.Drawing.Point(116, 167);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = false;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            //
            // ShowNicknameForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (65)))), ((int) (((byte) (97)))), ((int) (((byte) (35)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 202);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.nicknamesGroupBox);
            this.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (243)))), ((int) (((byte) (217)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowNicknameForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Show Nicknames";
            this.Load += new System.EventHandler(this.ShowNicknameForm_Load);
            this.nicknamesGroupBox.ResumeLayout(false);
            this.nicknamesGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
