/*
 * Provides an exception type that carries a numeric error code, and a window that collects log
 * text. LivelogForm's nested Receiver is a TraceListener that passes each write to the form's
 * bridge, with the line ending as the hint. syncBridgeControl1_Outbound appends the message and
 * that ending to the multiline box. The hint "hide" and the Schließen button only hide the window,
 * so the window and its collected text stay for reuse.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;

namespace Torderel.Privomex.Custom.CuteBase
{
    [Serializable]
    public class HumanException : Exception
    {
        /// <summary>
        /// Stays 0 when a constructor without errorCode is used.
        /// </summary>
        public int ErrorCode = 0;

        public HumanException(string msg) : base(msg) { }
        public HumanException(string msg, int errorCode) : base(msg) { ErrorCode = errorCode; }
        public HumanException(string msg, Exception inner) : base(msg, inner) { }
        public HumanException(string msg, Exception inner, int errorCode) : base(msg, inner) { ErrorCode = errorCode; }
    }

    /// <summary>
    /// Displays a form with audit information
    /// </summary>
    /// Version 1.00
    public class LivelogForm : Form
    {
        private Receiver receiver;

        public System.Diagnostics.TraceListener GetTraceListener()
        {
            return receiver;
        }

        public LivelogForm()
        {
            InitializeComponent();
            receiver = new Receiver(this);
        }

        public SyncBridgeControl getSyncBridge()
        {
            return syncBridgeControl1;
        }


        /// <summary>
        /// Hiding instead of closing keeps the form and its text; with ControlBox off, this button
        /// is the user's only way to dismiss the window.
        /// </summary>
        private void btn_Hide_Click(object sender, EventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch { }
        }

        /// <summary>
        /// Messages are appended rather than replaced, so the box grows with every entry, and the
        /// empty catch keeps display errors from reaching the logger.
        /// </summary>
        private void syncBridgeControl1_Outbound(object sender, string msg, object hint)
        {
            try
            {
                // Mit dem Hint "hide" wird die Form ausgeblendet.
                string mode = hint as string;
                if ("hide".Equals(mode))
                {
                    this.Hide();
                    return;
                }


                t_log.AppendText(msg);

                // Vom Receiver kommt im Hint der Zeilenabschluss, der hier angehängt wird.
                if (sender is LivelogForm.Receiver)
                {
                    // Only senders of type Receiver get the hint appended; any other sender must
                    // put its own line ending into msg.
                    t_log.AppendText((string)hint);
                }

            }
            catch { }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_Hide;
        private System.Windows.Forms.TextBox t_log;
        private SyncBridgeControl syncBridgeControl1;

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
            this.btn_Hide = new System.Windows.Forms.Button();
            this.t_log = new System.Windows.Forms.TextBox();
            this.syncBridgeControl1 = new SyncBridgeControl();
            this.SuspendLayout();
            // 
            // btn_Hide
            // 
            this.btn_Hide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Hide.Location = new System.Drawing.Point(486, 238);
            this.btn_Hide.Name = "btn_Hide";
            this.btn_Hide.Size = new System.Drawing.Size(82, 23);
            this.btn_Hide.TabIndex = 0;
            this.btn_Hide.Text = "Schließen";
            this.btn_Hide.UseVisualStyleBackColor = true;
            this.btn_Hide.Click += new System.EventHandler(this.btn_Hide_Click);
            // 
            // t_log
            // 
            this.t_log.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.t_log.Location = new System.Drawing.Point(3, 6);
            this.t_log.Multiline = true;
            this.t_log.Name = "t_log";
            this.t_log.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.t_log.Size = new System.Drawing.Size(565, 223);
            this.t_log.TabIndex = 1;
            this.t_log.WordWrap = false;
            // 
            // syncBridgeControl1
            // 
            this.syncBridgeControl1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.syncBridgeControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.syncBridgeControl1.Location = new System.Drawing.Point(78, 236);
            this.syncBridgeControl1.Name = "syncBridgeControl1";
            this.syncBridgeControl1.Size = new System.Drawing.Size(63, 24);
            this.syncBridgeControl1.TabIndex = 2;
            this.syncBridgeControl1.Visible = false;
            this.syncBridgeControl1.Outbound += new SyncBridgeControl.GuiSyncEvent(this.syncBridgeControl1_Outbound);
            // 
            // LivelogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(569, 265);
            this.ControlBox = false;
            this.Controls.Add(this.syncBridgeControl1);
            this.Controls.Add(this.t_log);
            this.Controls.Add(this.btn_Hide);
            this.Name = "LivelogForm";
            this.Text = "Ablaufprotokoll";
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Klasse, die sich wie ein TraceListener verhält, um die Torderel-Lib zu bedienen
        /// </summary>
        private class Receiver : System.Diagnostics.TraceListener
        {
            private LivelogForm outer;
            private SyncBridgeControl syncBridge;

            public Receiver(LivelogForm outer)
            {
                this.outer = outer;
                this.syncBridge = outer.getSyncBridge();
            }

            public override void Write(string message)
            {
                // Writes made after the form is disposed are dropped instead of going to a
                // disposed control.
                if (syncBridge == null || syncBridge.IsDisposed)
                    return;

                syncBridge.Inbound(this, message, "");
            }

            public override void WriteLine(string message)
            {
                if (syncBridge == null || syncBridge.IsDisposed)
                    return;

                syncBridge.Inbound(this, message, "\r\n");
            }
            
        }

    }




}
