/*
 * Keeps one shared progress window that shows a headline and a message line, reached through
 * static calls. Display and DisplayThreadsafe hand the text to syncBridgeControl1.Inbound. The
 * text boxes are only written in syncBridgeControl1_Outbound, the handler wired to the bridge's
 * Outbound event, which also shows the window the first time. The hint "hide" closes the form and
 * clears the static instance, so the next call builds a fresh window. The nested Receiver lets the
 * same window be attached as a TraceListener.
 */
using System;
using System.Windows.Forms;
using Torderel.Privomex.Custom;

namespace Torderel.Privomex.Custom.CuteBase
{
    /// <summary>
    /// Zeigt einen Lauftext.
    /// Vorteil: Dieser Text wird NICHT in den Jobausgabe eingeblendet.
    /// Verwendung schnell & einfach: EntertainerForm.Display("Hallo Du!", "Grüße");
    /// </summary>
    /// Version 1.01
    public class EntertainerForm : Form
    {
        /// <summary>
        /// Filled lazily by Me and reset to null by hideForm; every static member works on this one
        /// instance.
        /// </summary>
        private static EntertainerForm _me = null;
        private static System.Windows.Forms.Form _parentForm = null;
        private Receiver receiver;

        /// <summary>
        /// Creates the form on first access, and again after hideForm has cleared it.
        /// </summary>
        public static EntertainerForm Me
        {
            get
            {
                if (_me == null)
                {
                    _me = new EntertainerForm();
                }

                return _me;
            }
        }
        public static void Display(string message)
        {
            Display(message, null);
        }
        public static void Display(string message, string header)
        {
            Me.DisplayThreadsafe(message, header);
        }
        /// <summary>
        /// Sends the "hide" hint, which Outbound turns into hideForm; the empty message is never
        /// shown.
        /// </summary>
        public static void Vanish()
        {
            Me.DisplayThreadsafe("", "hide");
        }
        public System.Diagnostics.TraceListener GetTraceListener()
        {
            return receiver;
        }                

        public EntertainerForm()
        {
            InitializeComponent();
            receiver = new Receiver(this);
        }

        /// <summary>
        /// Clears both boxes before closing so a later window starts blank, then drops the static
        /// reference; closing a form that is not modal disposes it, so the old instance must not be
        /// used again.
        /// </summary>
        public void hideForm()
        {
            // hier ein Reset, damit es beim nächsten Start nicht zu unschönen Anzeigen bzgl alter Hints kommt
            Me.t_headline.Text = "";
            Me.t_msg.Text = "";


            // EntertainerForm.Me zerstören, damit die Erzeugung bei einem erneuten Aufruf wieder frisch ist
            _me.Close();
            _me = null;
        }

        public SyncBridgeControl getSyncBridge()
        {
            return syncBridgeControl1;
        }

        public static void SetCaption(string caption)
        {
            Me.Text = caption;
        }

        /// <summary>
        /// Kept across hideForm, so every later window gets the same owner; it only matters the
        /// next time Outbound shows a hidden window.
        /// </summary>
        public static void SetParent(System.Windows.Forms.Form form)
        {
            _parentForm = form;
        }

        /// <summary>
        /// Any string hint other than "hide" becomes the headline; Receiver passes none, so trace
        /// output leaves the headline as it was. A null message leaves the message box as it was.
        /// </summary>
        private void syncBridgeControl1_Outbound(object sender, string msg, object hint)
        {
            try
            {
                string mode = hint as string;
                if ("hide".Equals(mode))
                {
                    hideForm();
                    return;
                }


                if (msg != null)
                {
                    Me.t_msg.Text = msg;
                }

                string headline = hint as string;
                if (headline != null)
                {
                    Me.t_headline.Text = headline;
                }
               
                if (!this.Visible)
                {
                    if (_parentForm != null)
                    {
                        Me.Show(_parentForm);
                    }
                    else
                    {
                        Me.Show();
                    }
                }

                // Update and DoEvents paint the new text at once even while the caller keeps the
                // message loop busy; the empty catch keeps display errors from reaching the
                // caller.
                Me.Update();
                Application.DoEvents();
            }
            catch { }
        }

        public void DisplayThreadsafe(string message)
        {
            DisplayThreadsafe(message, null);
        }

        public void DisplayThreadsafe(string message, string header)
        {
            syncBridgeControl1.Inbound(this, message, header);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox t_headline;
        private System.Windows.Forms.TextBox t_msg;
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
            this.t_headline = new System.Windows.Forms.TextBox();
            this.t_msg = new System.Windows.Forms.TextBox();
            this.syncBridgeControl1 = new SyncBridgeControl();
            this.SuspendLayout();
            // 
            // t_headline
            // 
            this.t_headline.BackColor = System.Drawing.SystemColors.Control;
            this.t_headline.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.t_headline.Enabled = false;
            this.t_headline.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_headline.Location = new System.Drawing.Point(4, 4);
            this.t_headline.Name = "t_headline";
            this.t_headline.ReadOnly = true;
            this.t_headline.Size = new System.Drawing.Size(494, 13);
            this.t_headline.TabIndex = 2;
            this.t_headline.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // t_msg
            // 
            this.t_msg.BackColor = System.Drawing.SystemColors.Control;
            this.t_msg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.t_msg.Enabled = false;
            this.t_msg.Location = new System.Drawing.Point(4, 58);
            this.t_msg.Name = "t_msg";
            this.t_msg.ReadOnly = true;
            this.t_msg.Size = new System.Drawing.Size(493, 13);
            this.t_msg.TabIndex = 3;
            this.t_msg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // syncBridgeControl1
            // 
            this.syncBridgeControl1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.syncBridgeControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.syncBridgeControl1.Location = new System.Drawing.Point(30, 41);
            this.syncBridgeControl1.Name = "syncBridgeControl1";
            this.syncBridgeControl1.Size = new System.Drawing.Size(24, 17);
            this.syncBridgeControl1.TabIndex = 4;
            this.syncBridgeControl1.Visible = false;
            this.syncBridgeControl1.Outbound += new SyncBridgeControl.GuiSyncEvent(this.syncBridgeControl1_Outbound);
            // 
            // EntertainerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(502, 112);
            this.ControlBox = false;
            this.Controls.Add(this.syncBridgeControl1);
            this.Controls.Add(this.t_msg);
            this.Controls.Add(this.t_headline);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "EntertainerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fortschritt";
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Klasse, die sich wie ein TraceListener verhält, um die Torderel-Lib zu bedienen
        /// </summary>
        private class Receiver : System.Diagnostics.TraceListener
        {
            private EntertainerForm outer;
            private SyncBridgeControl syncBridge;

            public Receiver(EntertainerForm outer)
            {
                this.outer = outer;
                this.syncBridge = outer.getSyncBridge();
            }

            /// <summary>
            /// Each write replaces the message line, because Outbound assigns the text rather than
            /// appending it; writes are dropped once the bridge is disposed.
            /// </summary>
            public override void Write(string message)
            {
                if (syncBridge == null || syncBridge.IsDisposed)
                    return;

                syncBridge.Inbound(this, message, null);
            }

            public override void WriteLine(string message)
            {
                if (syncBridge == null || syncBridge.IsDisposed)
                    return;

                syncBridge.Inbound(this, message, null);
            }
            
        }




    }
}
