using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace IxlaDor
{
    /// <summary>
    /// Dialog that asks for a device's serial number. OK takes only 13 characters, the length that
    /// PrintLabel cuts into 6 + 1 + 6.
    /// </summary>
    public class SerialNumberForm : System.Windows.Forms.Form
    {
        public string               serialNumber;

        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.TextBox txtSerial;
        private System.ComponentModel.Container components;

        public SerialNumberForm()
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        private void InitializeComponent()
        {
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(199, 70);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(60, 23);
            this.Cancel.TabIndex = 3;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(42, 70);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(61, 23);
            this.OK.TabIndex = 2;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(20, 27);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(73, 13);
            this.lblSerial.TabIndex = 0;
            this.lblSerial.Text = "Serial Number";
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(110, 24);
            this.txtSerial.MaxLength = 13;
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(170, 20);
            this.txtSerial.TabIndex = 1;
            // 
            // SerialNumberForm
            // 
            this.AcceptButton = this.OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(300, 110);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Name = "SerialNumberForm";
            this.Text = "Serial Number";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void OK_Click(object sender, System.EventArgs e)
        {
            if (txtSerial.Text.Length != 13)
            {
                MessageBox.Show(this, "The serial number must have 13 characters.", "Serial Number");
                return;
            }
            serialNumber = txtSerial.Text;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        [HandleProcessCorruptedStateExceptions] //This function disposes of anything the form was using
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
