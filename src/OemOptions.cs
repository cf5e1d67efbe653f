/*
 * Shows sixteen check boxes as an editor for the low 16 bits of a 32-bit option word. The
 * constructor keeps the whole word and ticks box n when bit n-1 is set. GetVars later rebuilds the
 * low half from the boxes and returns it with the upper half unchanged. OK sets the dialog result
 * to OK and closes, while Cancel closes through its preset DialogResult with no handler.
 */
using System;
using System.Runtime.ExceptionServices;

namespace IxlaDor
{
    public class OemOptions : System.Windows.Forms.Form
    {
        // collect all vars together and create a 32 bit field
        public uint         OemOptionBits;

        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.CheckBox cbOption1;
        private System.Windows.Forms.CheckBox cbOption4;
        private System.Windows.Forms.CheckBox cbOption3;
        private System.Windows.Forms.CheckBox cbOption2;
        private System.Windows.Forms.CheckBox cbOption5;
        private System.Windows.Forms.CheckBox cbOption7;
        private System.Windows.Forms.CheckBox cbOption8;
        private System.Windows.Forms.CheckBox cbOption6;
        private System.Windows.Forms.CheckBox cbOption12;
        private System.Windows.Forms.CheckBox cbOption11;
        private System.Windows.Forms.CheckBox cbOption10;
        private System.Windows.Forms.CheckBox cbOption9;
        private System.Windows.Forms.CheckBox cbOption16;
        private System.Windows.Forms.CheckBox cbOption15;
        private System.Windows.Forms.CheckBox cbOption14;
        private System.Windows.Forms.CheckBox cbOption13;
        private System.ComponentModel.Container components;

        /// <summary>
        /// If InitializeComponent or a box update throws, constructed stays false and the finally
        /// block disposes the form before the exception propagates.
        /// </summary>
        public OemOptions(uint oemOptions)
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                // The whole value is kept here, including bits 16-31, which GetVars keeps.
                this.OemOptionBits = oemOptions;

                // Box n mirrors bit n-1: for example, 0x0005 ticks boxes 1 and 3 and leaves the
                // rest clear.
                cbOption1.Checked = ((oemOptions & 1) != 0);
                cbOption2.Checked = ((oemOptions & 2) != 0);
                cbOption3.Checked = ((oemOptions & 4) != 0);
                cbOption4.Checked = ((oemOptions & 8) != 0);
                cbOption5.Checked = ((oemOptions & 0x10) != 0);
                cbOption6.Checked = ((oemOptions & 0x20) != 0);
                cbOption7.Checked = ((oemOptions & 0x40) != 0);
                cbOption8.Checked = ((oemOptions & 0x80) != 0);
                cbOption9.Checked = ((oemOptions & 0x100) != 0);
                cbOption10.Checked = ((oemOptions & 0x200) != 0);
                cbOption11.Checked = ((oemOptions & 0x400) != 0);
                cbOption12.Checked = ((oemOptions & 0x800) != 0);
                cbOption13.Checked = ((oemOptions & 0x1000) != 0);
                cbOption14.Checked = ((oemOptions & 0x2000) != 0);
                cbOption15.Checked = ((oemOptions & 0x4000) != 0);
                cbOption16.Checked = ((oemOptions & 0x8000) != 0);

                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Rebuilds bits 0-15 from the check boxes and keeps bits 16-31 of the word it was given. For
        /// example, 0x00010005 passed in with no box changed returns 0x00010005.
        /// </summary>
        public uint GetVars()
        {

            // Keeps the upper bits held before and clears the sixteen that the boxes set.
            OemOptionBits = (OemOptionBits & 0xFFFF0000u) | (uint)(cbOption1.Checked == false ? 0 : 1);
            OemOptionBits |= (uint)(cbOption2.Checked == false ? 0 : 2);
            OemOptionBits |= (uint)(cbOption3.Checked == false ? 0 : 4);
            OemOptionBits |= (uint)(cbOption4.Checked == false ? 0 : 8);
            OemOptionBits |= (uint)(cbOption5.Checked == false ? 0 : 0x10);
            OemOptionBits |= (uint)(cbOption6.Checked == false ? 0 : 0x20);
            OemOptionBits |= (uint)(cbOption7.Checked == false ? 0 : 0x40);
            OemOptionBits |= (uint)(cbOption8.Checked == false ? 0 : 0x80);
            OemOptionBits |= (uint)(cbOption9.Checked == false ? 0 : 0x100);
            OemOptionBits |= (uint)(cbOption10.Checked == false ? 0 : 0x200);
            OemOptionBits |= (uint)(cbOption11.Checked == false ? 0 : 0x400);
            OemOptionBits |= (uint)(cbOption12.Checked == false ? 0 : 0x800);
            OemOptionBits |= (uint)(cbOption13.Checked == false ? 0 : 0x1000);
            OemOptionBits |= (uint)(cbOption14.Checked == false ? 0 : 0x2000);
            OemOptionBits |= (uint)(cbOption15.Checked == false ? 0 : 0x4000);
            OemOptionBits |= (uint)(cbOption16.Checked == false ? 0 : 0x8000);
            // The result is also stored back in OemOptionBits, so calling GetVars again with the
            // same boxes returns the same value.
            return OemOptionBits;
        }


        /// <summary>
        /// Boxes 1-8 sit in the left column and boxes 9-16 in the right, each 22 pixels below the
        /// previous one. Cancel gets DialogResult.Cancel here, so it closes the dialog without a
        /// click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.cbOption1 = new System.Windows.Forms.CheckBox();
            this.cbOption4 = new System.Windows.Forms.CheckBox();
            this.cbOption3 = new System.Windows.Forms.CheckBox();
            this.cbOption2 = new System.Windows.Forms.CheckBox();
            this.cbOption5 = new System.Windows.Forms.CheckBox();
            this.cbOption7 = new System.Windows.Forms.CheckBox();
            this.cbOption8 = new System.Windows.Forms.CheckBox();
            this.cbOption6 = new System.Windows.Forms.CheckBox();
            this.cbOption12 = new System.Windows.Forms.CheckBox();
            this.cbOption11 = new System.Windows.Forms.CheckBox();
            this.cbOption10 = new System.Windows.Forms.CheckBox();
            this.cbOption9 = new System.Windows.Forms.CheckBox();
            this.cbOption16 = new System.Windows.Forms.CheckBox();
            this.cbOption15 = new System.Windows.Forms.CheckBox();
            this.cbOption14 = new System.Windows.Forms.CheckBox();
            this.cbOption13 = new System.Windows.Forms.CheckBox();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(199, 221);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(60, 23);
            this.Cancel.TabIndex = 9;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(42, 221);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(61, 23);
            this.OK.TabIndex = 8;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.cbOption16);
            this.grpOptions.Controls.Add(this.cbOption15);
            this.grpOptions.Controls.Add(this.cbOption14);
            this.grpOptions.Controls.Add(this.cbOption13);
            this.grpOptions.Controls.Add(this.cbOption12);
            this.grpOptions.Controls.Add(this.cbOption11);
            this.grpOptions.Controls.Add(this.cbOption10);
            this.grpOptions.Controls.Add(this.cbOption9);
            this.grpOptions.Controls.Add(this.cbOption7);
            this.grpOptions.Controls.Add(this.cbOption5);
            this.grpOptions.Controls.Add(this.cbOption8);
            this.grpOptions.Controls.Add(this.cbOption6);
            this.grpOptions.Controls.Add(this.cbOption3);
            this.grpOptions.Controls.Add(this.cbOption1);
            this.grpOptions.Controls.Add(this.cbOption4);
            this.grpOptions.Controls.Add(this.cbOption2);
            this.grpOptions.Location = new System.Drawing.Point(12, 12);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(295, 203);
            this.grpOptions.TabIndex = 7;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = "OEM Configuration Options";
            // 
            // cbOption16
            // 
            this.cbOption16.AutoSize = true;
            this.cbOption16.Location = new System.Drawing.Point(159, 173);
            this.cbOption16.Name = "cbOption16";
            this.cbOption16.Size = new System.Drawing.Size(72, 17);
            this.cbOption16.TabIndex = 16;
            this.cbOption16.Text = "Option 16";
            this.cbOption16.UseVisualStyleBackColor = true;
            // 
            // cbOption15
            // 
            this.cbOption15.AutoSize = true;
            this.cbOption15.Location = new System.Drawing.Point(159, 151);
            this.cbOption15.Name = "cbOption15";
            this.cbOption15.Size = new System.Drawing.Size(72, 17);
            this.cbOption15.TabIndex = 15;
            this.cbOption15.Text = "Option 15";
            this.cbOption15.UseVisualStyleBackColor = true;
            // 
            // cbOption14
            // 
            this.cbOption14.AutoSize = true;
            this.cbOption14.Location = new System.Drawing.Point(159, 129);
            this.cbOption14.Name = "cbOption14";
            this.cbOption14.Size = new System.Drawing.Size(72, 17);
            this.cbOption14.TabIndex = 14;
            this.cbOption14.Text = "Option 14";
            this.cbOption14.UseVisualStyleBackColor = true;
            // 
            // cbOption13
            // 
            this.cbOption13.AutoSize = true;
            this.cbOption13.Location = new System.Drawing.Point(159, 107);
            this.cbOption13.Name = "cbOption13";
            this.cbOption13.Size = new System.Drawing.Size(72, 17);
            this.cbOption13.TabIndex = 13;
            this.cbOption13.Text = "Option 13";
            this.cbOption13.UseVisualStyleBackColor = true;
            // 
            // cbOption12
            // 
            this.cbOption12.AutoSize = true;
            this.cbOption12.Location = new System.Drawing.Point(159, 85);
            this.cbOption12.Name = "cbOption12";
            this.cbOption12.Size = new System.Drawing.Size(72, 17);
            this.cbOption12.TabIndex = 12;
            this.cbOption12.Text = "Option 12";
            this.cbOption12.UseVisualStyleBackColor = true;
            // 
            // cbOption11
            // 
            this.cbOption11.AutoSize = true;
            this.cbOption11.Location = new System.Drawing.Point(159, 63);
            this.cbOption11.Name = "cbOption11";
            this.cbOption11.Size = new System.Drawing.Size(72, 17);
            this.cbOption11.TabIndex = 11;
            this.cbOption11.Text = "Option 11";
            this.cbOption11.UseVisualStyleBackColor = true;
            // 
            // cbOption10
            // 
            this.cbOption10.AutoSize = true;
            this.cbOption10.Location = new System.Drawing.Point(159, 41);
            this.cbOption10.Name = "cbOption10";
            this.cbOption10.Size = new System.Drawing.Size(72, 17);
            this.cbOption10.TabIndex = 10;
            this.cbOption10.Text = "Option 10";
            this.cbOption10.UseVisualStyleBackColor = true;
            // 
            // cbOption9
            // 
            this.cbOption9.AutoSize = true;
            this.cbOption9.Location = new System.Drawing.Point(159, 19);
            this.cbOption9.Name = "cbOption9";
            this.cbOption9.Size = new System.Drawing.Size(66, 17);
            this.cbOption9.TabIndex = 9;
            this.cbOption9.Text = "Option 9";
            this.cbOption9.UseVisualStyleBackColor = true;
            // 
            // cbOption7
            // 
            this.cbOption7.AutoSize = true;
            this.cbOption7.Location = new System.Drawing.Point(26, 151);
            this.cbOption7.Name = "cbOption7";
            this.cbOption7.Size = new System.Drawing.Size(66, 17);
            this.cbOption7.TabIndex = 8;
            this.cbOption7.Text = "Option 7";
            this.cbOption7.UseVisualStyleBackColor = true;
            // 
            // cbOption5
            // 
            this.cbOption5.AutoSize = true;
            this.cbOption5.Location = new System.Drawing.Point(26, 107);
            this.cbOption5.Name = "cbOption5";
            this.cbOption5.Size = new System.Drawing.Size(66, 17);
            this.cbOption5.TabIndex = 7;
            this.cbOption5.Text = "Option 5";
            this.cbOption5.UseVisualStyleBackColor = true;
            // 
            // cbOption8
            // 
            this.cbOption8.AutoSize = true;
            this.cbOption8.Location = new System.Drawing.Point(26, 173);
            this.cbOption8.Name = "cbOption8";
            this.cbOption8.Size = new System.Drawing.Size(66, 17);
            this.cbOption8.TabIndex = 6;
            this.cbOption8.Text = "Option 8";
            this.cbOption8.UseVisualStyleBackColor = true;
            // 
            // cbOption6
            // 
            this.cbOption6.AutoSize = true;
            this.cbOption6.Location = new System.Drawing.Point(26, 129);
            this.cbOption6.Name = "cbOption6";
            this.cbOption6.Size = new System.Drawing.Size(66, 17);
            this.cbOption6.TabIndex = 5;
            this.cbOption6.Text = "Option 6";
            this.cbOption6.UseVisualStyleBackColor = true;
            // 
            // cbOption3
            // 
            this.cbOption3.AutoSize = true;
            this.cbOption3.Location = new System.Drawing.Point(26, 63);
            this.cbOption3.Name = "cbOption3";
            this.cbOption3.Size = new System.Drawing.Size(66, 17);
            this.cbOption3.TabIndex = 4;
            this.cbOption3.Text = "Option 3";
            this.cbOption3.UseVisualStyleBackColor = true;
            // 
            // cbOption1
            // 
            this.cbOption1.AutoSize = true;
            this.cbOption1.Location = new System.Drawing.Point(26, 19);
            this.cbOption1.Name = "cbOption1";
            this.cbOption1.Size = new System.Drawing.Size(66, 17);
            this.cbOption1.TabIndex = 3;
            this.cbOption1.Text = "Option 1";
            this.cbOption1.UseVisualStyleBackColor = true;
            // 
            // cbOption4
            // 
            this.cbOption4.AutoSize = true;
            this.cbOption4.Location = new System.Drawing.Point(26, 85);
            this.cbOption4.Name = "cbOption4";
            this.cbOption4.Size = new System.Drawing.Size(66, 17);
            this.cbOption4.TabIndex = 2;
            this.cbOption4.Text = "Option 4";
            this.cbOption4.UseVisualStyleBackColor = true;
            // 
            // cbOption2
            // 
            this.cbOption2.AutoSize = true;
            this.cbOption2.Location = new System.Drawing.Point(26, 41);
            this.cbOption2.Name = "cbOption2";
            this.cbOption2.Size = new System.Drawing.Size(66, 17);
            this.cbOption2.TabIndex = 1;
            this.cbOption2.Text = "Option 2";
            this.cbOption2.UseVisualStyleBackColor = true;
            // 
            // OemOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 256);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.grpOptions);
            this.Name = "OemOptions";
            this.Text = "OemOptions";
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Reads nothing from the boxes; the chosen bits stay on the form until GetVars is called.
        /// </summary>
        private void OK_Click(object sender, System.EventArgs e)
        {
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }

        }

        /// <summary>
        /// WindUp runs inside a try so base.Dispose(true) still runs if disposing components
        /// throws; the disposing-false path skips WindUp.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] //This function disposes of anything the form was using
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.WindUp();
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

        /// <summary>
        /// Disposes the component container when one exists; the form's own controls are released
        /// by the base disposal.
        /// </summary>
        private void WindUp()
        {
            if (components != null)
                components.Dispose();
        }
    }
}
