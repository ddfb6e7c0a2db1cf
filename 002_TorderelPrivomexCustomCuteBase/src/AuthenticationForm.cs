/*
 * Shows a modal login dialog with a user field and a masked password field, and reports what was
 * typed. Each static Show builds a fresh form, prefills the user, clears the password, sets the
 * caption, blocks in ShowDialog, disposes the form and then reads the two fields that the button
 * handlers set. OK copies both texts; Cancel, also reached through Escape as the CancelButton,
 * sets both to null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Torderel.Privomex.Custom.CuteBase {
	public class AuthenticationForm : Form {
		private System.ComponentModel.IContainer components;
		private TextBox textBox1;
		private TextBox textBox2;
		private Button btn_OK;
		private Button btn_Cancel;
		private Label label1;
		private Label label2;

		/// <summary>
		/// Both stay null unless OK is clicked, so a null value means the dialog was not confirmed.
		/// </summary>
		private string userId = null;
		private string password = null;

		public AuthenticationForm() {
            InitializeComponent();
		}

		/// <summary>
		/// Returns true only when OK was clicked and both texts match the expected values exactly,
		/// case included.
		/// </summary>
		public static bool Show(string caption, string userid, string expectedUserId, string expectedPassword) {
            AuthenticationForm authForm = new AuthenticationForm();
            authForm.textBox1.Text = userid;
            authForm.textBox2.Text = "";
            authForm.Text = caption;
            authForm.ShowDialog();
            // The fields are ordinary members, so they can still be read after Dispose.
            authForm.Dispose();

            if (authForm.userId == null || authForm.password == null) {
                return false;
            }
			return authForm.userId.Equals(expectedUserId) && authForm.password.Equals(expectedPassword);
		}


		/// <summary>
		/// Returns { user, password }, with both entries null when the dialog was cancelled.
		/// </summary>
		public static string[] Show(string caption, string userid) {
			string[] ret = new string[2];
			AuthenticationForm authForm = new AuthenticationForm();
			authForm.textBox1.Text = userid;
			authForm.textBox2.Text = "";
			authForm.Text = caption;
			authForm.ShowDialog();
			authForm.Dispose();
			ret[0] = authForm.userId;
			ret[1] = authForm.password;

			return ret;
		}

		private void btn_Cancel_Click(object sender, EventArgs e) {
			userId = null;
			password = null;
			this.Close();
		}

		private void btn_OK_Click(object sender, EventArgs e) {
			userId = textBox1.Text;
			password = textBox2.Text;
			this.Close();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(106, 25);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(139, 20);
            this.textBox1.TabIndex = 0;
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(106, 51);
            this.textBox2.Name = "textBox2";
            this.textBox2.PasswordChar = '*';
            this.textBox2.Size = new System.Drawing.Size(139, 20);
            this.textBox2.TabIndex = 1;
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(176, 92);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(88, 25);
            this.btn_OK.TabIndex = 2;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(8, 92);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(98, 24);
            this.btn_Cancel.TabIndex = 3;
            this.btn_Cancel.Text = "Abbrechen";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Benutzer";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(27, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Passwort";
            // 
            // AuthenticationForm
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(277, 129);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Name = "AuthenticationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Anmeldung";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
