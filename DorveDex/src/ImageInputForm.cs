/*
 * Runs the first step of the photo workflow: the user drops, browses for or picks already-open
 * image files, each file becomes a checkable thumbnail, and Next hands the checked set on through
 * the ButtonNextClicked event. Loading runs on a BackgroundWorker (ImageLoadingPlate) that sends
 * every control change back to the UI thread with Invoke. Outside the real-estate edition, a
 * second worker merges and tone-maps the checked images into a preview (CalculatePreviewPlate).
 * The shared counter backgroundLoaders rises before each worker starts and falls in its completion
 * handler, and Reset, Next and Check Exposures are enabled only at zero. Layout is rebuilt in code
 * by edition (SetUpForRE) and by input mode: SetUpForKeyboard restores what SetUpForTablet
 * recorded.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxWMPLib;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Photomatix.Controls;
using Photomatix.Controls.Win32;
using Photomatix.Controls.Win32.Dialogs;
using DorveDex.Controls;
using DorveDex.Misc;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;

#endregion

namespace DorveDex
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Have to generate large constructors to setup controls")]
    public partial class ImageInputForm : XtraForm
    {
        #region const

        /// <summary>
        /// Resource-name prefix that LoadLocalText requires at the start of a line's first column
        /// before it reads that line.
        /// </summary>
        private const string RessourcePrefix = "METADATA.DorveDex.";
        private const string RessourceSuffix = ".resources.";
        /// <summary>
        /// Name that stands for the form itself in the localization files; a row with this name
        /// sets the form's own Text, Size or Location instead of a child control's.
        /// </summary>
        private const string RessourceThis = "$this";

        #endregion

        /// <summary>
        /// Two-letter culture codes for which IsDefaultLanguage returns false; any other culture
        /// counts as the default language.
        /// </summary>
        private static readonly List<string> foreignLanguages = new List<string>(new[] { "de", "fr", "it", "ja" });

        #region private attributes

        #region background workers

        /// <summary>
        /// A new worker is created for every run (PreviewImageFiles, CalcPreview), so these fields
        /// only point at the latest one.
        /// </summary>
        private BackgroundWorker loadingWorker;
        private BackgroundWorker previewWorker;

        #endregion

        /// <summary>
        /// Count of images loaded so far; it is the index the next thumbnail gets and the bound for
        /// every loop over inputElements. It is volatile because the loading worker writes it while
        /// UI-thread code reads it.
        /// </summary>
        private volatile int nbImages;

        /// <summary>
        /// Set by OnMove and cleared at the end of the constructor and by ButtonNextClick;
        /// OnClosing stores the window position only while it is true.
        /// </summary>
        private bool positionNeedsSaving;

        private LayoutControl layMainPreview;
        private LayoutControlGroup layThumbnails;
        private LayoutControlGroup layPreviewImage;

        /// <summary>
        /// Thumbnail controls in the same order as inputElements, so index i in both lists belongs
        /// to the same image.
        /// </summary>
        private List<CheckedImage> thumbnails = new List<CheckedImage>(Constants.MaxPreviewItems);

        /// <summary>
        /// Holds the instance most recently built by the constructor; read through CurrentInstance.
        /// </summary>
        private static ImageInputForm curInstance;

        /// <summary>
        /// Keyed by control Name, filled by SetUpForTablet and read back by SetUpForKeyboard. An
        /// entry is never overwritten, so the restored layout is the first one recorded.
        /// </summary>
        private Dictionary<string, ControlLocation> originalLocations = new Dictionary<string, ControlLocation>();
        private Dictionary<string, ControlSize> originalSizes = new Dictionary<string, ControlSize>();

        /// <summary>
        /// One element per loaded image, each owning its CheckedThumbnail and CalculationImage;
        /// only the first nbImages entries are read.
        /// </summary>
        private List<ImageInputElement> inputElements = new List<ImageInputElement>(Constants.MaxPreviewItems);
        /// <summary>
        /// Controls whose size and font size SetUpForTablet records and SetUpForKeyboard restores;
        /// the form itself is included.
        /// </summary>
        private Control[] tabletResizedControls;
        /// <summary>
        /// Controls whose parent and location SetUpForTablet records and SetUpForKeyboard restores.
        /// </summary>
        private Control[] tabletMovedControls;
        /// <summary>
        /// Factor applied both to the help-link font size and to the vertical spacing of help links
        /// and pictures in tablet mode; with 1.3, a 40-pixel gap becomes 52.
        /// </summary>
        private readonly float tabletHelpLabelFontScale = 1.3f;
        /// <summary>
        /// Original positions of the help links, the help pictures and lblRequiresIE, recorded on
        /// the first SetUpForTablet call and used both for the scaled layout and for restoring it.
        /// </summary>
        private readonly Dictionary<string, Point> helpLabelOriginalLocations = new Dictionary<string, Point>();

        public int[] excludedPhotosArr;

        private bool mainAppClosing;
        /// <summary>
        /// Help-link font before tablet mode and the enlarged font used in it; both are created on
        /// the first SetUpForTablet call.
        /// </summary>
        private Font helpLabelOriginalFont;
        private Font helpLabelTouchFont;
        /// <summary>
        /// Stays Point.Empty until the first SetUpForTablet call records the panel layout;
        /// SetUpForTablet tests for that empty value to decide whether recording has happened yet.
        /// </summary>
        private Point dragInfoOriginalLocation;
        private Size dragInfoOriginalSize;
        /// <summary>
        /// The help link and the help picture nearest the top of pnlDragInfo; in tablet mode the
        /// other links and pictures are placed relative to them.
        /// </summary>
        private LinkLabel topHelpLabel;
        private PictureEdit topHelpInfoPic;
        /// <summary>
        /// Preview output written by CalculatePreviewPlate on the worker thread and read by
        /// PreviewCalculated on the UI thread; it stays null until a preview has completed.
        /// </summary>
        private PhotoImage resImage;
        #endregion

        /// <summary>
        /// Stores a control's parent together with its location, so SetUpForKeyboard can put the
        /// control back under the same parent.
        /// </summary>
        private struct ControlLocation
        {
            public Control Parent;
            public Point Location;

            public ControlLocation(Control c, Point p)
            {
                Parent = c;
                Location = p;
            }
        }

        /// <summary>
        /// Stores a control's size and its font size, so SetUpForKeyboard can rebuild the font at
        /// the original size.
        /// </summary>
        private struct ControlSize
        {
            public Size Size;
            public float FontSize;

            public ControlSize(Size s, float fontSize)
            {
                Size = s;
                FontSize = fontSize;
            }
        }

        /// <summary>
        /// Pairs a help picture with its help link; the two static images are shared by all
        /// instances.
        /// </summary>
        private class ImageHelpLink
        {
            private PictureEdit pic;
            private LinkLabel lnk;
            public static Image imageHelpNormal;
            public static Image imageHelpSelected;

            public PictureEdit HelpPicture
            {
                get { return pic; }
                set { pic = value; }
            }

            public LinkLabel HelpLink
            {
                get { return lnk; }
                set { lnk = value; }
            }

            public ImageHelpLink(PictureEdit pic, LinkLabel lnk)
            {
                this.pic = pic;
                this.lnk = lnk;
            }
        }

        /// <summary>
        /// Serializes AddThumbnailImage so two callers cannot grow inputElements and thumbnails at
        /// the same time.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Height handed to each new ImageInputController; set from pnlPreview in the constructor
        /// and replaced in SetUpForRE.
        /// </summary>
        private int thumbPanelHeight;
        /// <summary>
        /// Width of the preview area to the right of the thumbnail column: pnlPreview width minus
        /// Constants.ThumbnailPanelWidth, computed in InitPreviewLayout.
        /// </summary>
        private int imagePanelWidth;

        /// <summary>
        /// One generator and one tone mapper are reused for every preview; CalculatePreviewPlate
        /// reconfigures them on each run, and the Generator and Mapper properties expose them.
        /// </summary>
        private HdrGenerator generator = new HdrGenerator();
        private ToneMapper mapper = new ToneMapper(EToneMappingMethod.NaturalRealEstate);

        /// <summary>
        /// Created on the first valid image of a load and set back to null when the last thumbnail
        /// is removed, so the next load starts with a fresh controller.
        /// </summary>
        private ImageInputController imgController;

        /// <summary>
        /// May be null; without it the add-opened label and button stay hidden and
        /// ButtonAddOpenedClick does nothing.
        /// </summary>
        private AutomationClientHandler handler;

        /// <summary>
        /// Left edge of btnNext, captured in OnLoad after DPI scaling and before the edition
        /// layout; PreviewCalculated puts the preview image's left edge here.
        /// </summary>
        private int previewLeftSide;
        private ArrayList badImages;
        private EPanelContent previousContent;
        /// <summary>
        /// Files passed to the constructor; OnLoad loads them once and then clears the field.
        /// </summary>
        private string[] initialInputFiles;
        private TouchSupport touchSupport;
        private WorkflowController workflow;
        /// <summary>
        /// Location of lblNoticeSelectedPhotos captured at the end of OnLoad; SetPanelContent
        /// returns the label there whenever the exposure HTML view is hidden.
        /// </summary>
        private Point initNoticeSelectedPhotosLocation;

        /// <summary>
        /// Returns the <see cref="ImageInputForm"/> that was instantiated by the main application.
        /// </summary>
        public static ImageInputForm CurrentInstance
        {
            get { return curInstance; }
        }

        /// <summary>
        /// Returns the elements for each input image (they may not be checked)
        /// </summary>
        public ImageInputElement[] InputElements
        {
            // Builds a new array on each call, so callers cannot change the form's list; it may
            // include images whose thumbnails are unchecked.
            get { return inputElements.ToArray(); }
        }

        /// <summary>
        /// Counts checked thumbnails among the first nbImages elements; three loaded images with
        /// the second one unchecked give 2.
        /// </summary>
        public int NumberOfCheckedImages
        {
            get
            {
                int checkedImages = 0;
                for (int i = 0; i < nbImages; ++i)
                {
                    if (inputElements[i].CheckedThumbnail.Checked)
                        checkedImages++;
                }
                return checkedImages;
            }
        }

        #region Help in right panel
        /// <summary>
        /// Kinds of content for the right panel or help window; SetHelpContent only tells Help and
        /// Video apart.
        /// </summary>
        private enum EPanelContent
        {
            Empty,
            ImageInput,
            Help,
            Video
        };

        /// <summary>
        /// Refreshes the right panel of the real-estate edition from the current state; in any
        /// other edition it returns at once. With images loaded it shows Reset, Check Exposures,
        /// the notices and Next; with none it shows the drag, find and browse prompts. Next needs
        /// at least one checked image and Check Exposures at least two, and both also need
        /// backgroundLoaders at zero, so they stay disabled while any worker runs.
        /// </summary>
        private void SetPanelContent(EPanelContent val)
        {
            if (!LightRegistry.IsRealEstateEdition)
                return;

            bool needsVisibility = (nbImages > 0);
            btnReset.Visible = needsVisibility;
            btnCheckExposures.Visible = needsVisibility;
            btnCheckExposures.Enabled = NumberOfCheckedImages > 1 && backgroundLoaders == 0;
            lblExposureInfo.Visible = needsVisibility && !lblHtmlExposureInfo.Visible;
            lblNoticeSelectedPhotos.Visible = needsVisibility;
            // While the exposure HTML view is shown, the notice moves below it; its X coordinate
            // always stays the recorded one.
            lblNoticeSelectedPhotos.Location = new Point(initNoticeSelectedPhotosLocation.X, (lblHtmlExposureInfo.Visible ? lblHtmlExposureInfo.Bottom + lblExposureInfo.Height - 20 : initNoticeSelectedPhotosLocation.Y));
            btnNext.Visible = (nbImages > 0);
            btnNext.Enabled = NumberOfCheckedImages > 0 && backgroundLoaders == 0;
            // Two or more checked images are labelled as a merge, a single one as a preview; the
            // doubled ampersand displays one ampersand instead of marking a mnemonic.
            if (
                LightRegistry.IsRealEstateEdition &&
                btnNext.Visible
                ) btnNext.Text = NumberOfCheckedImages > 1 ?
                "Next: Merge && Adjust" :
                "Next: Preview && Adjust";
            if (btnNext.Visible) btnNext.Focus();

            lblDrag.Visible = !needsVisibility;
            lblFind.Visible = !needsVisibility;
            lblOrFind.Visible = !needsVisibility;
            lblFindBracket.Visible = !needsVisibility;
            btnBrowse.Visible = !needsVisibility;
            // The add-opened prompt only applies when an automation handler is present.
            lblOrAddOpened.Visible = !needsVisibility && handler != null;
            btnAddOpened.Visible = !needsVisibility && handler != null;
        }

        /// <summary>
        /// Entry point for worker threads: it re-invokes itself on the UI thread before touching
        /// any control, then refreshes the panel.
        /// </summary>
        private void SetPanelContent()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SetPanelContent));
                return;
            }

            SetPanelContent(EPanelContent.Empty);
        }

        #endregion
        #region browser & player
        /// <summary>
        /// Stops the video player, logging any exception the player raises instead of letting it
        /// escape.
        /// </summary>
        private void StopPlayer()
        {
            try
            {
                if (videoPlayer != null) videoPlayer.Ctlcontrols.stop();
            } catch (Exception e)
            {
                MiscUtils.TraceMsg("Got exception while trying to stop player: {0}", e);
            }
        }

        /// <summary>
        /// Shows either the browser or the player in the help window according to val, and stops
        /// playback when switching away from a visible player. Any other value hides both.
        /// </summary>
        private void SetHelpContent(EPanelContent val)
        {
            if ( videoPlayer != null && videoPlayer.Visible && val != EPanelContent.Video)
                StopPlayer();

            helpBrowser.Visible = val == EPanelContent.Help;
            videoPlayer.Visible = val == EPanelContent.Video;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the form in a fixed order. The static instance and the workflow controller come
        /// first, then LightRegistry initialization, because the edition checks right after
        /// InitializeComponent and throughout the form read its flags. Edition-specific link
        /// visibility and texts follow, then event wiring, the hidden help window with its player
        /// and browser, the preview layout and touch support. No tablet or keyboard layout is
        /// applied here; OnLoad and touch configuration changes do that.
        /// </summary>
        public ImageInputForm(string[] inFiles, AutomationClientHandler handler)
        {
            curInstance = this;
            this.handler = handler;

            workflow = new WorkflowController(this, handler);
            workflow.RunController();

            initialInputFiles = inFiles;
            LightRegistry.Initialize(GetType().Assembly);
            PhotoImage.UnregisteredVersion = LightRegistry.UnregisteredVersion;
            //set the AutoScaleMode to be "Dpi" to Support high DPI mode.
            AutoScaleMode = AutoScaleMode.Dpi;

            InitializeComponent();

            // These editions hide the video help link and its picture; whether the upgrade-offer
            // link shows depends on today's date compared with a fixed cutoff.
            if (LightRegistry.IsLorleDexVersion)
            {
                lnkVideo.Visible = false;
                picHelpVideo.Visible = false;
                lblRequiresIE.Visible = false;
                DateTime filterDate = new DateTime(2016, 7, 31);
                DateTime now = DateTime.Now;
                if (now.Date <= filterDate)
                {
                    lnkUpgradeOffer.Visible = true;
                    lnkUpgradeOffer.LinkClicked += UpgradeOfferLinkClicked;
                }
                else
                    lnkUpgradeOffer.Visible = false;
            }
            else if (LightRegistry.IsZALRAVIKVersion || LightRegistry.IsKS2018Version)
            {
                lnkVideo.Visible = false;
                picHelpVideo.Visible = false;
                lblRequiresIE.Visible = false;

                // Fixed link texts replace the resource texts for these editions, and
                // lnkHowToBracket is widened to match lnkSinglePhoto.
                lnkBracketed.Text = "Czym jest bracketing ekspozycji?";
                lnkSinglePhoto.Text = "Czy mogę użyć pojedynczego zdjęcia?";
                lnkHowToBracket.Text = "Jak używać bracketingu ekspozycji?";
                lnkHowToBracket.Width = lnkSinglePhoto.Width;
                lnkManual.Text = "Otwórz Instrukcję Obsługi";
                lnkUpgradeOffer.Text = "Oferta Uaktualnienia";

                DateTime filterDate = new DateTime(2016, 12, 31);
                // The KS2018 edition always shows the offer; the other edition shows it only up to
                // the cutoff.
                if (LightRegistry.IsKS2018Version || (DateTime.Now.Date <= filterDate))
                {
                    lnkUpgradeOffer.Visible = true;
                    lnkUpgradeOffer.LinkClicked += UpgradeOfferLinkClicked;
                }
                else
                    lnkUpgradeOffer.Visible = false;
            }

            // The whole form, not only pnlPreview, accepts dropped files through the same
            // handlers.
            DragDrop += OnDragDropInPreview;
            DragEnter += OnDragEnteredPreview;
            btnBrowse.Click += ButtonBrowseClick;
            btnNext.Click += ButtonNextClick;
            btnAddOpened.Click += ButtonAddOpenedClick;

            // Clears any size limits set from resources; SetUpForRE later sets its own fixed
            // limits.
            MinimumSize = MaximumSize = Size.Empty;
            // Sometimes the help videos are not yet translated so we'll inform the user even though the
            // language string will be set.
            if (LocalText.IsLanguageGerman)
                lnkVideo.Text = lnkVideo.Text + " (z.Zt. auf Englisch)";

            // The help popup menu needs a BarManager before items can be created for it.
            mnuHelp.Manager = new BarManager();
            BarButtonItem itemHelpManual = new BarButtonItem(mnuHelp.Manager, DynamicText.TextMenuHelpManual);
            BarButtonItem itemHelpAbout = new BarButtonItem(mnuHelp.Manager, DynamicText.TextMenuHelpAbout);

            mnuHelp.AddItem(itemHelpManual);
            mnuHelp.AddItem(itemHelpAbout);

            btnReset.LookAndFeel.UseDefaultLookAndFeel = false;
            btnReset.LookAndFeel.SkinName = "EssentialsMainSkin";
            btnReset.Visible = false;

            // Starting height for thumbnail layout; SetUpForRE replaces it.
            thumbPanelHeight = pnlPreview.Height;

            pnlDragInfo.Focus();
            // Ensure the pnlPreview does not get confused about scrolling it's contents
            pnlPreview.AlwaysScrollActiveControlIntoView = false;
            // Scrollbars are hidden because code places the thumbnails and the preview to fit the
            // panel.
            pnlPreview.HorizontalScroll.Visible = false;
            pnlPreview.VerticalScroll.Visible = false;
            // The caption from resources is a format string that takes the application name and a
            // version chosen by edition.
            if (LightRegistry.IsLorleDexVersion)
                Text = String.Format(Text, Constants.ApplicationName, Constants.VersionLorleDex);
            else if (LightRegistry.IsZALRAVIKVersion)
                Text = String.Format(Text, Constants.ApplicationName, Constants.VersionZALRAVIK);
            else
                Text = String.Format(Text, Constants.ApplicationName, Constants.Version);

            btnReset.Click += ButtonResetClick;
            #region help form
            /////////////////////////////////////HELP FORM////////////////////////////////////////////////////////

            helpForm = new XtraForm();
            // The help window is created once and kept. HelpFormClosing hides it instead of
            // closing it, so its position and loaded page survive.
            helpForm.AllowFormSkin = true;
            helpForm.LookAndFeel.UseDefaultLookAndFeel = false;
            helpForm.LookAndFeel.SkinName = "EssentialsMainSkin";
            helpForm.StartPosition = FormStartPosition.Manual;
            helpForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            helpForm.FormClosing += HelpFormClosing;

            // Player and browser share the window, both docked to fill it; SetHelpContent shows
            // one at a time.
            videoPlayer = new AxWindowsMediaPlayer();
            videoPlayer.Dock = DockStyle.Fill;
            helpForm.Controls.Add(videoPlayer);
            videoPlayer.Visible = false;

            helpBrowser = new WebBrowser();
            helpBrowser.Dock = DockStyle.Fill;
            helpForm.Controls.Add(helpBrowser);
            helpBrowser.Visible = false;
            helpBrowser.AllowWebBrowserDrop = false;
            helpBrowser.AllowNavigation = true;
            helpBrowser.DocumentTitleChanged += HelpBrowserTitleChanged;
            /////////////////////////////////////HELP FORM////////////////////////////////////////////////////////
            #endregion

            lblOrAddOpened.Visible = handler != null;
            btnAddOpened.Visible = handler != null;

            InitPreviewLayout();
            // Cleared after all setup, so any move raised while the form is being built does not
            // count as a user move.
            positionNeedsSaving = false;

            // TouchSupport receives the form's WndProc; OnTouchConfigurationChanged switches
            // between the tablet and keyboard layouts.
            touchSupport = new TouchSupport(this, WndProc);
            touchSupport.TouchConfigurationChanged += OnTouchConfigurationChanged;

            tabletResizedControls = new Control[]
                                        {
                                            btnNext,
                                            btnBrowse,
                                            btnReset,
                                            pnlRight,
                                            pnlPreview,
                                            this
                                        };

            tabletMovedControls = new Control[]
                                      {
                                          btnNext,
                                          btnBrowse,
                                          btnReset,
                                          lblFind,
                                          pnlRight,
                                          btnPreferences
                                      };
        }
        #endregion
        /// <summary>
        /// Shows the upgrade offer modally at the form's position and disposes it once it closes.
        /// </summary>
        private void UpgradeOfferLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            UpgradeOfferForm ufrm = new UpgradeOfferForm();
            ufrm.Icon = Icon;
            ufrm.Location = Location;
            ufrm.ShowDialog();
            ufrm.Dispose();
        }

        #region Tablet-UI

        /// <summary>
        /// Switches to a touch layout. It enlarges the help-link fonts and spreads links and
        /// pictures apart, widens the form and moves the right panel, checks every thumbnail and
        /// hides the checkboxes, and enlarges the buttons. The first call records the original
        /// layout (help positions, font, moved and resized controls) that SetUpForKeyboard
        /// restores; later calls reuse those records. Pixel amounts are scaled by
        /// GraphicsUtils.DpiRatioX.
        /// </summary>
        private void SetUpForTablet()
        {
            Graphics gx = CreateGraphics();
            // Room left for the widest help link: from the panel's left edge plus the first link's
            // left offset, up to pnlRight.
            int maxPanelWidth = pnlRight.Left - pnlDragInfo.Left - lnkBracketed.Left;

            // Help positions are recorded only once; the same loop finds the topmost link and the
            // topmost picture.
            if (dragInfoOriginalLocation == Point.Empty)
            {
                dragInfoOriginalLocation = pnlDragInfo.Location;
                dragInfoOriginalSize = pnlDragInfo.Size;
                foreach (Control ctrl in pnlDragInfo.Controls)
                {
                    if (ctrl is LinkLabel)
                    {
                        helpLabelOriginalLocations[ctrl.Name] = ctrl.Location;
                        if (topHelpLabel == null)
                        {
                            topHelpLabel = ctrl as LinkLabel;
                        }
                        else if (ctrl.Top < topHelpLabel.Top)
                        {
                            topHelpLabel = ctrl as LinkLabel;
                        }
                    }
                    else if (ctrl is PictureEdit)
                    {
                        helpLabelOriginalLocations[ctrl.Name] = ctrl.Location;
                        if (topHelpInfoPic == null)
                        {
                            topHelpInfoPic = ctrl as DevExpress.XtraEditors.PictureEdit;
                        }
                        else if (ctrl.Top < topHelpInfoPic.Top)
                        {
                            topHelpInfoPic = ctrl as DevExpress.XtraEditors.PictureEdit;
                        }
                    }
                }
                helpLabelOriginalLocations[lblRequiresIE.Name] = lblRequiresIE.Location;
            }

            if (helpLabelOriginalFont == null)
            {
                helpLabelOriginalFont = lnkBracketed.Font;
                helpLabelTouchFont = new Font(lnkBracketed.Font.FontFamily,
                                              lnkBracketed.Font.Size * tabletHelpLabelFontScale,
                                              lnkBracketed.Font.Style, lnkBracketed.Font.Unit);
            }

            // The help panel moves near the left edge; SetUpForKeyboard puts it back at the
            // recorded location.
            pnlDragInfo.Location = new Point(5, pnlDragInfo.Top);

            foreach (Control ctrl in tabletMovedControls)
            {
                // The first recording wins, so repeated calls keep the keyboard layout as the one
                // to restore.
                if (originalLocations.ContainsKey(ctrl.Name) == false)
                    originalLocations[ctrl.Name] = new ControlLocation(ctrl.Parent, ctrl.Location);
            }

            foreach (Control ctrl in tabletResizedControls)
            {
                if (originalSizes.ContainsKey(ctrl.Name) == false)
                    originalSizes[ctrl.Name] = new ControlSize(ctrl.Size, ctrl.Font.Size);
            }

            int bottomMost = 0;
            LinkLabel tctrl;
            foreach (Control ctrl in pnlDragInfo.Controls)
            {
                tctrl = ctrl as LinkLabel;
                if (tctrl != null)
                {
                    tctrl.Font = helpLabelTouchFont;
                    SizeF linkTextSize = gx.MeasureString(tctrl.Text, tctrl.Font);
                    // A link wider than the room, counting a 5-pixel margin, pushes pnlRight right
                    // by the overflow and narrows it by the same amount. With room 200 and text
                    // 210, the need is 215, so pnlRight moves 15 and the room becomes 215.
                    if (linkTextSize.Width + 5 > maxPanelWidth)
                    {
                        pnlRight.Width -= (int)(linkTextSize.Width + 5 - maxPanelWidth);
                        pnlRight.Left += (int)(linkTextSize.Width + 5 - maxPanelWidth);
                        maxPanelWidth = (int)linkTextSize.Width + 5;
                    }
                    // Each other link keeps its original distance from the top link, scaled by
                    // tabletHelpLabelFontScale: an original Y of 60 with the top link at 20
                    // becomes 52. bottomMost tracks the lowest edge so the panel can grow to fit.
                    if (ctrl != topHelpLabel)
                    {
                        ctrl.Top = (int)((helpLabelOriginalLocations[ctrl.Name].Y -
                                          topHelpLabel.Top) * tabletHelpLabelFontScale);
                        if (bottomMost < ctrl.Bottom)
                            bottomMost = ctrl.Bottom;
                    }
                }
                else if (ctrl is PictureEdit && ctrl != topHelpInfoPic)
                {
                    ctrl.Top = (int)((helpLabelOriginalLocations[ctrl.Name].Y -
                                      topHelpInfoPic.Top) * tabletHelpLabelFontScale);
                    if (bottomMost < ctrl.Bottom)
                        bottomMost = ctrl.Bottom;
                }
            }
            // Widens the form and moves pnlRight, which then fills to the client area's right
            // edge; at ratio 1.5 the form grows by 67 pixels.
            float hdpiRatio = GraphicsUtils.DpiRatioX;
            Width += (int) (hdpiRatio*45);
            pnlRight.Left += (int) (hdpiRatio*15);
            pnlRight.Width = ClientSize.Width - pnlRight.Left;
            pnlPreview.Width += (int) (hdpiRatio* 30);

            // lblRequiresIE keeps its original offset below lnkVideo, scaled like the links.
            lblRequiresIE.Top = (int)(lnkVideo.Top +
                                ((helpLabelOriginalLocations[lblRequiresIE.Name].Y -
                                      helpLabelOriginalLocations[lnkVideo.Name].Y) * tabletHelpLabelFontScale));
            if (bottomMost < lblRequiresIE.Bottom)
                bottomMost = lblRequiresIE.Bottom;
            // The panel only grows to fit the lowest moved control; it never shrinks here.
            if (bottomMost > pnlDragInfo.Height)
                pnlDragInfo.Height = bottomMost;

            // Tablet mode has no checkboxes, so every thumbnail is checked and its box hidden.
            // Whenever one changes, ThumbnailImageCheckChanged runs with the first thumbnail as
            // sender, so the preview and the panel update.
            foreach (CheckedImage ci in thumbnails)
            {
                CheckedImage currChkImg = ci as CheckedImage;
                bool imgChanged = false;
                if (currChkImg != null)
                {
                    if (currChkImg.Checked == false)
                    {
                        currChkImg.Checked = true;
                        imgChanged = true;
                    }
                    currChkImg.CheckboxVisible = false;
                }

                if (imgChanged)
                    ThumbnailImageCheckChanged(thumbnails[0], new EventArgs());
            }

            // Bigger buttons and fonts for touch input
            int bottomGap = ClientSize.Height - btnNext.Bottom;
            // bottomGap is taken before resizing, so Next and Reset keep the same space below them
            // after they grow.
            btnBrowse.Size = new Size(btnBrowse.Width - (int)(26 * hdpiRatio), (int)(54 * hdpiRatio));
            btnBrowse.Left += (int)(13 * hdpiRatio);
            btnNext.Size = new Size((int)(153 * hdpiRatio), (int)(54 * hdpiRatio));
            btnReset.Size = new Size((int)(206 * hdpiRatio), (int)(35 * hdpiRatio));
            // Next sits against pnlRight's right edge, with its bottom bottomGap above the client
            // area's bottom.
            btnNext.Location = new Point(pnlRight.Width - btnNext.Width - (int)(hdpiRatio * 19), ClientSize.Height - bottomGap - btnNext.Height);
            btnReset.Top = ClientSize.Height - bottomGap - btnReset.Height;
            lblFind.Top += (int)(13 * hdpiRatio);
            btnReset.Left = (int)(GraphicsUtils.DpiRatioX * 19);
            btnPreferences.Left = (int)(GraphicsUtils.DpiRatioX * 15);
            // Fixed point sizes for touch; SetUpForKeyboard rebuilds these fonts from the sizes
            // recorded in originalSizes.
            btnBrowse.Font = new Font(btnBrowse.Font.Name, 16.25f, btnBrowse.Font.Style, btnBrowse.Font.Unit);
            btnNext.Font = new Font(btnNext.Font.Name, 16.25f, btnNext.Font.Style, btnNext.Font.Unit);
            btnReset.Font = new Font(btnReset.Font.Name, 11f, btnReset.Font.Style, btnReset.Font.Unit);
            btnBrowse.LookAndFeel.UseDefaultLookAndFeel = false;
            btnBrowse.LookAndFeel.SkinName = "EssentialsMainSkin";
            btnNext.LookAndFeel.UseDefaultLookAndFeel = false;
            btnNext.LookAndFeel.SkinName = "EssentialsMainSkin";
            Height += (int)(GraphicsUtils.DpiRatioX * 6);
            Appearance.Options.UseFont = true;
            Font = new Font(Font.Name, 31f);
        }

        /// <summary>
        /// Undoes SetUpForTablet from what it recorded: the help panel location, link fonts and
        /// positions, checkbox visibility, sizes, font sizes, parents and locations. Controls with
        /// no recorded entry stay as they are. Thumbnails stay checked; only their boxes come back.
        /// </summary>
        private void SetUpForKeyboard()
        {
            pnlDragInfo.Location = dragInfoOriginalLocation;
            LinkLabel ctrl;
            foreach (Control c in pnlDragInfo.Controls)
            {
                ctrl = c as LinkLabel;
                if (ctrl != null) ctrl.Font = helpLabelOriginalFont;
                if (helpLabelOriginalLocations.ContainsKey(c.Name) == true)
                    c.Location = helpLabelOriginalLocations[c.Name];
            }
            foreach (var ciControl in thumbnails)
            {
                CheckedImage ci = ciControl as CheckedImage;
                if (ci != null)
                    ci.CheckboxVisible = true;
            }

            foreach (Control rc in tabletResizedControls)
            {
                if (originalSizes.ContainsKey(rc.Name) == true)
                {
                    rc.Size = originalSizes[rc.Name].Size;
                    rc.Font = new Font(rc.Font.Name, originalSizes[rc.Name].FontSize, rc.Font.Style, rc.Font.Unit);
                }
            }

            foreach (Control mc in tabletMovedControls)
            {
                if (originalLocations.ContainsKey(mc.Name) == true)
                {
                    mc.Parent = originalLocations[mc.Name].Parent;
                    mc.Location = originalLocations[mc.Name].Location;
                }
            }
            // Probably not the best place, but will do for now
            LookAndFeel.SkinName = "EssentialsMainSkin";
        }

        #endregion

        /// <summary>
        /// Returns how much the control's text grows when drawn in newFont instead of its current
        /// font, measured on the control's own window. ToSize truncates, so a growth of 39.7 by 6.4
        /// gives 39 by 6. Getting the Graphics needs the control's handle.
        /// </summary>
        private static Size GetFontSizeDeltaForControl(Control ctrl, Font newFont)
        {
            Graphics gx = Graphics.FromHwnd(ctrl.Handle);
            SizeF oldSize = gx.MeasureString(ctrl.Text, ctrl.Font);
            SizeF newSize = gx.MeasureString(ctrl.Text, newFont);

            SizeF delta = new SizeF(newSize.Width - oldSize.Width, newSize.Height - oldSize.Height);

            return delta.ToSize();
        }

        /// <summary>
        /// Change font for a given control and reposition it to ensure appropriate place as well
        /// </summary>
        /// <param name="expandDirection">1 = top; 4 = left; Can be combined</param>
        public static void ChangeFontForControl(Control ctrl, Font newFont, int expandDirection)
        {
            Size delta = GetFontSizeDeltaForControl(ctrl, newFont);
            Point loc = ctrl.Location;
            Size sz = ctrl.Size;

            sz.Width += delta.Width;
            sz.Height += delta.Height;
            // Bit 4 moves the left edge so the right edge stays put, and bit 1 moves the top so
            // the bottom stays put. 5 sets both, so a delta of 20 by 6 moves the control 20 left
            // and 6 up; 9 has bit 1 but not bit 4, so it only moves the control up.
            if ((expandDirection & 4) > 0) loc.X -= delta.Width;
            if ((expandDirection & 1) > 0) loc.Y -= delta.Height;

            ctrl.Location = loc;
            ctrl.Size = sz;
            ctrl.Font = newFont;
        }

        /// <summary>
        /// Builds the real-estate layout: a larger fixed-size form, a HelpLinksControl in place of
        /// pnlDragInfo, the exposure labels shifted right, and the drop prompts given larger fonts
        /// and centred in pnlPreview. Next, Preferences and Reset get fixed DPI-scaled sizes along
        /// the bottom. It runs from OnLoad after DPI scaling, and initNoticeSelectedPhotosLocation
        /// is captured afterwards, so SetPanelContent returns the notice label to its moved
        /// position.
        /// </summary>
        private void SetUpForRE()
        {
            int extraWidth = 165;
            int extraHeight = 120;
            Icon = DorveDex.Properties.Resources.IconPMERE;

            pnlRight.Left = (int)(286 * GraphicsUtils.DpiRatioX);
            pnlPreview.Size = pnlRight.Size;

            pnlDragInfo.Visible = false;
            pnlHelp = new HelpLinksControl();
            pnlHelp.Location = pnlDragInfo.Location;
            pnlHelp.Visible = true;
            // Extra width the help control needs beyond pnlDragInfo, counting pnlDragInfo's left
            // margin; the form widens by it and pnlPreview's left edge shifts by it.
            int extraWidthHelp = pnlHelp.Width - pnlDragInfo.Width + pnlDragInfo.Left;

            Controls.Add(pnlHelp);
            pnlHelp.BringToFront();

            // Minimum and maximum are both set to the new size, so the user cannot resize the
            // form.
            MaximumSize = new System.Drawing.Size(Width + extraWidth + extraWidthHelp, Height + extraHeight);

            Size = MaximumSize;
            MinimumSize = Size;

            Control[] exposureRelatedItems = {
                lblExposureInfo,
                lblNoticeSelectedPhotos,
                lblHtmlExposureInfo
            };
            foreach (Control ei in exposureRelatedItems)
            {
                ei.Location = new Point(ei.Left + extraWidth + (int)(195 * GraphicsUtils.DpiRatioX), ei.Top);
            }
            // The next ImageInputController gets the height above Next, less a fixed margin, for
            // its thumbnails.
            thumbPanelHeight = btnNext.Top - 44;

            pnlPreview.Location = new Point(pnlPreview.Left + extraWidthHelp, pnlPreview.Top);
            pnlPreview.Size = new System.Drawing.Size(pnlPreview.Width - extraWidthHelp, pnlPreview.Height);
            btnCheckExposures.LookAndFeel.UseDefaultLookAndFeel = false;
            btnCheckExposures.LookAndFeel.SkinName = "BrowseButtonPMERE";
            btnCheckExposures.Location = new System.Drawing.Point((int)(GraphicsUtils.DpiRatioX * 555), btnCheckExposures.Top);
            btnNext.LookAndFeel.UseDefaultLookAndFeel = false;
            btnNext.LookAndFeel.SkinName = "GreenButtonPMERE";
            {
                Control[] labels = { lblDrag, lblFindBracket, lblOrFind, btnBrowse, lblFind };
                Font[] fonts = { Constants.FontRE32, Constants.FontRE20, Constants.FontRE32, Constants.FontRE32, Constants.FontRE20 };
                int currentOffset = 0;
                int panelTop = int.MaxValue;
                int panelBottom = 0;
                // Each prompt grows by its font delta, shifts left by half the width growth so it
                // stays centred, and moves down by the total height growth of the prompts above
                // it.
                for (int i = 0; i < labels.Length; i++)
                {
                    Control ctrl = labels[i];
                    Font fon = fonts[i];
                    Size delta = GetFontSizeDeltaForControl(ctrl, fon);
                    ctrl.Location = new Point(ctrl.Left - delta.Width / 2, ctrl.Top + currentOffset);
                    ctrl.Size = new Size(ctrl.Width + delta.Width, ctrl.Height + delta.Height);
                    ctrl.Font = fon;
                    currentOffset += delta.Height;
                    if (ctrl.Top < panelTop) panelTop = ctrl.Top;
                    if (ctrl.Bottom > panelBottom) panelBottom = ctrl.Bottom;
                }
                // The block as a whole is then centred vertically in pnlPreview and each prompt
                // horizontally: a block spanning 100 to 300 in a 500-high panel gets newTop 150
                // and moves down 50.
                int currentHeight = panelBottom - panelTop;
                int newTop = (pnlPreview.Height - currentHeight) / 2;
                int offset = newTop - panelTop;
                for (int i = 0; i < labels.Length; i++)
                {
                    Control ctrl = labels[i];
                    int newX = (pnlPreview.Width - ctrl.Width) / 2;
                    ctrl.Location = new Point(newX, ctrl.Top + offset);
                }
                // 5 sets both the top and the left bit, so Next grows up and left and keeps its
                // bottom-right corner.
                ChangeFontForControl(btnNext, Constants.FontGreenButton, 5);
                // Those are, for better or worse, the magic number
                int offsetToBottom = (int)(10 * GraphicsUtils.DpiRatioX);
                // In this edition Next is then resized and placed again near the bottom right of
                // pnlPreview, replacing the placement just made.
                if (LightRegistry.IsRealEstateEdition)
                {
                    btnNext.Size = new Size((int)(220 * GraphicsUtils.DpiRatioX), (int)(41 * GraphicsUtils.DpiRatioX));
                    btnNext.Location = new Point(pnlPreview.Width - btnNext.Width - (int)(20*GraphicsUtils.DpiRatioX), Height - btnNext.Height * 2 - offsetToBottom);
                    btnNext.Font = Constants.FontRE14;
                }
                GetFontSizeDeltaForControl(btnPreferences, Constants.FontRE14);
                btnPreferences.Size = new Size((int)(120 * GraphicsUtils.DpiRatioX), (int)(26 * GraphicsUtils.DpiRatioX));
                btnPreferences.Location = new Point(picHelpVideo.Left + pnlHelp.Left - (int)(2 * GraphicsUtils.DpiRatioX), btnNext.Bottom - btnPreferences.Height - (int)(3 * GraphicsUtils.DpiRatioX));
                btnPreferences.Font = Constants.FontRE09;
                // 9 includes bit 1 but not bit 4, so Reset grows upward only, before it gets its
                // fixed size.
                ChangeFontForControl(btnReset, Constants.FontRE09, 9);
                btnReset.Size = new Size((int)(177 * GraphicsUtils.DpiRatioX), (int)(28 * GraphicsUtils.DpiRatioX));
                btnReset.Location = new Point((int)(28 * GraphicsUtils.DpiRatioX), btnNext.Bottom - btnReset.Height + 1);
            }
        }

        /// <summary>
        /// Sets the names of fonts used by par and it's children.
        /// </summary>
        private static void SetUsedFonts(Control par)
        {
            // Works depth-first, children before the parent, adding each distinct font family name
            // to usedFonts; usedFonts must already exist, as CheckFont ensures.
            if (par.HasChildren)
            {
                foreach (Control ctrl in par.Controls)
                {
                    SetUsedFonts(ctrl);
                }
            }
            string ft = par.Font.FontFamily.ToString();
            foreach (string used in usedFonts)
            {
                if (used == ft)
                {
                    ft = null;
                    break;
                }
            }
            if (ft != null)
                usedFonts.Add(ft);
        }

        /// <summary>
        /// Shows a message box listing, one per line, the font families used by par and all its
        /// descendants.
        /// </summary>
        public static void CheckFont(Control par)
        {
            usedFonts = new List<string>();
            SetUsedFonts(par);
            MessageBox.Show(String.Format("Fonts used for {0}:\n{1}\n", par.Name, String.Join("\n", usedFonts.ToArray())));
        }

        /// <summary>
        /// Shared by SetUsedFonts and CheckFont; each CheckFont call starts it afresh.
        /// </summary>
        private static List<string> usedFonts;

        /// <summary>
        /// Default constructor for the designer.
        /// </summary>
        public ImageInputForm()
            : this(null, null)
        { }

        /// <summary>
        /// Called when the main window is closed - saves the window position in the app's registry.
        /// </summary>
        /// <remarks><see cref="System.Windows.Forms.Form.OnClosing"/></remarks>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The window's top-left is stored as "X,Y" (for example "120,45") only if the window
            // has moved since construction or the last Next click, and only if that point lies on
            // the primary screen; OnLoad parses the same format back.
            base.OnClosing(e);

            mainAppClosing = true;

            if (positionNeedsSaving)
            {
                if (Screen.PrimaryScreen.Bounds.Contains(Location))
                {
                    StringBuilder position = new StringBuilder();
                    position.Append(Location.X);
                    position.Append(",");
                    position.Append(Location.Y);
                    LightRegistry.WindowPosition = position.ToString();
                }
            }
        }

        #region Utility stuff

        /// <summary>
        /// Always false, so LoadLocalText returns at once.
        /// </summary>
        public static bool ApplyLocalizationKludge
        {
            get
            {
                return false;
            }
        }

        public static void AdjustSize(Control par, bool adjLab)
        {
        }

        public static void AdjustSize(Control par)
        {
            AdjustSize(par, false);
        }

        /// <summary>
        /// Which property SetProperty assigns: Text expects a string, Size a boxed Size and
        /// Location a boxed Point.
        /// </summary>
        public enum EControlPropertyType
        {
            Text,
            Size,
            Location
        }

        /// <summary>
        /// Queues one assignment as a four-item array (parent, control name, property kind, value)
        /// for SetPropertyFromObject to apply later.
        /// </summary>
        private static void AddProperty(List<object> ls, Control par, string ctrlName, EControlPropertyType propType, object val)
        {
            ls.Add(new Object[] { par, ctrlName, propType, val });
        }

        /// <summary>
        /// Walks every descendant of par depth-first and assigns val to each one whose Name equals
        /// ctrlName, so matching names in different containers all change; par itself is never
        /// matched. A value of the wrong type for Size or Location throws at the cast.
        /// </summary>
        public static void SetProperty(Control par, string ctrlName, EControlPropertyType propType, object val)
        {
            if (par.HasChildren)
            {
                foreach (Control ctrl in par.Controls)
                {
                    SetProperty(ctrl, ctrlName, propType, val);
                    if (ctrl.Name == ctrlName)
                    {
                        switch (propType)
                        {
                            case EControlPropertyType.Text:
                                ctrl.Text = val as String;
                                break;

                            case EControlPropertyType.Size:
                                ctrl.Size = (Size)val;
                                break;

                            case EControlPropertyType.Location:
                                ctrl.Location = (Point)val;
                                break;
                        }
                    }
                }
            }
        }

        private static void SetPropertyFromObject(object ob)
        {
            object[] ar = ob as object[];
            SetProperty(ar[0] as Control, ar[1] as string, (EControlPropertyType)ar[2], ar[3]);
        }

        /// <summary>
        /// Applies only the queued entries whose control name equals cName.
        /// </summary>
        private static void SetPropertyFromObjectList(List<object> ls, string cName)
        {
            foreach (object ob in ls)
            {
                Object[] ar = ob as object[];
                string nm = ar[1] as string;
                if (nm == cName) SetPropertyFromObject(ob);
            }
        }

        /// <summary>
        /// Applies queued entries to every descendant, deepest first, then to par itself.
        /// </summary>
        private static void LoadProperties(List<object> ls, Control par)
        {
            if (par.HasChildren)
            {
                foreach (Control ctrl in par.Controls)
                {
                    LoadProperties(ls, ctrl);
                }
            }
            SetPropertyFromObjectList(ls, par.Name);
        }

        /// <summary>
        /// Applies localization from CSV files in a folder named after the two-letter culture under
        /// the application path, but returns at once while ApplyLocalizationKludge is false. The
        /// first file sets texts: each tab-separated row holds a dotted resource name and the text
        /// in its third column. The second file, named after the culture and the control, sets
        /// Text, Size and Location, with sizes and locations written as "x;y".
        /// </summary>
        public static void LoadLocalText(Control ctrlThis)
        {
            if (!ApplyLocalizationKludge) return;
            String lang = Application.CurrentCulture.TwoLetterISOLanguageName;
            String resDir = Path.Combine(RegistryAccess.MainApplicationPath, lang);
            String resFile = Path.Combine(resDir, String.Format("{0}_strings.csv", lang));
            if (File.Exists(resFile) == false) return;
            StreamReader str = new StreamReader(resFile);
            while (str.EndOfStream == false)
            {
                String line = str.ReadLine();
                String[] spl = line.Split("\t".ToCharArray());

                String rsName = spl[0].Trim("\"".ToCharArray()); //"METADATA.DorveDex.ImageInputForm.$this.Size"

                if (rsName.StartsWith(RessourcePrefix))
                {
                    // The fourth dot-separated part must equal the control's Name; the sixth names
                    // the target control.
                    String[] parsedName = rsName.Split(".".ToCharArray());
                    String formName = parsedName[3];

                    if (formName == ctrlThis.Name)
                    {
                        String ctrlName = parsedName[5];
                        String txt = spl[2].Trim("\"".ToCharArray());

                        if (ctrlName == RessourceThis)
                            ctrlThis.Text = txt;
                        else
                            SetProperty(ctrlThis, ctrlName, EControlPropertyType.Text, txt);
                    }
                }
            }
            str.Close();

            resFile = Path.Combine(resDir, String.Format("{0}_{1}.csv", lang, ctrlThis.Name));
            if (File.Exists(resFile) == false) return;

            str = new StreamReader(resFile);
            List<object> panelList = new List<object>();
            List<object> labelList = new List<object>();
            List<object> textBoxList = new List<object>();
            while (str.EndOfStream == false)
            {
                String line = str.ReadLine();
                String[] spl = line.Split("\t".ToCharArray());

                String catg = spl[0].Trim();
                // Only rows whose first column contains H are read, and the second column must be
                // "element.Property" with at least one character before the dot.
                if (!catg.Contains("H")) continue;

                String idKey = spl[1].Trim();
                if (idKey.IndexOf(".") <= 0) continue;
                String[] parsedID = idKey.Split(".".ToCharArray());
                String elemName = parsedID[0];
                String propType = parsedID[1];
                String valueOrCoords = spl[4];

                // Assignments are grouped by name prefix, so panels are applied before other
                // controls and labels come last.
                List<object> bx;
                if (elemName.StartsWith("lbl"))
                    bx = labelList;
                else if (elemName.StartsWith("pnl"))
                    bx = panelList;
                else
                    bx = textBoxList;

                if (propType == "Text" || propType == "Size" || propType == "Location")
                {
                    if (propType == "Text")
                    {
                        String txt = valueOrCoords;
                        if (elemName == RessourceThis)
                            ctrlThis.Text = txt;
                        else
                            AddProperty(bx, ctrlThis, elemName, EControlPropertyType.Text, txt);
                    }
                    else
                    {
                        // A value of "120;45" gives x 120 and y 45; anything that is not a number
                        // makes Int32.Parse throw.
                        String[] coords = valueOrCoords.Split(";".ToCharArray());
                        int x = Int32.Parse(coords[0]);
                        int y = Int32.Parse(coords[1]);

                        if (propType == "Size")
                        {
                            Size s = new Size(x, y);
                            if (elemName == RessourceThis)
                                ctrlThis.Size = s;
                            else
                                AddProperty(bx, ctrlThis, elemName, EControlPropertyType.Size, s);
                        }
                        else
                        {
                            Point p = new Point(x, y);
                            if (elemName == RessourceThis)
                                ctrlThis.Location = p;
                            else
                                AddProperty(bx, ctrlThis, elemName, EControlPropertyType.Location, p);
                        }
                    }
                }
            }
            str.Close();
            // The order of this list sets the order of application: panels, then other controls,
            // then labels.
            List<object> oo = new List<object>();
            oo.Add(panelList);
            oo.Add(textBoxList);
            oo.Add(labelList);
            foreach (List<object> ls in oo)
            {
                foreach (object ob in ls)
                {
                    SetPropertyFromObject(ob);
                }
            }
        }


        #endregion
        #region UI stuff

        /// <summary>
        /// Called when the window is loaded - resize thumbnail panel since it must contain visible contols.
        /// </summary>
        /// <remarks><see cref="System.Windows.Forms.Form.OnLoad"/></remarks>
        protected override void OnLoad(EventArgs e)
        {
            // Runs before the form is first shown: it scales for DPI, applies the edition layout,
            // loads the initial files, switches to tablet layout if needed, shows the trial form
            // without a license, and restores the saved position.
            base.OnLoad(e);

            // Scales all controls by the DPI ratios once; the layout code below works on the
            // scaled positions.
            AutoScaleMode = AutoScaleMode.Dpi;
            Scale(new SizeF(GraphicsUtils.DpiRatioX, GraphicsUtils.DpiRatioY));

            // Recorded before the edition layout moves btnNext; PreviewCalculated uses it as the
            // preview's left edge.
            previewLeftSide = btnNext.Left;

            if (LightRegistry.IsRealEstateEdition)
            {
                SetUpForRE();
            }
            else // Non-RE actions
            {
                btnNext.LookAndFeel.UseDefaultLookAndFeel = false;
                btnNext.LookAndFeel.SkinName = "GreenButtonPMERE";

                // Next grows 7 pixels upward and takes Reset's width while keeping its right edge:
                // with Next 180 wide and Reset 150, dbw is 30, so Next becomes 150 wide and moves
                // 30 right.
                btnNext.Top -= 7;
                btnNext.Height += 7;
                int dbw = btnNext.Width - btnReset.Width;
                btnNext.Width -= dbw;
                btnNext.Left += dbw; // Align buttons together
            }

            // Process initial parameters
            if (initialInputFiles != null)
                PreviewImageFiles(initialInputFiles);
            // Loading starts after the edition layout, so thumbnails use the final panel sizes;
            // clearing the field stops the files from ever loading twice.
            initialInputFiles = null;

            if (TouchSupport.InTabletMode)
                SetUpForTablet();

            // Captured after all layout changes, so SetPanelContent returns the notice to its
            // final position.
            initNoticeSelectedPhotosLocation = lblNoticeSelectedPhotos.Location;

            try
            {
                // Without a valid license, the trial form is shown modally before this form
                // becomes usable; system exceptions from it are only logged.
                if (!RegistrationUtils.HasValidLicense)
                {
                    TrialForm frm = new TrialForm();
                    frm.Icon = Icon;
                    frm.Location = Location;

                    frm.ShowDialog();
                    frm.Dispose();
                }
            }
            catch (SystemException ex) { MiscUtils.TraceMsg("Recovered tf from {0}", ex); }

            // Restores the "X,Y" position written by OnClosing, but only if that point lies on the
            // primary screen.
            String loc = LightRegistry.WindowPosition;
            if (loc != null && loc.Length > 0)
            {
                String[] locAr = loc.Split(new char[] { ',' });
                Point nl = new Point(Int32.Parse(locAr[0]), Int32.Parse(locAr[1]));
                if (Screen.PrimaryScreen.Bounds.Contains(nl))
                    Location = nl;
            }
            if (handler != null)
                handler.RegisterWithPlugin();
        }




        /// <summary>
        /// Create a {DisplayableImageControl} to display the final tone-mapped image and a label for progress reports.
        /// </summary>
        private void InitPreviewLayout()
        {
            // Called from the constructor. It creates the hidden preview control and the progress
            // label and moves btnNext into pnlPreview; adding a control to another container
            // removes it from its previous one.
            imagePanelWidth = pnlPreview.Width - Constants.ThumbnailPanelWidth;

            previewImage = new DisplayableImageControl();
            previewImage.Visible = false;
            previewImage.Size = Constants.PreviewResizedSize;

            lblProgressReport = new LabelControl();
            lblProgressReport.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lblProgressReport.Size = new Size(imagePanelWidth, (int)(lblProgressReport.Height * GraphicsUtils.DpiRatioY));
            lblProgressReport.Appearance.Options.UseTextOptions = true;
            lblProgressReport.Appearance.TextOptions.Trimming = Trimming.Character;
            lblProgressReport.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            lblProgressReport.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            lblProgressReport.ForeColor = Color.FromArgb(216, 216, 216);
            lblProgressReport.Font = new Font("Tahoma", 9.0F, FontStyle.Regular);
            btnNext.Visible = false;

            lblProgressReport.Location = new Point(Constants.ThumbnailPanelWidth, 80);
            pnlPreview.Controls.Add(previewImage);
            pnlPreview.Controls.Add(lblProgressReport);
            pnlPreview.Controls.Add(btnNext);
        }

        private int GetThumbnailsMargin(int imgIdx)
        {
            // Gap between thumbnails: 8 pixels for index 4, 12 for index 3 and 22 otherwise,
            // replaced by the controller's margin in the real-estate edition, then scaled by
            // DpiRatioX. At ratio 1.5, index 3 gives 18.
            int currentMargin = imgIdx == 4 ? 8 :
                    imgIdx == 3 ? 12 :
                    22;
            if (LightRegistry.IsRealEstateEdition)
            {
                currentMargin = imgController.MarginBetweenThumbs.Height;
            }

            currentMargin = (int)(currentMargin * GraphicsUtils.DpiRatioX); // high-dpi fixes

            return currentMargin;
        }

        private int GetThumbnailsTop(int imgIdx)
        {
            // Centres a column of imgIdx+1 thumbnails (each as tall as the first element's) with
            // imgIdx gaps in the space above btnNext. At ratio 1, with height 100 and index 2, the
            // column is 100*3 + 22*2 = 344 high, and Next at 500 gives a top of 78. The
            // real-estate edition uses the controller's top margin plus 22 instead.
            int currentTop = 0;
            int currentMargin = (int)(GetThumbnailsMargin(imgIdx)*GraphicsUtils.DpiRatioX); // high-dpi fixes
            int currentHeight = inputElements[0].CheckedThumbnail.Height;
            currentTop = currentHeight * (imgIdx + 1) + currentMargin * imgIdx;
            int nt = btnNext.Top;
            int newTop = (nt - currentTop) / 2;
            if (LightRegistry.IsRealEstateEdition)
            {
                newTop = (int) imgController.hTopBottomMargin + 22;
            }

            return newTop;
        }

        private void RescaleThumbnails()
        {
            // Switches to the UI thread, then asks each loaded element to rebuild its display
            // image.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(RescaleThumbnails));
                return;
            }

            for (int i = 0; i < nbImages; ++i)
            {
                inputElements[i].ResetDisplayImage();
            }
        }

        private delegate void AddThumbnailImageHandler(ImageInputElement inputElem, int imgIdx);

        /// <summary>
        /// Add a thumbnail checkbox for an input image and link it to the image.
        /// </summary>
        private void AddThumbnailImage(ImageInputElement inputElem, int imgIdx)
        {
            // Must run on the UI thread; the loading worker calls it through Invoke and passes
            // nbImages as imgIdx, so the new element goes at the end.
            if (InvokeRequired)
            {
                Invoke(new AddThumbnailImageHandler(AddThumbnailImage), inputElem, imgIdx);
                return;
            }

            lock (locker)
            {
                // Next is hidden while the thumbnail set changes; the panel refresh or the preview
                // completion shows it again.
                if (btnNext != null)
                    btnNext.Visible = false;

                // If the controller's display size no longer matches the first element's
                // thumbnail, the existing thumbnails are rescaled before the new one is placed.
                ImageInputElement captureFrameElem = (inputElements.Count > 0 ? inputElements[0] : null);
                if (captureFrameElem != null)
                {
                    if (imgController.DisplayThumbnailSize != captureFrameElem.DisplayThumbnail.Size)
                    {
                        RescaleThumbnails();
                    }
                }

                // Images past Constants.MaxPreviewItems get no thumbnail, but the progress text is
                // still cleared.
                if (imgIdx < Constants.MaxPreviewItems)
                {
                    // Add empty element
                    if (inputElements.Count >= imgIdx)
                    {
                        // A slot is added and then filled: with two elements and imgIdx 2, the
                        // list grows to three and index 2 takes the new element. An imgIdx larger
                        // than Count throws.
                        inputElements.Add(null);
                    }
                    else
                        throw new Exception(
                            string.Format("Couldn't add image {0} (img count={1}, imgId={2}",
                            inputElem.InputImage.FileName, inputElements.Count, imgIdx));
                    // Set the value of this element
                    inputElements[imgIdx] = inputElem;

                    CheckedImage checkedImage = inputElem.CheckedThumbnail;

                    Size thumbnailSize = checkedImage.Size;
                    // Left edge of the column: centred in the thumbnail panel plus 40, or fixed at
                    // 60 in the real-estate edition.
                    int currentLeft = (Constants.ThumbnailPanelWidth - thumbnailSize.Width) / 2 + 40;
                    if (LightRegistry.IsRealEstateEdition)
                    {
                        currentLeft = 60;
                    }
                    int currentMargin = GetThumbnailsMargin(imgIdx);
                    int ithreshold = imgController.NumberOfThumbsPerColumns;

                    int currentTop = GetThumbnailsTop(imgIdx);

                    pnlPreview.Controls.Add(checkedImage);

                    // Every thumbnail up to the new one is repositioned, because the top and the
                    // margin depend on how many there are. With ithreshold 3 and two columns,
                    // index 4 lands in row 1 of column 1; with one column the row is the index
                    // itself.
                    for (int i = 0; i <= imgIdx; ++i)
                    {
                        float tSize = currentMargin * GraphicsUtils.DpiRatioX + inputElements[i].CheckedThumbnail.Height;
                        int rowIdx = (imgController.NumberOfColumns == 1) ? i : (i % ithreshold);

                        int colIdx = 0;
                        // Any index at or past ithreshold goes in the second column.
                        if (i < ithreshold) colIdx = 0;
                        else colIdx = 1;

                        int left = currentLeft + (thumbnailSize.Width + imgController.MarginBetweenThumbs.Width) * colIdx;
                        if (imgController.NumberOfColumns > 1) left -= 20; // checkbox move left hack
                        int tp = currentTop + (int)(tSize * rowIdx);

                        inputElements[i].CheckedThumbnail.Location = new Point(left, tp);
                    }

                    // Check changes on any thumbnail go to ThumbnailImageCheckChanged.
                    checkedImage.ImageCheckChanged += ThumbnailImageCheckChanged;
                    // Reset is placed and added only when it has no parent yet.
                    if (btnReset.Parent == null)
                    {
                        btnReset.Location = new Point((Constants.ThumbnailPanelWidth - btnReset.Width) / 2,
                                              pnlPreview.Height - (int)(btnReset.Height * 1.5));
                        pnlPreview.Controls.Add(btnReset);
                    }
                    inputElements[imgIdx] = inputElem;
                    // thumbnails grows and fills the same way, so both lists keep the same
                    // indices.
                    if (thumbnails.Count >= imgIdx)
                    {
                        thumbnails.Add(null);
                    }
                    else
                        throw new Exception(
                            string.Format("Couldn't add thumbnail for {0} (img count={1}, imgId={2}",
                            inputElem.InputImage.FileName, thumbnails.Count, imgIdx));
                    thumbnails[imgIdx] = checkedImage;
                }

                SetProgressText("");
                if (LightRegistry.IsRealEstateEdition)
                {
                    SetPanelContent(EPanelContent.Empty);
                }
                else
                    btnReset.Visible = true;
            }
        }

        /// <summary>
        /// Removes, disposes and forgets the thumbnail at index, shifting later entries down; an
        /// index at or past nbImages removes nothing. When no images remain, the controller is
        /// dropped and the preview hidden.
        /// </summary>
        private void RemoveThumbnailImage(int index)
        {
            if(index < nbImages)
            {
                pnlPreview.Controls.Remove(thumbnails[index]);
                thumbnails[index].Dispose();
                inputElements.RemoveAt(index);
                thumbnails.RemoveAt(index);

                nbImages--;
            }

            if (nbImages == 0)
            {
                imgController = null;
                previewImage.Visible = false;
                if (LightRegistry.IsRealEstateEdition)
                {
                    SetPanelContent();
                }
                else
                {
                    btnNext.Visible = false;
                    btnReset.Visible = false;
                }
            }
        }


        /// <summary>
        /// Exposes the shared generator used for previews.
        /// </summary>
        public HdrGenerator Generator
        {
            get { return generator; }
        }

        /// <summary>
        /// Exposes the shared tone mapper used for previews.
        /// </summary>
        public ToneMapper Mapper
        {
            get { return mapper; }
        }

        /// <summary>
        /// Runs on previewWorker's thread. It gathers the calculation images of the checked
        /// thumbnails in list order and merges them with the generator, aligning with sharp,
        /// cropped alignment only when two or more are checked. It then tone-maps the result as a
        /// preview with default settings and leaves it in resImage for PreviewCalculated. With
        /// nothing checked it returns at once, and resImage keeps its earlier value.
        /// </summary>
        private void CalculatePreviewPlate(object sender, DoWorkEventArgs e)
        {
            // Holding the form's lock keeps this from running at the same time as
            // ImageLoadingPlate, which locks the same object.
            lock (this)
            {
                if (NumberOfCheckedImages == 0) return;

                SetProgressText(DynamicText.TextGeneratingPreview);

                // The array is sized by the checked count and e2 fills it in order, so checked
                // images 0 and 2 land at positions 0 and 1.
                PhotoImage[] inputPhotos = new PhotoImage[NumberOfCheckedImages];
                int e2 = 0;
                for (int i = 0; i < nbImages; i++)
                {
                    if (inputElements[i].CheckedThumbnail.Checked)
                        inputPhotos[e2++] = inputElements[i].CalculationImage;
                }

                bool isSingleImage = NumberOfCheckedImages <= 1;

                generator.IsIntegre = false;
                generator.DisposeInput = false;
                generator.ResizeInputImagesAfterAlign = false;
                generator.InputPhotos = inputPhotos;
                if (!isSingleImage)
                {
                    generator.AlignImages = true;
                    generator.AlignmentCrop = true;
                    generator.AlignmentType = EAlignmentType.Sharp;
                }
                else
                    generator.AlignImages = false;
                generator.UseGlobalBuffer = false;
                generator.DisposeBufferOnDisk = false;
                generator.GuessMultipleEV = true;

                generator.ExecuteProcess();

                // The tone mapper reads the generator's output. Its settings go back to defaults
                // on every run, and light smoothing is turned on when PhotoUtils says the image
                // size needs it.
                mapper.InputPhotos = generator.OutputPhotos;
                ((PhotoProcessor)mapper).ProcessBGR2RGB = false;
                mapper.IsPreview = true;
                mapper.IsIntegre = false;

                mapper.CurrentSettings.SetDefault();
                if (PhotoUtils.IsLightModeNeededForDim(mapper.InputPhoto.Width, mapper.InputPhoto.Height))
                {
                    mapper.CurrentSettings.IsSmoothingLight = true;
                }

                mapper.ExecuteProcess();

                // to mute bad data read errors
                mapper.OutputPhoto.IccProfile = new byte[1];
                mapper.OutputPhoto.ProfileLen = 1;

                resImage = mapper.OutputPhoto;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the preview worker. It reports any error, disposes the
        /// worker, and lowers backgroundLoaders, re-enabling Reset once the count reaches zero.
        /// When a preview exists, it sizes the preview control by DpiRatioX and puts its left edge
        /// at previewLeftSide, with a single image also aligning its bottom to the first
        /// thumbnail's bottom. It then shows Next and copies the photo into the control.
        /// </summary>
        private void PreviewCalculated(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                String errMsg = String.Format(DynamicText.TextErrorBuildingPreview, e.Error);
                MessageBox.Show(errMsg);
            }

            previewWorker.Dispose();

            SetProgressText("");

            // No preview was made yet (the first one failed or found no checked photo): there is
            // nothing to place or show, only the counter to balance.
            if (resImage == null)
            {
                Interlocked.Decrement(ref backgroundLoaders);
                if (backgroundLoaders == 0) btnReset.Enabled = true;
                return;
            }

            previewImage.Size = new Size((int)(resImage.Width * GraphicsUtils.DpiRatioX), (int)(resImage.Height * GraphicsUtils.DpiRatioX));
            previewImage.ZoomFactor = GraphicsUtils.DpiRatioX;
            // Centres the preview vertically in pnlPreview, then raises it by Next's height plus
            // 6.
            int top = (pnlPreview.Height - previewImage.Height) / 2 - btnNext.Height - 6;
            previewImage.Location = new Point((int)(GraphicsUtils.DpiRatioX * (((imagePanelWidth - previewImage.Width) / 2) + Constants.ThumbnailPanelWidth + 36)), top);
            previewImage.Left = previewLeftSide;
            if (nbImages == 1)
            {
                previewImage.Top = inputElements[0].CheckedThumbnail.Bottom - previewImage.Height;
            }

            Interlocked.Decrement(ref backgroundLoaders);
            if (backgroundLoaders == 0) btnReset.Enabled = true;
            previewImage.Visible = !LightRegistry.IsRealEstateEdition;
            btnNext.Visible = true;
            btnNext.Focus();
            previewImage.SetPhotoImageCopy(resImage);

        }

        /// <summary>
        /// Starts a preview worker, but only outside the real-estate edition. The counter is raised
        /// and Reset disabled before the worker starts, and PreviewCalculated undoes both, so every
        /// start is balanced by its completion.
        /// </summary>
        private void CalcPreview()
        {
            if (LightRegistry.IsRealEstateEdition)
            {
                return;
            }

            Interlocked.Increment(ref backgroundLoaders);
            btnReset.Enabled = false;

            previewWorker = new BackgroundWorker();
            previewWorker.RunWorkerCompleted += PreviewCalculated;
            previewWorker.DoWork += CalculatePreviewPlate;
            previewWorker.RunWorkerAsync();
        }


        private delegate void StringParamDelegate(string str);

        /// <summary>
        /// Set the text of the progress report label.
        /// </summary>
        /// <param name="text">Text of progress report</param>
        public void SetProgressText(string text)
        {
            // Can be called from the worker; the call is repeated on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new StringParamDelegate(SetProgressText), text);
                return;
            }

            if (lblProgressReport != null)
            {
                // Outside the real-estate edition the label sits beside the thumbnail column,
                // raised to 65 for a portrait preview; in that edition it is centred above
                // btnCheckExposures.
                if (!LightRegistry.IsRealEstateEdition)
                {
                    int top = 80;
                    if (previewImage != null && previewImage.Photo != null)
                        if (!previewImage.Photo.IsHorizontal)
                        {
                            top = 65;
                        }
                    lblProgressReport.Location = new Point(Constants.ThumbnailPanelWidth + 40, top);
                }
                else
                {
                    lblProgressReport.Location = new Point(btnCheckExposures.Left - (lblProgressReport.Width - btnCheckExposures.Width) / 2, btnCheckExposures.Top - lblProgressReport.Height - 10);
                }
                lblProgressReport.Text = text;
                lblProgressReport.Size = new Size((int)((imagePanelWidth - 12) * GraphicsUtils.DpiRatioX), lblProgressReport.Height);
            }
        }

        /// <summary>
        /// Collects [file, reason] pairs during loading; ImageLoadingCompleted shows them in one
        /// message and clears the list.
        /// </summary>
        private void AddError(string file, string reason)
        {
            if (badImages == null)
                badImages = new ArrayList();
            badImages.Add(new String[] { file, reason });
        }


        /// <summary>
        /// Number of running workers: raised in PreviewImageFiles and CalcPreview, lowered in
        /// ImageLoadingCompleted and PreviewCalculated with Interlocked. Reset is re-enabled only
        /// at zero, and SetPanelContent enables Next and Check Exposures only at zero.
        /// </summary>
        private int backgroundLoaders = 0;

        /// <summary>
        /// Runs on loadingWorker's thread, with the file list as its argument. Each file is opened
        /// and rejected with a recorded error unless its format is JPG, TIFF, PNG or ProphotoTIFF.
        /// Accepted files are wrapped in an ImageInputElement built on the UI thread, given a
        /// thumbnail and added at index nbImages. Loading stops with a message once
        /// Constants.MaxPreviewItems images are loaded, and the result is the number of images this
        /// run added.
        /// </summary>
        private void ImageLoadingPlate(object sender, DoWorkEventArgs e)
        {
            lock (this)
            {
                int loadCount = 0;
                String[] files = e.Argument as String[];
                int br = 0;
                foreach (String ifile in files)
                {
                    if (nbImages >= Constants.MaxPreviewItems)
                    {
                        ShowErrorMessage(ifile, string.Format(DynamicText.TextNoteNumPhotosLimited, Constants.MaxPreviewItems));
                        break;
                    }

                    PhotoImage img = null;
                    try
                    {
                        img = new PhotoImage(ifile, false);

                        if (img.ImageFormat != Photomatix.Misc.EImageFormatType.JPG &&
                            img.ImageFormat != Photomatix.Misc.EImageFormatType.TIFF &&
                            img.ImageFormat != Photomatix.Misc.EImageFormatType.PNG &&
                            img.ImageFormat != Photomatix.Misc.EImageFormatType.ProphotoTIFF)
                        {
                            AddError(ifile, DynamicText.TextNoteUnsupportedImageFormat);
                            img = null;
                        }
                        // Raw images get the default colour profile before use.
                        if (img != null && img.IsRaw)
                            img.SetDefaultColorProfile();
                    }
                    catch (Exception)
                    {
                        AddError(ifile, DynamicText.TextNoteErrLoadingImage);
                        img = null;
                    }
                    // An valid image is available
                    if (img != null)
                    {
                        // The first valid image after startup, or after all thumbnails were
                        // removed, creates the controller with the current thumbPanelHeight.
                        if (imgController == null)
                            imgController = new ImageInputController(thumbPanelHeight);
                        SetProgressText(string.Format(DynamicText.TextProgressLoadingImages, img.ShortFileName));

                        ImageInputElement inputElem = null;
                        // The element is built on the UI thread because it creates controls.
                        MethodInvoker miImageInputElement =
                            () => inputElem = new ImageInputElement(imgController, img);
                        if (InvokeRequired)
                            Invoke(miImageInputElement);
                        else
                            miImageInputElement();

                        // True only when a single file is loaded into an empty form. In the
                        // UI-thread path, the flag passed to LoadThumbnail is then false unless
                        // single-thumbnail selection or tablet mode is on.
                        bool processSingleImage = (files.Length == 1) && (nbImages == 0);

                        // The controller is told the count including this image before its
                        // thumbnail is loaded.
                        imgController.NumberOfImages = nbImages + 1;

                        bool rescale = false;
                        try
                        {
                            RegistryAccess.LastOpenDirectory = img.FilePath;

                            if (InvokeRequired)
                                Invoke(new MethodInvoker(() =>
                                    {
                                        rescale = inputElem.LoadThumbnail((!processSingleImage) || LightRegistry.SelectSingleThumbnail || TouchSupport.InTabletMode, inputElements.ToArray());
                                        inputElem.CheckedThumbnail.CheckboxVisible = !TouchSupport.InTabletMode;
                                    }));
                            else
                            {
                                rescale = inputElem.LoadThumbnail(!processSingleImage, inputElements.ToArray());
                                inputElem.CheckedThumbnail.CheckboxVisible = !TouchSupport.InTabletMode;
                            }

                            // LoadThumbnail reports whether the existing thumbnails need
                            // rescaling.
                            if (rescale)
                            {
                                RescaleThumbnails();
                            }
                        }
                        catch (PhotomatixException photomaEx)
                        {
                            // A failing thumbnail is recorded and skipped; nbImages does not
                            // change, so the next image takes the same index.
                            AddError(ifile, photomaEx.Message);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            AddError(ifile, "Unhandled Exception of type: " + ex.ToString());
                            continue;
                        }

                        // nbImages is the index, so it is raised only after the thumbnail is
                        // added. Progress counts only added images: three added out of three files
                        // report 33, 66 and 100.
                        AddThumbnailImage(inputElem, nbImages);
                        loadingWorker.ReportProgress(++br * 100 / files.Length);
                        nbImages++;
                        SetPanelContent();
                        ++loadCount;
                    }
                }

                e.Result = loadCount;
            }
        }

        /// <summary>
        /// Runs on the UI thread after loading. It shows the worker's error and the collected bad
        /// files. Then it either checks the first thumbnail (when this run added exactly one image
        /// to a larger set whose first thumbnail was unchecked), or starts a preview when anything
        /// is checked, or hides the preview and Next. Finally it lowers backgroundLoaders, sets
        /// Reset's text by image count and re-enables Reset at zero.
        /// </summary>
        private void ImageLoadingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                String errMsg1 = String.Format(DynamicText.TextErrorLoadingImages, e.Error);
                MessageBox.Show(errMsg1);
            }

            // After an error the worker left no result: nothing counts as loaded.
            int loadCount = e.Error == null ? (int)e.Result : 0;
            if (badImages != null)
            {
                StringBuilder errImgText = new StringBuilder(DynamicText.TextErrorLoadingSomeImages);

                foreach (String[] errImgPair in badImages)
                    errImgText.AppendFormat(DynamicText.TextErrorLoadingSomeImagesReason, errImgPair[0], errImgPair[1]);
                MessageBox.Show(errImgText.ToString());
                badImages = null;
            }

            // Checks the first thumbnail instead of calling CalcPreview here; that thumbnail's
            // ImageCheckChanged handler is ThumbnailImageCheckChanged.
            if (loadCount == 1 && nbImages > 1 && inputElements[0].CheckedThumbnail.Checked == false)
            {
                inputElements[0].CheckedThumbnail.Checked = true;
            }
            else if (NumberOfCheckedImages > 0)
            {
                CalcPreview();
                SetPanelContent();
            }
            else
            {
                previewImage.Visible = false;
                btnNext.Visible = false;
            }

            Interlocked.Decrement(ref backgroundLoaders);

            if (nbImages == 1)
            {
                btnReset.Text = DynamicText.TextResetAndLoadOtherForOneImage;
            }
            else
            {
                btnReset.Text = DynamicText.TextResetAndLoadOtherForMultiImages;
            }

            if (backgroundLoaders == 0) btnReset.Enabled = true;
            SetPanelContent();
        }

        /// <summary>
        /// Shows a single file and reason in the same layout as the collected error list.
        /// </summary>
        private void ShowErrorMessage(string file, string reason)
        {
            StringBuilder errImgText = new StringBuilder(DynamicText.TextErrorLoadingSomeImages);
            errImgText.AppendFormat(DynamicText.TextErrorLoadingSomeImagesReason, file, reason);

            MessageBox.Show(errImgText.ToString());
        }

        private void ImageLoadingProgressed(object sender, ProgressChangedEventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// Load the photos for bracket preview
        /// </summary>
        private void PreviewImageFiles(string[] files)
        {
            // Called on the UI thread for drops, the browse dialog, opened documents and OnLoad.
            // It hides the drop prompts and resets the document instance. Unless the image limit
            // is already reached, it then raises backgroundLoaders, disables Reset and starts a
            // new loading worker with the file list.
            lblDrag.Visible = false;
            lblFind.Visible = false;
            lblOrFind.Visible = false;
            lblFindBracket.Visible = false;
            btnBrowse.Visible = false;
            lblOrAddOpened.Visible = false;
            btnAddOpened.Visible = false;

            PMHdrImageDocument.Instance.Reset();

            // When the form is already full, only the first file is named in the message and
            // nothing loads.
            if (nbImages >= Constants.MaxPreviewItems)
            {
                ShowErrorMessage(files[0], string.Format(DynamicText.TextNoteNumPhotosLimited, Constants.MaxPreviewItems));
                return;
            }
            SetPanelContent(EPanelContent.ImageInput);

            Interlocked.Increment(ref backgroundLoaders);
            btnReset.Enabled = false;
            loadingWorker = new BackgroundWorker();
            loadingWorker.RunWorkerCompleted += ImageLoadingCompleted;
            loadingWorker.DoWork += ImageLoadingPlate;
            loadingWorker.ProgressChanged += ImageLoadingProgressed;
            loadingWorker.WorkerReportsProgress = true;
            // Errors from an earlier run are discarded before the new worker starts.
            badImages = null;
            loadingWorker.RunWorkerAsync(files);
        }

        #region Event handlers

        /// <summary>
        /// Ignores senders that are not among the form's thumbnails. Otherwise it hides Next, then:
        /// with checked images, it starts a preview outside the real-estate edition or refreshes
        /// the panel in it; with none checked, it hides the preview and refreshes the panel.
        /// </summary>
        private void ThumbnailImageCheckChanged(object sender, EventArgs e)
        {
            bool imgFound = false;
            for (int i = 0; i < thumbnails.Count; ++i)
            {
                if (thumbnails[i] == sender)
                { imgFound = true; }
            }

            if (imgFound)
            {
                btnNext.Visible = false;
                if (nbImages > 0)
                {
                    if (NumberOfCheckedImages > 0)
                    {
                        if (!LightRegistry.IsRealEstateEdition)
                            CalcPreview(); // not needed for RE, it happens in next steps
                        else SetPanelContent();
                    }
                    else
                    {
                        if (previewImage != null) previewImage.Visible = false;
                        SetPanelContent();
                    }
                }
                else
                    SetPanelContent(previousContent);
            }
        }

        /// <summary>
        /// Loads only the dropped paths that FileUtils.IsImageFile accepts; if none pass, nothing
        /// happens.
        /// </summary>
        private void OnDragDropInPreview(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                ArrayList allFiles = new ArrayList();
                foreach (String s in (String[])e.Data.GetData(DataFormats.FileDrop))
                {
                    if (FileUtils.IsImageFile(s))
                        allFiles.Add(s);
                }

                if (allFiles.Count > 0)
                    PreviewImageFiles((String[])allFiles.ToArray(typeof(String)));
            }
        }

        /// <summary>
        /// Offers a copy effect if at least one dragged path is an image file, otherwise none;
        /// drags that carry no files leave the effect unchanged.
        /// </summary>
        private void OnDragEnteredPreview(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] allFiles = (String[])e.Data.GetData(DataFormats.FileDrop);
                foreach (String s in allFiles)
                {
                    if (FileUtils.IsImageFile(s))
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
                e.Effect = DragDropEffects.None;
            }
        }

        #region Help

        /// <summary>
        /// Positions and sizes the help window only while it is hidden: next to pnlPreview, or to
        /// the real-estate help control, at 560 by 420 or 740 by 700 scaled by the DPI ratios. A
        /// window that is already showing keeps its place.
        /// </summary>
        private void BringHelp()
        {
            if (!helpForm.Visible)
            {
                int lft = !LightRegistry.IsRealEstateEdition ? pnlPreview.Left : pnlHelp.Right;
                helpForm.Location = new Point(Left + lft, Top + SystemInformation.CaptionHeight + 10);
                int wid = !LightRegistry.IsRealEstateEdition ? 560 : 740;
                int hei = !LightRegistry.IsRealEstateEdition ? 420 : 700;
                helpForm.Size = new Size((int)(wid * GraphicsUtils.DpiRatioX), (int)(hei * GraphicsUtils.DpiRatioY));
                helpForm.Show(this);
            }
        }

        /// <summary>
        /// Public entry for showing any page in the help window: it brings the window up, switches
        /// it to the browser (stopping any video), then navigates.
        /// </summary>
        public void Navigate(string url)
        {
            BringHelp();
            SetHelpContent(EPanelContent.Help);
            helpBrowser.Navigate(url);
        }

        /// <summary>
        /// The help window's caption follows the loaded page's title.
        /// </summary>
        private void HelpBrowserTitleChanged(object sender, EventArgs e)
        {
            helpForm.Text = helpBrowser.DocumentTitle;
        }
        #endregion

        /// <summary>
        /// Event handler for when the Help form is closed. Simply hide it to retain position and contents
        /// </summary>
        private void HelpFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes by the user are cancelled and turned into hiding, with the video
            // stopped; closes for any other reason, such as the application exiting, go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                StopPlayer();
                helpForm.Visible = false;
                // ignore the form closing if the "X" is pressed
                e.Cancel = true;
            }
        }

        #region LinkLabel click handlers

        private void BracketedLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The application path is joined with no separator added, so it must already end with
            // one.
            Navigate(String.Format("{0}doc\\BracketedPhotos.html", RegistryAccess.MainApplicationPath));
        }

        private void SinglePhotoLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Navigate(String.Format("{0}doc\\UsingSinglePhoto.html", RegistryAccess.MainApplicationPath));
        }

        private void HowToBracketLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Navigate(String.Format("{0}doc\\CameraSetup.html", RegistryAccess.MainApplicationPath));
        }

        private void LinkManualClick(Object sender, EventArgs e)
        {
            // The manual opens through MiscUtils.OpenUrlInBrowser rather than in the help window.
            MiscUtils.OpenUrlInBrowser(
                String.Format("{0}doc\\Manual_DorveDex42.pdf",
                RegistryAccess.MainApplicationPath)
            );
        }

        /// <summary>
        /// False when the current culture's two-letter code is in foreignLanguages: "fr" gives
        /// false and "en" gives true.
        /// </summary>
        public static bool IsDefaultLanguage
        {
            get { return foreignLanguages.IndexOf(Application.CurrentCulture.TwoLetterISOLanguageName) < 0; }
        }

        private void VideoLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            const String helpVideoUrl = "http://www.videos-host.example/videos/index.php?filter=pme";

            // The video page opens through MiscUtils.OpenUrlInBrowser rather than in the help
            // window's player.
            MiscUtils.OpenUrlInBrowser(helpVideoUrl);
        }

        private void VideoDoubleClick(Object sender, _WMPOCXEvents_DoubleClickEvent e)
        {
            // Toggles full-screen playback in the help window's player.
            videoPlayer.fullScreen = !videoPlayer.fullScreen;
        }

        #endregion LinkLabel click handlers

        #region Buttons

        /// <summary>
        /// Joins the given arrays into one, in order, skipping null ones; fewer than two arrays
        /// throws. {"a","b"}, null and {"c"} give {"a","b","c"}.
        /// </summary>
        private static string[] ConcatStringArray(params string[][] arrays)
        {
            if (arrays == null || arrays.Length < 2)
                throw new Exception("ConcatStringArray: Invalid usage");

            int totalLength = 0;
            foreach (string[] arg in arrays)
                if (arg != null)
                    totalLength += arg.Length;

            string[] result = new string[totalLength];

            int index = 0;
            foreach (string[] arg in arrays)
            {
                int currentStringIndex = 0;
                if (arg != null)
                    foreach (string str in arg)
                        result[index++] = arg[currentStringIndex++];
            }

            return result;
        }

        private void ButtonBrowseClick(object sender, EventArgs e)
        {
            // The first filter combines all the extension groups and is followed by one filter per
            // group, paired by position with filterNames.
            string[] fileTypes =
                ConcatStringArray(PhotomatixConstants.JpegExtensions, PhotomatixConstants.TiffExtensions, PhotomatixConstants.PsdExtensions, PhotomatixConstants.RawExtensions);

            string[][] filters = {
                                     fileTypes, PhotomatixConstants.JpegExtensions, PhotomatixConstants.TiffExtensions, PhotomatixConstants.PsdExtensions, PhotomatixConstants.RawExtensions
                                 };

            string[] filterNames = { LocalText.TextAllImagesExtensionLabel, "JPEG", "TIFF", "PSD", "RAWs" };

            OpenPhotoDialog openPhotoFileDialog = new OpenPhotoDialog("", "", MiscUtils.GetFilterString(filters, filterNames));

            // The dialog starts in the last open directory and is disposed whether or not any
            // files were chosen.
            try
            {
                openPhotoFileDialog.InitialPath = RegistryAccess.LastOpenDirectory;
                if (openPhotoFileDialog.Show(this))
                {
                    PreviewImageFiles(openPhotoFileDialog.FileNames);
                }
            }
            finally
            {
                if (openPhotoFileDialog != null)
                    openPhotoFileDialog.Dispose();
            }
        }

        /// <summary>
        /// Loads images from documents already open in the application behind handler. It requires
        /// a handler and all documents saved, lists by name the open documents whose probable
        /// format is JPG, TIFF, ProphotoTIFF or PNG, and maps the chosen names back to paths. If
        /// the number of paths found differs from the number chosen, nothing is loaded.
        /// </summary>
        void ButtonAddOpenedClick(object sender, EventArgs e)
        {
            if (handler == null)
                return;

            // check that all documents are saved
            if (!handler.CheckAllDocumentsSaved())
            {
                MessageBox.Show("Please first save all documents that are open in Photoshop.");
                return;
            }

            // display a dialog listing all opened documents
            List<AutomationClientHandler.DocumentInfo> openedDocuments = handler.GetOpenedDocuments();
            List<string> openDocNames = new List<string>();
            foreach (AutomationClientHandler.DocumentInfo docInfo in openedDocuments)
            {
                EImageFormatType fileType = PhotoImage.GetProbableFileFormat(docInfo.Path);
                if ((fileType == EImageFormatType.JPG) || (fileType == EImageFormatType.TIFF) ||
                    (fileType == EImageFormatType.ProphotoTIFF) || (fileType == EImageFormatType.PNG))
                    openDocNames.Add(docInfo.Name);
            }
            OpenedImageDialog imageDialog = new OpenedImageDialog();
            try
            {
                imageDialog.AvailableDocuments = openDocNames;
                DialogResult result = imageDialog.ShowDialog();

                // OK'ed a selection of documents : for each selected document name, retrieve the document info and select the file
                if ((result == DialogResult.OK) && (imageDialog.SelectedDocuments.Count > 0))
                {
                    IList<string> selectedDocs = imageDialog.SelectedDocuments;
                    string[] filenames = new string[selectedDocs.Count];
                    int docIndex = 0;
                    // Paths are collected in the order of openedDocuments, not in the order of
                    // selection.
                    foreach (AutomationClientHandler.DocumentInfo docInfo in openedDocuments)
                    {
                        if (selectedDocs.Contains(docInfo.Name))
                            filenames[docIndex++] = docInfo.Path;
                    }
                    if (docIndex != selectedDocs.Count)
                    {
                        MessageBox.Show("Something went wrong matching the opened filenames");
                        return;
                    }

                    // proceed with those files
                    PreviewImageFiles(filenames);
                }
            }
            finally
            {
                if (imageDialog != null)
                    imageDialog.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Tablet mode switches to the touch layout; any other configuration restores the keyboard
        /// layout.
        /// </summary>
        private void OnTouchConfigurationChanged(Object sender, TouchConfigurationEventArgs args)
        {
            if (args.ConfigType == TouchConfigurationType.TabletMode)
            {
                SetUpForTablet();
            }
            else
            {
                SetUpForKeyboard();
            }
        }

        /// <summary>
        /// Sets the {btnNext}'s enabled status to some value and  updates the form accordingly.
        /// </summary>
        /// <remarks>Usefull for forms that cannot proceed to next step</remarks>
        /// <param name='enabled'>True to enable the button, false to disable it</param>
        public void SetNextButtonEnability(bool enabled)
        {
            // Reset is enabled only if it is also visible, so a hidden Reset never becomes enabled
            // here.
            btnNext.Enabled = enabled;
            btnReset.Enabled = enabled && btnReset.Visible;
        }

        /// <summary>
        /// Removes every thumbnail by always removing index 0, since each removal shifts the rest
        /// down. It then shows the start prompts again: through SetPanelContent, with the exposure
        /// view hidden, in the real-estate edition, and directly otherwise.
        /// </summary>
        public void ResetAndStartAgain()
        {
            // Reset all inputs
            int oldImageCount = thumbnails.Count;
            for (int i = 0; i < oldImageCount; ++i)
            {
                RemoveThumbnailImage(0);
            }
            if (LightRegistry.IsRealEstateEdition)
            {
                SetPanelContent();
                lblHtmlExposureInfo.Visible = false;
            }
            else
            {
                // Enable/disable controls/labels
                btnBrowse.Visible = true;
                lblDrag.Visible = true;
                lblFind.Visible = true;
                lblOrFind.Visible = true;
                lblFindBracket.Visible = true;
                lblOrAddOpened.Visible = handler != null;
                btnAddOpened.Visible = handler != null;
            }
        }

        private void ButtonResetClick(object sender, EventArgs e)
        {
            ResetAndStartAgain();
        }

        /// <summary>
        /// Event raised when the <c>Next</c> button is clicked
        /// </summary>
        public event EventHandler ButtonNextClicked;
        /// <summary>
        /// Raises ButtonNextClicked with this form as sender and null event arguments, so handlers
        /// must not read the arguments.
        /// </summary>
        private void FireButtonNextClicked()
        {
            if (ButtonNextClicked != null)
                ButtonNextClicked(this, null);
        }

        /// <summary>
        /// Reset and Next are disabled before the event is raised, so a second click during the
        /// handoff has no effect; SetNextButtonEnability can turn them on again. The position flag
        /// is then cleared, so closing right afterwards saves no position unless the window moves
        /// again.
        /// </summary>
        private void ButtonNextClick(object sender, EventArgs e)
        {
            btnReset.Enabled = false;
            btnNext.Enabled = false;

            PMHdrImageDocument.Instance.Reset();

            FireButtonNextClicked();

            positionNeedsSaving = false;
        }

        private void ButtonPreferencesClick(object sender, EventArgs e)
        {
            // Preferences open modally with the form's icon.
            PreferencesForm prefform = new PreferencesForm(Icon);
            prefform.ShowDialog();
        }

        protected override void OnMove(EventArgs e)
        {
            // Any move marks the position for saving in OnClosing.
            base.OnMove(e);
            positionNeedsSaving = true;
        }
        /// <summary>
        /// Returns the HTML head with a fixed style block, followed by an opening body tag.
        /// </summary>
        private string HtmlStart { get {
            String txtStyle = "body { padding-left: 5px; padding-right: 4px; font-size:17px; font-family: tahoma, verdana, helvetica, arial, sans-serif; } p {"
        + "\tmargin:0; padding-bottom: 10px;"
        + "}  ul {margin:0; padding:0;} "
        + " ul.list li {padding-bottom: 13px; padding-left: 0px; margin-left: 15px; margin-bottom: 0px; list-style-position: outside; list-style-type: circle;} ";
            return String.Format("<head><style type='text/css'> {0} </style></head><body>", txtStyle);
        } }

        /// <summary>
        /// Opens a HTML page containing information about the exposures in the currently selected source images
        /// </summary>
        private void HandleCheckExposureClicked(object sender, EventArgs e) {
            // Analyses the loaded images without the step-two label; an empty result leaves the
            // view as it was.
            string html = analyseSourcePhotos(false);
            if (!String.IsNullOrEmpty(html))
            {
                lblHtmlExposureInfo.DocumentText = html;
                lblHtmlExposureInfo.Visible = true;
                SetPanelContent(); // need to reflect the new visibility/positions
            }
        }

        #endregion

        /// <summary>
        /// Verifies and returns a formatted HTML containing the analyzed checked source photos and their exposures
        /// </summary>
        /// <param name="isGoingToStep2">
        /// Used only for RE - when the user clicks "next" and goes to the second step, then the ',A' label needs to be displayed while this is set to true;
        /// while during simple "check exposures" (no parameter) then this must be set to false as the label is actually intended for the last photo...
        /// </param>
        /// <returns>Double-quote delimited HTML string for the ".DocumentText" property of a WebBrowser</returns>
        public String analyseSourcePhotos(bool isGoingToStep2)
        {
            // Every loaded image is passed in thumbnail order with its checked state, unchecked
            // ones included; BracketedPhotosAnalyzer builds the HTML from them.
            List<CheckablePhoto> analysisSourcePhotos = new List<CheckablePhoto>();
            for (int i = 0; i < nbImages; i++)
            {
                ImageInputElement inputElem = inputElements[i];
                analysisSourcePhotos.Add(new CheckablePhoto(inputElem.CalculationImage, inputElem.CheckedThumbnail.Checked));
            }
            return BracketedPhotosAnalyzer.analyseSourcePhotos(analysisSourcePhotos, isGoingToStep2);
        }

        #region Controls

        /// <summary>
        /// Created in InitPreviewLayout and made visible by PreviewCalculated outside the
        /// real-estate edition.
        /// </summary>
        private DisplayableImageControl previewImage;
        /// <summary>
        /// Exists only after SetUpForRE; BringHelp reads it in the real-estate edition.
        /// </summary>
        private HelpLinksControl pnlHelp;
        private LabelControl lblProgressReport;
        private EmptySpaceItem[] emptySpaces;
        /// <summary>
        /// Help window created in the constructor, holding helpBrowser and videoPlayer.
        /// </summary>
        private DevExpress.XtraEditors.XtraForm helpForm;
        private LabelControl lblRequiresIE;
        private LinkLabel lnkBracketed;
        private LabelControl lblExposureInfo;
        private LabelControl lblNoticeSelectedPhotos;
        private SimpleButton btnNext;
        private PanelControl pnlDragInfo;
        private PanelControl pnlRight;
        private GroupControl pnlPreview;
        private EmptySpaceItem emptyTop;
        private EmptySpaceItem emptyBot;
        private EmptySpaceItem emptyTopPreview;
        private EmptySpaceItem emptyBotPreview;
        private LayoutControlItem itemPreviewImage;
        private LayoutControlItem itemButtonReset;
        private LayoutControlItem itemButtonNext;
        private PictureEdit picHelpBracketed;
        private LinkLabel lnkVideo;
        private PictureEdit picHelpVideo;
        private PictureEdit picHelpSinglePhoto;
        private LinkLabel lnkSinglePhoto;
        private LabelControl lblDrag;
        private LabelControl lblFind;
        private LabelControl lblOrFind;
        private LayoutControlItem itemLabelProgress;
        private PopupMenu mnuHelp;
        private SimpleButton btnBrowse;
        private WebBrowser helpBrowser;
        private AxWindowsMediaPlayer videoPlayer;
        private PictureEdit picHelpUserManual;
        private LinkLabel lnkManual;
        private SimpleButton btnAddOpened;
        private LabelControl lblOrAddOpened;
        private LabelControl lblFindBracket;
        private SimpleButton btnReset;
        private LinkLabel lnkUpgradeOffer;
        private PictureEdit picHelpHowToBracket;
        private LinkLabel lnkHowToBracket;
        private SimpleButton btnCheckExposures;
        private SimpleButton btnPreferences;
        /// <summary>
        /// A WebBrowser despite its label-style name; HandleCheckExposureClicked fills it with the
        /// exposure HTML, and SetPanelContent places the labels around it.
        /// </summary>
        private WebBrowser lblHtmlExposureInfo;

        #endregion
    }
}
