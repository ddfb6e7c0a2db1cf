using System.ComponentModel;
using System.Windows.Forms;
using Torderel.Framework.WorkItemModel;
using Torderel.Privomex.Custom.SapConv.All;

namespace Torderel.Privomex.Custom.SapConv.Skin {
    public class InfoDialog : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Label lbl_msg;
        private System.Windows.Forms.Label lbl_pubName;
        private System.Windows.Forms.PictureBox pictureBox1;

        public InfoDialog() {
            //
            // Der Konstruktor des Windows Form-Designers
            //
            InitializeComponent();
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
            string s = fvi.ProductName + "\r\n" + fvi.CompanyName + "\r\n" + fvi.FileVersion + " "  ;
            // Needs Common.CmdProcessor from a completed SupplySettings. The "as string" cast
            // yields null for a non-string value, which then adds nothing after "DB ".
            string dbVersion = Common.CmdProcessor.MainEnv.dbVert.GetStmtScalar("select prop_value from u_sdl_property where prop_name='_DATABASE_VERSION'") as string;
            s = s + "\r\nDB " + dbVersion;

            lbl_msg.Text   = s;
            s = Common.AppDtvConfig.ProgName + " " + Common.AppDtvConfig.Version + "\r\n" + fvi.LegalCopyright;
            lbl_pubName.Text = s;
        }
        private void btn_OK_Click(object sender, System.EventArgs e) {
            // btn_OK is also AcceptButton and CancelButton, so Enter and Escape close the dialog
            // as well.
            Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoDialog));
            this.btn_OK = new System.Windows.Forms.Button();
            this.lbl_msg = new System.Windows.Forms.Label();
            this.lbl_pubName = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_OK
            // 
            this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_OK.Location = new System.Drawing.Point(395, 141);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(72, 22);
            this.btn_OK.TabIndex = 0;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // lbl_msg
            // 
            this.lbl_msg.AutoSize = true;
            this.lbl_msg.Location = new System.Drawing.Point(88, 71);
            this.lbl_msg.Name = "lbl_msg";
            this.lbl_msg.Size = new System.Drawing.Size(22, 13);
            this.lbl_msg.TabIndex = 1;
            this.lbl_msg.Text = "(...)";
            // 
            // lbl_pubName
            // 
            this.lbl_pubName.AutoSize = true;
            this.lbl_pubName.Location = new System.Drawing.Point(88, 24);
            this.lbl_pubName.Name = "lbl_pubName";
            this.lbl_pubName.Size = new System.Drawing.Size(69, 13);
            this.lbl_pubName.TabIndex = 2;
            this.lbl_pubName.Text = "(publicName)";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(24, 21);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(53, 63);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // InfoDialog
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_OK;
            this.ClientSize = new System.Drawing.Size(479, 175);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lbl_pubName);
            this.Controls.Add(this.lbl_msg);
            this.Controls.Add(this.btn_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDialog";
            this.Text = "Info";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }

}
