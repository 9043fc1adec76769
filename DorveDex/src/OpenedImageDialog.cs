/*
 * Modal picker that lists document names and lets the user choose several of them; callers fill
 * AvailableDocuments before showing it and read SelectedDocuments after OK.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorveDex
{
	public class OpenedImageDialog : DevExpress.XtraEditors.XtraForm
	{
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.SimpleButton btnOK;
		private DevExpress.XtraEditors.ListBoxControl lstDocuments;

		public OpenedImageDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent so that the controls it may relabel already exist.
			ImageInputForm.LoadLocalText(this);
		}

		public List<string> AvailableDocuments
		{
			// Returns null if the bound source is not a List<string>.
			get { return lstDocuments.DataSource as List<string>; }
			set 
			{
				// Clearing the source first makes the control drop its old binding before it takes
				// the new list.
				lstDocuments.DataSource = null; 
				lstDocuments.DataSource = value;
			}
		}

		public IList<string> SelectedDocuments
		{
			get
			{
				// do not return the SelectedItems collection of lstDocuments because when the form is disposed, the collection will be disposed too
				List<string> selectedItems = new List<string>();
				// Builds a fresh list on each call.
				foreach (string item in lstDocuments.SelectedItems)
				{
					selectedItems.Add(item);
				}
				return selectedItems;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenedImageDialog));
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
			this.lstDocuments = new DevExpress.XtraEditors.ListBoxControl();
			((System.ComponentModel.ISupportInitialize)(this.lstDocuments)).BeginInit();
			this.SuspendLayout();
			// 
			// labelControl1
			// 
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
			this.labelControl1.LineVisible = true;
			this.labelControl1.Name = "labelControl1";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel.Appearance.Font")));
			this.btnCancel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnCancel.Appearance.ForeColor")));
			this.btnCancel.Appearance.Options.UseFont = true;
			this.btnCancel.Appearance.Options.UseForeColor = true;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnOK.Appearance.Font")));
			this.btnOK.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnOK.Appearance.ForeColor")));
			this.btnOK.Appearance.Options.UseFont = true;
			this.btnOK.Appearance.Options.UseForeColor = true;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			// 
			// lstDocuments
			// 
			this.lstDocuments.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lstDocuments.Appearance.Font")));
			this.lstDocuments.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.lstDocuments, "lstDocuments");
			this.lstDocuments.Name = "lstDocuments";
			this.lstDocuments.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			// 
			// OpenedImageDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lstDocuments);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.labelControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.LookAndFeel.SkinName = "EssentialsMainSkin";
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.Name = "OpenedImageDialog";
			((System.ComponentModel.ISupportInitialize)(this.lstDocuments)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
