/*
 * Shows a block of text in a resizable, non-wrapping monospace box whose context menu offers
 * search, select-all, copy and paste. Callers assign ContentText; the search handler keeps its
 * last term in a field and always continues from the end of the current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.CuteBase {
	public class TextForm : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem suchenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem allesMarkierenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem kopierenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem einfügenToolStripMenuItem;
		private System.Windows.Forms.TextBox textBox;
		/// <summary>
		/// Last search term, kept between searches so the input box opens with it filled in.
		/// </summary>
		string what = "";

		public TextForm() {
			InitializeComponent();
			// Mono gives every TextBox a menu of its own, which would hide contextMenuStrip.
			this.textBox.ContextMenu = null;
		}

		public string ContentText {
			get {
				return this.textBox.Text;
			}
			set {
				this.textBox.Text = value;
				// Puts the caret at the top with nothing selected, so the first search starts from
				// the beginning of the new text.
				this.textBox.SelectionStart = 0;
				this.textBox.SelectionLength = 0;
			}
		}

		private void suchenToolStripMenuItem_Click(object sender, System.EventArgs e) {
			if (DialogResult.OK != InputBox.Show(ref what, "Suche:"))
				return;

			// Starting after the current selection makes a repeated search find the next match;
			// there is no wrap-around, so after the last match the search reports not found.
			int start = this.textBox.SelectionStart + this.textBox.SelectionLength;
			int i = this.textBox.Text.IndexOf(what, start);
			if (i < 0) {
				MessageBox.Show("Nicht gefunden");
				return;
			}
			this.textBox.Select(i, what.Length);
			this.textBox.ScrollToCaret();
		}

		private void allesMarkierenToolStripMenuItem_Click(object sender, System.EventArgs e) {
			this.textBox.SelectAll();
		}

		private void kopierenToolStripMenuItem_Click(object sender, System.EventArgs e) {
			// Clipboard.SetText throws on an empty string, so an empty selection is skipped.
			if (this.textBox.SelectionLength == 0)
				return;
			Clipboard.SetText(this.textBox.SelectedText);
		}

		private void einfügenToolStripMenuItem_Click(object sender, System.EventArgs e) {
			// Replaces the selection with the clipboard text, or inserts it at the caret when
			// nothing is selected.
			this.textBox.SelectedText = Clipboard.GetText();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.textBox = new System.Windows.Forms.TextBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.suchenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.allesMarkierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kopierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.einfügenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.AcceptsReturn = true;
			this.textBox.AcceptsTab = true;
			this.textBox.AllowDrop = true;
			this.textBox.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox.ContextMenuStrip = this.contextMenuStrip;
			this.textBox.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox.HideSelection = false;
			this.textBox.Location = new System.Drawing.Point(7, 6);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ScrollBars = ScrollBars.Both;
			this.textBox.Size = new System.Drawing.Size(706, 354);
			this.textBox.TabIndex = 0;
			this.textBox.WordWrap = false;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.suchenToolStripMenuItem,
            this.allesMarkierenToolStripMenuItem,
            this.kopierenToolStripMenuItem,
            this.einfügenToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(158, 114);
			// 
			// suchenToolStripMenuItem
			// 
			this.suchenToolStripMenuItem.Name = "suchenToolStripMenuItem";
			this.suchenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.suchenToolStripMenuItem.Text = "Suchen";
			this.suchenToolStripMenuItem.Click += new System.EventHandler(this.suchenToolStripMenuItem_Click);
			// 
			// allesMarkierenToolStripMenuItem
			// 
			this.allesMarkierenToolStripMenuItem.Name = "allesMarkierenToolStripMenuItem";
			this.allesMarkierenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.allesMarkierenToolStripMenuItem.Text = "Alles markieren";
			this.allesMarkierenToolStripMenuItem.Click += new System.EventHandler(this.allesMarkierenToolStripMenuItem_Click);
			// 
			// kopierenToolStripMenuItem
			// 
			this.kopierenToolStripMenuItem.Name = "kopierenToolStripMenuItem";
			this.kopierenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.kopierenToolStripMenuItem.Text = "Kopieren";
			this.kopierenToolStripMenuItem.Click += new System.EventHandler(this.kopierenToolStripMenuItem_Click);
			// 
			// einfügenToolStripMenuItem
			// 
			this.einfügenToolStripMenuItem.Name = "einfügenToolStripMenuItem";
			this.einfügenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.einfügenToolStripMenuItem.Text = "Einfügen";
			this.einfügenToolStripMenuItem.Click += new System.EventHandler(this.einfügenToolStripMenuItem_Click);
			// 
			// TextForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(719, 372);
			this.Controls.Add(this.textBox);
			this.Name = "TextForm";
			this.ShowIcon = false;
			this.Text = "TextForm";
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
