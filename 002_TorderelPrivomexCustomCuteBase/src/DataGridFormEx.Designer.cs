namespace Torderel.Privomex.Custom.CuteBase
{
    partial class DataGridFormEx
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridFormEx));
            this.components = new System.ComponentModel.Container();
            this.btn_SaveXml = new System.Windows.Forms.Button();
            this.btn_LoadXml = new System.Windows.Forms.Button();
            this.btn_ExportSql = new System.Windows.Forms.Button();
            this.btn_ExportCsv = new System.Windows.Forms.Button();
            this.btn_ImportCsv = new System.Windows.Forms.Button();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.datensatzanzahlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // file buttons, right of the inherited ones, placed in the size DataGridForm has scaled to
            // 
            System.Windows.Forms.Button[] fileButtons = { this.btn_SaveXml, this.btn_LoadXml, this.btn_ExportSql, this.btn_ExportCsv, this.btn_ImportCsv };
            string[] fileButtonTexts = { "XML speichern", "XML laden", "SQL-Skript", "Export (Tab)", "Import (Tab)" };
            for (int i = 0; i < fileButtons.Length; i++)
            {
                fileButtons[i].Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
                fileButtons[i].Location = new System.Drawing.Point(this.ClientSize.Width - 470 + 92 * i, this.ClientSize.Height - 36);
                fileButtons[i].Size = new System.Drawing.Size(88, 22);
                fileButtons[i].Text = fileButtonTexts[i];
                fileButtons[i].UseVisualStyleBackColor = true;
                this.Controls.Add(fileButtons[i]);
            }
            this.btn_SaveXml.Name = "btn_SaveXml";
            this.btn_SaveXml.Click += new System.EventHandler(this.btn_SaveXml_Click);
            this.btn_LoadXml.Name = "btn_LoadXml";
            this.btn_LoadXml.Click += new System.EventHandler(this.btn_LoadXml_Click);
            this.btn_ExportSql.Name = "btn_ExportSql";
            this.btn_ExportSql.Click += new System.EventHandler(this.btn_ExportSql_Click);
            this.btn_ExportCsv.Name = "btn_ExportCsv";
            this.btn_ExportCsv.Click += new System.EventHandler(this.btn_ExportCsv_Click);
            this.btn_ImportCsv.Name = "btn_ImportCsv";
            this.btn_ImportCsv.Click += new System.EventHandler(this.btn_ImportCsv_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.Add(this.datensatzanzahlToolStripMenuItem);
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.datensatzanzahlToolStripMenuItem.Name = "datensatzanzahlToolStripMenuItem";
            this.datensatzanzahlToolStripMenuItem.Text = "Datensatzanzahl";
            this.datensatzanzahlToolStripMenuItem.Click += new System.EventHandler(this.datensatzanzahlToolStripMenuItem_Click);
            this.dataGridControl.ContextMenuStrip = this.contextMenuStrip;
            // 
            // DataGridFormEx
            // 
            // Size and scaling come from DataGridForm; setting them again here scaled its controls twice.
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DataGridFormEx";
            this.Text = "DataGridFormEx";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btn_SaveXml;
        private System.Windows.Forms.Button btn_LoadXml;
        private System.Windows.Forms.Button btn_ExportSql;
        private System.Windows.Forms.Button btn_ExportCsv;
        private System.Windows.Forms.Button btn_ImportCsv;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem datensatzanzahlToolStripMenuItem;
    }
}
