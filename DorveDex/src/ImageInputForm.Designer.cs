using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using AxWMPLib;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DorveDex.Controls;
using Photomatix.Controls.Win32;
using Photomatix.Controls;
using Photomatix.Utils;
using AldeFen.Processing;
using DorveDex.Misc;
namespace DorveDex
{
    partial class ImageInputForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageInputForm));
            this.picHelpVideo = new DevExpress.XtraEditors.PictureEdit();
            this.picHelpSinglePhoto = new DevExpress.XtraEditors.PictureEdit();
            this.picHelpBracketed = new DevExpress.XtraEditors.PictureEdit();
            this.lblRequiresIE = new DevExpress.XtraEditors.LabelControl();
            this.lnkVideo = new System.Windows.Forms.LinkLabel();
            this.lnkSinglePhoto = new System.Windows.Forms.LinkLabel();
            this.lnkBracketed = new System.Windows.Forms.LinkLabel();
            this.pnlDragInfo = new DevExpress.XtraEditors.PanelControl();
            this.picHelpHowToBracket = new DevExpress.XtraEditors.PictureEdit();
            this.lnkHowToBracket = new System.Windows.Forms.LinkLabel();
            this.picHelpUserManual = new DevExpress.XtraEditors.PictureEdit();
            this.lnkManual = new System.Windows.Forms.LinkLabel();
            this.mnuHelp = new DevExpress.XtraBars.PopupMenu(this.components);
            this.btnPreferences = new DevExpress.XtraEditors.SimpleButton();
            this.pnlRight = new DevExpress.XtraEditors.PanelControl();
            this.pnlPreview = new DevExpress.XtraEditors.GroupControl();
            this.btnAddOpened = new DevExpress.XtraEditors.SimpleButton();
            this.btnCheckExposures = new DevExpress.XtraEditors.SimpleButton();
            this.lblOrAddOpened = new DevExpress.XtraEditors.LabelControl();
            this.lblDrag = new DevExpress.XtraEditors.LabelControl();
            this.lblFind = new DevExpress.XtraEditors.LabelControl();
            this.btnReset = new DevExpress.XtraEditors.SimpleButton();
            this.lblOrFind = new DevExpress.XtraEditors.LabelControl();
            this.btnNext = new DevExpress.XtraEditors.SimpleButton();
            this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.lblFindBracket = new DevExpress.XtraEditors.LabelControl();
            this.lblExposureInfo = new DevExpress.XtraEditors.LabelControl();
            this.lblNoticeSelectedPhotos = new DevExpress.XtraEditors.LabelControl();
            this.lblHtmlExposureInfo = new System.Windows.Forms.WebBrowser();
            this.lnkUpgradeOffer = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpVideo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpSinglePhoto.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpBracketed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDragInfo)).BeginInit();
            this.pnlDragInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpHowToBracket.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpUserManual.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).BeginInit();
            this.pnlRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPreview)).BeginInit();
            this.pnlPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // picHelpVideo
            // 
            resources.ApplyResources(this.picHelpVideo, "picHelpVideo");
            this.picHelpVideo.Name = "picHelpVideo";
            this.picHelpVideo.Properties.AllowFocused = false;
            this.picHelpVideo.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("picHelpVideo.Properties.Appearance.BackColor")));
            this.picHelpVideo.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpVideo.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpVideo.Properties.ShowMenu = false;
            // 
            // picHelpSinglePhoto
            // 
            resources.ApplyResources(this.picHelpSinglePhoto, "picHelpSinglePhoto");
            this.picHelpSinglePhoto.Name = "picHelpSinglePhoto";
            this.picHelpSinglePhoto.Properties.AllowFocused = false;
            this.picHelpSinglePhoto.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("picHelpSinglePhoto.Properties.Appearance.BackColor")));
            this.picHelpSinglePhoto.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpSinglePhoto.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpSinglePhoto.Properties.ShowMenu = false;
            // 
            // picHelpBracketed
            // 
            resources.ApplyResources(this.picHelpBracketed, "picHelpBracketed");
            this.picHelpBracketed.Name = "picHelpBracketed";
            this.picHelpBracketed.Properties.AllowFocused = false;
            this.picHelpBracketed.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("picHelpBracketed.Properties.Appearance.BackColor")));
            this.picHelpBracketed.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpBracketed.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpBracketed.Properties.ShowMenu = false;
            // 
            // lblRequiresIE
            // 
            resources.ApplyResources(this.lblRequiresIE, "lblRequiresIE");
            this.lblRequiresIE.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblRequiresIE.Appearance.Font")));
            this.lblRequiresIE.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblRequiresIE.Appearance.ForeColor")));
            this.lblRequiresIE.Name = "lblRequiresIE";
            // 
            // lnkVideo
            // 
            resources.ApplyResources(this.lnkVideo, "lnkVideo");
            this.lnkVideo.BackColor = System.Drawing.Color.Transparent;
            this.lnkVideo.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkVideo.Name = "lnkVideo";
            this.lnkVideo.TabStop = true;
            this.lnkVideo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.VideoLinkClicked);
            // 
            // lnkSinglePhoto
            // 
            resources.ApplyResources(this.lnkSinglePhoto, "lnkSinglePhoto");
            this.lnkSinglePhoto.BackColor = System.Drawing.Color.Transparent;
            this.lnkSinglePhoto.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkSinglePhoto.Name = "lnkSinglePhoto";
            this.lnkSinglePhoto.TabStop = true;
            this.lnkSinglePhoto.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SinglePhotoLinkClicked);
            // 
            // lnkBracketed
            // 
            resources.ApplyResources(this.lnkBracketed, "lnkBracketed");
            this.lnkBracketed.BackColor = System.Drawing.Color.Transparent;
            this.lnkBracketed.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkBracketed.Name = "lnkBracketed";
            this.lnkBracketed.TabStop = true;
            this.lnkBracketed.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.BracketedLinkClicked);
            // 
            // pnlDragInfo
            // 
            this.pnlDragInfo.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pnlDragInfo.Appearance.BackColor")));
            this.pnlDragInfo.Appearance.Options.UseBackColor = true;
            this.pnlDragInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlDragInfo.Controls.Add(this.picHelpHowToBracket);
            this.pnlDragInfo.Controls.Add(this.lnkHowToBracket);
            this.pnlDragInfo.Controls.Add(this.picHelpUserManual);
            this.pnlDragInfo.Controls.Add(this.lnkManual);
            this.pnlDragInfo.Controls.Add(this.picHelpVideo);
            this.pnlDragInfo.Controls.Add(this.picHelpSinglePhoto);
            this.pnlDragInfo.Controls.Add(this.picHelpBracketed);
            this.pnlDragInfo.Controls.Add(this.lblRequiresIE);
            this.pnlDragInfo.Controls.Add(this.lnkBracketed);
            this.pnlDragInfo.Controls.Add(this.lnkVideo);
            this.pnlDragInfo.Controls.Add(this.lnkSinglePhoto);
            resources.ApplyResources(this.pnlDragInfo, "pnlDragInfo");
            this.pnlDragInfo.Name = "pnlDragInfo";
            // 
            // picHelpHowToBracket
            // 
            resources.ApplyResources(this.picHelpHowToBracket, "picHelpHowToBracket");
            this.picHelpHowToBracket.Name = "picHelpHowToBracket";
            this.picHelpHowToBracket.Properties.AllowFocused = false;
            this.picHelpHowToBracket.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("picHelpHowToBracket.Properties.Appearance.BackColor")));
            this.picHelpHowToBracket.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpHowToBracket.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpHowToBracket.Properties.ShowMenu = false;
            // 
            // lnkHowToBracket
            // 
            resources.ApplyResources(this.lnkHowToBracket, "lnkHowToBracket");
            this.lnkHowToBracket.BackColor = System.Drawing.Color.Transparent;
            this.lnkHowToBracket.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkHowToBracket.Name = "lnkHowToBracket";
            this.lnkHowToBracket.TabStop = true;
            this.lnkHowToBracket.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HowToBracketLinkClicked);
            // 
            // picHelpUserManual
            // 
            resources.ApplyResources(this.picHelpUserManual, "picHelpUserManual");
            this.picHelpUserManual.Name = "picHelpUserManual";
            this.picHelpUserManual.Properties.AllowFocused = false;
            this.picHelpUserManual.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("picHelpUserManual.Properties.Appearance.BackColor")));
            this.picHelpUserManual.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpUserManual.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpUserManual.Properties.ShowMenu = false;
            // 
            // lnkManual
            // 
            resources.ApplyResources(this.lnkManual, "lnkManual");
            this.lnkManual.BackColor = System.Drawing.Color.Transparent;
            this.lnkManual.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkManual.Name = "lnkManual";
            this.lnkManual.TabStop = true;
            this.lnkManual.Click += new System.EventHandler(this.LinkManualClick);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Name = "mnuHelp";
            // 
            // btnPreferences
            // 
            this.btnPreferences.AllowFocus = false;
            resources.ApplyResources(this.btnPreferences, "btnPreferences");
            this.btnPreferences.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnPreferences.Appearance.Font")));
            this.btnPreferences.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnPreferences.Appearance.ForeColor")));
            this.btnPreferences.Appearance.Options.UseFont = true;
            this.btnPreferences.Appearance.Options.UseForeColor = true;
            this.btnPreferences.Appearance.Options.UseTextOptions = true;
            this.btnPreferences.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnPreferences.LookAndFeel.SkinName = "EssentialsThirdSkin";
            this.btnPreferences.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnPreferences.Name = "btnPreferences";
            this.btnPreferences.Click += new System.EventHandler(this.ButtonPreferencesClick);
            // 
            // pnlRight
            // 
            resources.ApplyResources(this.pnlRight, "pnlRight");
            this.pnlRight.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pnlRight.Appearance.BackColor")));
            this.pnlRight.Appearance.Options.UseBackColor = true;
            this.pnlRight.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlRight.Controls.Add(this.pnlPreview);
            this.pnlRight.Name = "pnlRight";
            // 
            // pnlPreview
            // 
            this.pnlPreview.AllowDrop = true;

            resources.ApplyResources(this.pnlPreview, "pnlPreview");
            this.pnlPreview.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pnlPreview.Appearance.BackColor")));
            this.pnlPreview.Appearance.Options.UseBackColor = true;
            this.pnlPreview.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.pnlPreview.Controls.Add(this.btnAddOpened);
            this.pnlPreview.Controls.Add(this.btnCheckExposures);
            this.pnlPreview.Controls.Add(this.lblOrAddOpened);
            this.pnlPreview.Controls.Add(this.lblDrag);
            this.pnlPreview.Controls.Add(this.lblFind);
            this.pnlPreview.Controls.Add(this.btnReset);
            this.pnlPreview.Controls.Add(this.lblOrFind);
            this.pnlPreview.Controls.Add(this.btnNext);
            this.pnlPreview.Controls.Add(this.btnBrowse);
            this.pnlPreview.Controls.Add(this.lblFindBracket);
            this.pnlPreview.Controls.Add(this.lblExposureInfo);
            this.pnlPreview.Controls.Add(this.lblNoticeSelectedPhotos);
            this.pnlPreview.Controls.Add(this.lblHtmlExposureInfo);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.ShowCaption = false;
            this.pnlPreview.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDropInPreview);
            this.pnlPreview.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnteredPreview);
            // 
            // btnAddOpened
            // 
            resources.ApplyResources(this.btnAddOpened, "btnAddOpened");
            this.btnAddOpened.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnAddOpened.Appearance.Font")));
            this.btnAddOpened.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnAddOpened.Appearance.ForeColor")));
            this.btnAddOpened.Appearance.Options.UseFont = true;
            this.btnAddOpened.Appearance.Options.UseForeColor = true;
            this.btnAddOpened.Appearance.Options.UseTextOptions = true;
            this.btnAddOpened.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnAddOpened.Name = "btnAddOpened";
            // 
            // btnCheckExposures
            // 
            resources.ApplyResources(this.btnCheckExposures, "btnCheckExposures");
            this.btnCheckExposures.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnCheckExposures.Appearance.Font")));
            this.btnCheckExposures.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnCheckExposures.Appearance.ForeColor")));
            this.btnCheckExposures.Appearance.Options.UseFont = true;
            this.btnCheckExposures.Appearance.Options.UseForeColor = true;
            this.btnCheckExposures.Appearance.Options.UseTextOptions = true;
            this.btnCheckExposures.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnCheckExposures.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnCheckExposures.Name = "btnCheckExposures";
            this.btnCheckExposures.Click += new System.EventHandler(this.HandleCheckExposureClicked);
            // 
            // lblOrAddOpened
            // 
            resources.ApplyResources(this.lblOrAddOpened, "lblOrAddOpened");
            this.lblOrAddOpened.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblOrAddOpened.Appearance.Font")));
            this.lblOrAddOpened.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblOrAddOpened.Appearance.ForeColor")));
            this.lblOrAddOpened.Name = "lblOrAddOpened";
            // 
            // lblDrag
            // 
            resources.ApplyResources(this.lblDrag, "lblDrag");
            this.lblDrag.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("lblDrag.Appearance.BackColor")));
            this.lblDrag.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblDrag.Appearance.Font")));
            this.lblDrag.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblDrag.Appearance.ForeColor")));
            this.lblDrag.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblDrag.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblDrag.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.TopLeft;
            this.lblDrag.Name = "lblDrag";
            // 
            // lblFind
            // 
            resources.ApplyResources(this.lblFind, "lblFind");
            this.lblFind.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblFind.Appearance.Font")));
            this.lblFind.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblFind.Appearance.ForeColor")));
            this.lblFind.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblFind.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this.lblFind.Name = "lblFind";
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnReset.Appearance.Font")));
            this.btnReset.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnReset.Appearance.ForeColor")));
            this.btnReset.Appearance.Options.UseFont = true;
            this.btnReset.Appearance.Options.UseForeColor = true;
            this.btnReset.Appearance.Options.UseTextOptions = true;
            this.btnReset.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnReset.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnReset.Name = "btnReset";
            // 
            // lblOrFind
            // 
            resources.ApplyResources(this.lblOrFind, "lblOrFind");
            this.lblOrFind.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblOrFind.Appearance.Font")));
            this.lblOrFind.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblOrFind.Appearance.ForeColor")));
            this.lblOrFind.Name = "lblOrFind";
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnNext.Appearance.Font")));
            this.btnNext.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnNext.Appearance.ForeColor")));
            this.btnNext.Appearance.Options.UseFont = true;
            this.btnNext.Appearance.Options.UseForeColor = true;
            this.btnNext.Appearance.Options.UseTextOptions = true;
            this.btnNext.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnNext.Name = "btnNext";
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnBrowse.Appearance.Font")));
            this.btnBrowse.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnBrowse.Appearance.ForeColor")));
            this.btnBrowse.Appearance.Options.UseFont = true;
            this.btnBrowse.Appearance.Options.UseForeColor = true;
            this.btnBrowse.Appearance.Options.UseTextOptions = true;
            this.btnBrowse.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.btnBrowse.Name = "btnBrowse";
            // 
            // lblFindBracket
            // 
            resources.ApplyResources(this.lblFindBracket, "lblFindBracket");
            this.lblFindBracket.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblFindBracket.Appearance.Font")));
            this.lblFindBracket.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblFindBracket.Appearance.ForeColor")));
            this.lblFindBracket.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblFindBracket.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this.lblFindBracket.Name = "lblFindBracket";
            // 
            // lblExposureInfo
            // 
            this.lblExposureInfo.AllowHtmlString = true;
            this.lblExposureInfo.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblExposureInfo.Appearance.Font")));
            this.lblExposureInfo.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblExposureInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.lblExposureInfo, "lblExposureInfo");
            this.lblExposureInfo.Name = "lblExposureInfo";
            // 
            // lblNoticeSelectedPhotos
            // 
            this.lblNoticeSelectedPhotos.AllowHtmlString = true;
            this.lblNoticeSelectedPhotos.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblNoticeSelectedPhotos.Appearance.Font")));
            this.lblNoticeSelectedPhotos.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblNoticeSelectedPhotos.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.lblNoticeSelectedPhotos, "lblNoticeSelectedPhotos");
            this.lblNoticeSelectedPhotos.Name = "lblNoticeSelectedPhotos";

            // 
            // lblHtmlExposureInfo
            // 
            this.lblHtmlExposureInfo.AllowWebBrowserDrop = false;
            this.lblHtmlExposureInfo.CausesValidation = false;
            this.lblHtmlExposureInfo.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(this.lblHtmlExposureInfo, "lblHtmlExposureInfo");
            this.lblHtmlExposureInfo.Name = "lblHtmlExposureInfo";
            this.lblHtmlExposureInfo.ScriptErrorsSuppressed = true;
            this.lblHtmlExposureInfo.ScrollBarsEnabled = false;
            this.lblHtmlExposureInfo.WebBrowserShortcutsEnabled = false;
            // 
            // lnkUpgradeOffer
            // 
            resources.ApplyResources(this.lnkUpgradeOffer, "lnkUpgradeOffer");
            this.lnkUpgradeOffer.BackColor = System.Drawing.Color.Transparent;
            this.lnkUpgradeOffer.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
            this.lnkUpgradeOffer.Name = "lnkUpgradeOffer";
            this.lnkUpgradeOffer.TabStop = true;
            // 
            // ImageInputForm
            // 
            this.AllowDrop = true;
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("ImageInputForm.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lnkUpgradeOffer);
            this.Controls.Add(this.btnPreferences);
            this.Controls.Add(this.pnlRight);
            this.Controls.Add(this.pnlDragInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.LookAndFeel.SkinName = "EssentialsMainSkin";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.MaximizeBox = false;
            this.Name = "ImageInputForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.picHelpVideo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpSinglePhoto.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpBracketed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDragInfo)).EndInit();
            this.pnlDragInfo.ResumeLayout(false);
            this.pnlDragInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpHowToBracket.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpUserManual.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).EndInit();
            this.pnlRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlPreview)).EndInit();
            this.pnlPreview.ResumeLayout(false);
            this.pnlPreview.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
