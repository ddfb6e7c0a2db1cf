/*
 * A form for maintaining rows of u_sdl_xml, each an id with a stored XML text, over the connection
 * of the DbHelper passed in. The combo box lists all ids, and its text is the key for every
 * action. Storing inserts a new row or updates an existing one, chosen by countById, then
 * refreshes the list; loading reads the text back in chunks into the editor. Database errors are
 * shown in a message box and never leave the form.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All;

namespace Torderel.Privomex.Custom.SapConv.Skin 
{
    public class FeedTextTable : System.Windows.Forms.Form {
        /// <summary>
        /// Owned by the caller. ExecuteScalar, ExecuteNonQuery and ExecuteReader here need its
        /// Connection to be open already.
        /// </summary>
        private Torderel.Privomex.Custom.CuteBase.DbHelper _dbVert;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_Store;
        private System.Windows.Forms.Button btn_retrieve;
        private System.Windows.Forms.Button btn_delete;
        private System.Windows.Forms.TextBox t_bulktext;
        private System.Windows.Forms.ComboBox cb_key;
        private System.Windows.Forms.Label label1;
        
        public FeedTextTable(Torderel.Privomex.Custom.CuteBase.DbHelper dbAccess) {
            InitializeComponent();
            _dbVert = dbAccess;
            updateCombo();
        }
        /// <summary>
        /// Counts rows for the id through a parameter, so the id text is never spliced into the
        /// SQL. A result of 0 means "not stored yet" to both callers.
        /// </summary>
        private int countById(string id) {
            SqlCommand cntcommand = new SqlCommand("select count(*) from u_sdl_xml where id=@id", _dbVert.Connection);
            cntcommand.Parameters.Add(new SqlParameter("@id", System.Data.SqlDbType.VarChar)).Value = id;
            return (int)cntcommand.ExecuteScalar();
        }
        private void btn_Store_Click(object sender, System.EventArgs e) {
            try {
                string id = cb_key.Text;
                string cmdtxt;
                // Example: a new id "abc" counts 0 and is inserted; storing "abc" again counts 1
                // and updates its text.
                if (countById(id) == 0) {
                    cmdtxt  = "insert into u_sdl_xml (id,xmltext) values (@id,@xmltext)";
                } else {
                    cmdtxt = "update u_sdl_xml set xmltext = @xmltext where id = @id";
                }
	            SqlCommand mycommand = new SqlCommand(cmdtxt,_dbVert.Connection);

				SqlParameter mycolvalue = new SqlParameter("@id",System.Data.SqlDbType.VarChar);
				mycolvalue.Direction = System.Data.ParameterDirection.Input;
				mycommand.Parameters.Add(mycolvalue);
				mycolvalue.Value = id;

				mycolvalue = new SqlParameter("@xmltext",System.Data.SqlDbType.VarChar);
				mycolvalue.Direction = System.Data.ParameterDirection.Input;
				mycommand.Parameters.Add(mycolvalue);
				mycolvalue.Value = t_bulktext.Text;

				mycommand.ExecuteNonQuery();
                // Rebinds the list so that a newly inserted id appears in it.
                updateCombo();
            } catch (System.Exception e2) {
                System.Windows.Forms.MessageBox.Show(e2.Message, Torderel.Privomex.Custom.SapConv.All.AppConsts.MSG_CAPTION_ERR);
            }
        }
        /// <summary>
        /// Fills a fresh DataTable with all ids in sorted order and binds it through a
        /// BindingSource. Fill opens and closes the connection itself when it is closed.
        /// </summary>
        private void updateCombo() {
            try {
                SqlDataAdapter da = new SqlDataAdapter("select id from u_sdl_xml order by id",_dbVert.Connection);
                System.Data.DataTable dbt= new System.Data.DataTable();
                da.Fill(dbt);
                System.Windows.Forms.BindingSource bs = new System.Windows.Forms.BindingSource();
                bs.DataSource = dbt;
                cb_key.DataSource = bs;
                cb_key.DisplayMember = "id";
            } catch (System.Exception e1) {
                    System.Windows.Forms.MessageBox.Show(e1.Message);
            }
        }
        private void btn_retrieve_Click(object sender, System.EventArgs e) {
            try {
                string id = cb_key.Text;
                // A missing id is reported, and the editor keeps its current text.
                if (countById(id) == 0) {
                    System.Windows.Forms.MessageBox.Show("Kein Satz mit der ID '" + id + "'", Torderel.Privomex.Custom.SapConv.All.AppConsts.MSG_CAPTION_ERR);
                    return;
                }
                SqlCommand mycommand = new SqlCommand("select xmltext from u_sdl_xml where id=@id" , _dbVert.Connection);
                mycommand.Parameters.Add(new SqlParameter("@id", System.Data.SqlDbType.VarChar)).Value = id;

                SqlDataReader myDataReader;
                // SequentialAccess streams the column instead of buffering the whole row, so the
                // text is pulled piece by piece with GetChars.
                myDataReader = mycommand.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                char[] mychararray = new char[255];
                long charsread;			// gibt die Anzahl gelesener Zeichen resp Pos im Datenstrom an
                long chunkLength;
                int bufferIndex;
                charsread = 0;
                bufferIndex = 0;
                // Schleife bis zum Datenstom-Ende; the reader is closed even when a read fails, so
                // the shared connection stays usable.
                try {
                while (myDataReader.Read()) {
                    // Reads column 0 from offset charsread into the buffer at index bufferIndex (0),
                    // at most 255 characters, and returns how many were read. Example: a
                    // 600-character text gives 255, 255, 90 and then 0, which ends the loop with
                    // charsread at 600.
                    while ((chunkLength = myDataReader.GetChars(0, charsread, mychararray, bufferIndex, mychararray.Length)) > 0) {
                        charsread = charsread + chunkLength;
                        // Datastrom einlesen und auf Dateiausgabe vorbereiten
                        for (int i = 0; i < chunkLength; i++) {
                            sb.Append(mychararray[i]);
                        }
                    }
                }
                } finally {
                myDataReader.Close();
                }
                t_bulktext.Text = sb.ToString();
            }  catch (System.Exception e1) {
                System.Windows.Forms.MessageBox.Show(e1.Message, Torderel.Privomex.Custom.SapConv.All.AppConsts.MSG_CAPTION_ERR);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedTextTable));
            this.btn_Store = new System.Windows.Forms.Button();
            this.btn_retrieve = new System.Windows.Forms.Button();
            this.btn_delete = new System.Windows.Forms.Button();
            this.t_bulktext = new System.Windows.Forms.TextBox();
            this.cb_key = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_Store
            // 
            this.btn_Store.Location = new System.Drawing.Point(407, 11);
            this.btn_Store.Name = "btn_Store";
            this.btn_Store.Size = new System.Drawing.Size(71, 21);
            this.btn_Store.TabIndex = 1;
            this.btn_Store.Text = "Speichern";
            this.btn_Store.UseVisualStyleBackColor = true;
            this.btn_Store.Click += new System.EventHandler(this.btn_Store_Click);
            // 
            // btn_retrieve
            // 
            this.btn_retrieve.Location = new System.Drawing.Point(256, 12);
            this.btn_retrieve.Name = "btn_retrieve";
            this.btn_retrieve.Size = new System.Drawing.Size(51, 21);
            this.btn_retrieve.TabIndex = 2;
            this.btn_retrieve.Text = "Laden";
            this.btn_retrieve.UseVisualStyleBackColor = true;
            this.btn_retrieve.Click += new System.EventHandler(this.btn_retrieve_Click);
            // 
            // btn_delete
            // 
            this.btn_delete.Location = new System.Drawing.Point(325, 11);
            this.btn_delete.Name = "btn_delete";
            this.btn_delete.Size = new System.Drawing.Size(64, 22);
            this.btn_delete.TabIndex = 3;
            this.btn_delete.Text = "Löschen";
            this.btn_delete.UseVisualStyleBackColor = true;
            // 
            // t_bulktext
            // 
            this.t_bulktext.AcceptsReturn = true;
            this.t_bulktext.AcceptsTab = true;
            this.t_bulktext.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.t_bulktext.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_bulktext.Location = new System.Drawing.Point(9, 45);
            this.t_bulktext.Multiline = true;
            this.t_bulktext.Name = "t_bulktext";
            this.t_bulktext.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.t_bulktext.Size = new System.Drawing.Size(707, 275);
            this.t_bulktext.TabIndex = 4;
            this.t_bulktext.WordWrap = false;
            // 
            // cb_key
            // 
            this.cb_key.FormattingEnabled = true;
            this.cb_key.Location = new System.Drawing.Point(70, 12);
            this.cb_key.Name = "cb_key";
            this.cb_key.Size = new System.Drawing.Size(180, 21);
            this.cb_key.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Schlüssel";
            // 
            // FeedTextTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 331);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_key);
            this.Controls.Add(this.t_bulktext);
            this.Controls.Add(this.btn_delete);
            this.Controls.Add(this.btn_retrieve);
            this.Controls.Add(this.btn_Store);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 200);
            this.Name = "FeedTextTable";
            this.Text = "FeedTextTable";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
