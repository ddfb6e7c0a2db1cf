/*
 * Shows a modal single-line text prompt and reuses the same form across calls. Show fills the text
 * box and the label, then runs ShowDialog. It copies the text back through the ref argument only
 * when the dialog ends with OK. The OK button's click handler stores the text in InputValue before
 * the dialog closes.
 */
using System;
using System.Windows.Forms;
using Torderel.Privomex.Custom;
using System.Drawing;
using System.Drawing.Printing;

namespace Torderel.Privomex.Custom.CuteBase
{
    /// <summary>
    /// Input box
    /// </summary>
    // Version 1.01
    public class InputBox : Form
    {
        /// <summary>
        /// Created on first use by instance and then kept, so the form is reused rather than
        /// rebuilt.
        /// </summary>
        private static InputBox _instance = null;
        private InputBox()
        {
            InitializeComponent();
        }


        // Gibt die letzte Usereingabe im Standard Input Textfeld zurück
        public string InputValue {get; set;}

        public static InputBox instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InputBox();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Zeigt einen InputBox als Ersatz zu Pep
        /// </summary>
        /// <param name="strInput">Eingetragener Wert</param>
        /// <param name="caption">Überschrift/Titel der Inputbox</param>
        /// <returns>Returns DialogResult</returns>
        public static DialogResult Show(ref string strInput, string caption)
        {
            // InputValue is primed as well, so it already holds the passed value before the OK
            // handler runs.
            instance.textBox1.Text = strInput;
            instance.InputValue = strInput;
            instance.lbl_prompt.Text = caption;
            DialogResult answer = _instance.ShowDialog();
            // On Cancel, or when the window is closed, strInput keeps the value the caller passed
            // in.
            if (answer == DialogResult.OK)
            {
                strInput = _instance.InputValue;
            }
            return answer;
        }    

        private void btn_OK_Click(object sender, EventArgs e)
        {
            InputValue = textBox1.Text;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbl_prompt;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbl_prompt = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_prompt
            // 
            this.lbl_prompt.AutoSize = true;
            this.lbl_prompt.Location = new System.Drawing.Point(11, 10);
            this.lbl_prompt.Name = "lbl_prompt";
            this.lbl_prompt.Size = new System.Drawing.Size(0, 13);
            this.lbl_prompt.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(11, 33);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(378, 20);
            this.textBox1.TabIndex = 1;
            // 
            // btn_OK
            // 
            this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_OK.Location = new System.Drawing.Point(313, 62);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(75, 26);
            this.btn_OK.TabIndex = 2;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(232, 62);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 26);
            this.btn_Cancel.TabIndex = 3;
            this.btn_Cancel.Text = "Abbrechen";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // InputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(399, 100);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lbl_prompt);
            this.Name = "InputBox";
            this.ShowIcon = false;
            this.Text = "InputBox";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
