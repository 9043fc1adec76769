using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using DevExpress.XtraEditors;
using DorveDex.Controls;
using DorveDex.Misc;
using Photomatix.Misc;

namespace DorveDex
{
    /// <summary>
    /// Joins the program's steps. The input window's Next merges the checked photos at preview
    /// size and opens the preview window (step 2), which is rendered again in the background when
    /// its settings or zoom change. "Next: Finish &amp; Save" processes the photos at full size and
    /// opens the finishing window (step 3). Closing a window brings back the step before it; once
    /// a result is saved, closing the finishing window starts again at an empty step 1.
    /// </summary>
    class WorkflowController
    {
        /// <summary>
        /// Long side of the images the preset thumbnails are rendered from (the preview window's
        /// thumbnail size at 96 dpi).
        /// </summary>
        private const int ThumbnailSide = 116;

        private readonly ImageInputForm inputForm;
        private PreviewForm previewForm;
        private FinishForm finishForm;
        private BackgroundWorker renderWorker;
        private bool renderAgain;
        private bool resultSaved;

        /// <summary>
        /// The checked photos at calculation size, their files, and the calculation size over the
        /// full size.
        /// </summary>
        private PhotoImage[] photos;
        private string[] files;
        private float previewRatio;

        /// <param name="inputForm">The input window (step 1) that creates this controller.</param>
        /// <param name="handler">The link to the image editor's plug-in; null when the program was
        /// not started by the plug-in. The steps after step 1 ask nothing of it.</param>
        public WorkflowController(ImageInputForm inputForm, AutomationClientHandler handler)
        {
            this.inputForm = inputForm;
        }

        /// <summary>
        /// Subscribes to the input window's events. It is called from the window's constructor,
        /// before its controls exist, so it touches none of them.
        /// </summary>
        public void RunController()
        {
            inputForm.ButtonNextClicked += InputFormButtonNextClicked;
        }

        /// <summary>
        /// Merges the checked photos as the input window's preview does, renders the preset
        /// thumbnails and the preview with the first settings, and opens the preview window in
        /// place of the input window (in single-photo mode for one photo).
        /// </summary>
        private void InputFormButtonNextClicked(object sender, EventArgs e)
        {
            ImageInputElement[] elements = Array.FindAll(inputForm.InputElements, el => el.CheckedThumbnail.Checked);
            photos = Array.ConvertAll(elements, el => el.CalculationImage);
            files = Array.ConvertAll(elements, el => el.InputImage.FileName);
            previewRatio = (float)photos[0].Width / elements[0].InputImage.Width;
            bool isSingle = photos.Length == 1;
            resultSaved = false;

            PMHdrImageDocument document = PMHdrImageDocument.Instance;
            document.MergedHdrForPreview = Merge(photos, null, true);
            document.OutputName = Path.Combine(Path.GetDirectoryName(files[0]),
                Path.GetFileNameWithoutExtension(files[0]) + "_" + Constants.ApplicationName);

            previewForm = new PreviewForm(isSingle);
            previewForm.InitLayoutPresetThumbnails();
            BlendingSettings blending = new BlendingSettings(EBlendingType.Normal);
            blending.SetDefault();
            previewForm.SetBlendingSettings(blending, isSingle);
            ToneMappingSettings toneMapping = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            toneMapping.SetDefault();
            previewForm.SetToneMappingSettings(toneMapping);
            previewForm.SetMethod(1);

            // The thumbnails are rendered from thumbnail-sized photos and their merge, uncropped:
            // the window fuses the photos unaligned, so both kinds of thumbnail keep their size.
            PhotoImage[] thumbPhotos = Array.ConvertAll(photos, p => Reduced(p, PhotomatixLib.GetProportionalSize(p.Size, ThumbnailSide)));
            PhotoImage thumbHdr = Merge(thumbPhotos, null, false);
            using (ToneMapper mapper = new ToneMapper(EToneMappingMethod.DetailsEnhancer))
            using (Blender blender = new Blender(EBlendingType.Normal))
            {
                mapper.InputPhotos = new[] { thumbHdr };
                blender.InputPhotos = thumbPhotos;
                blender.PreviewToSourceRatio = (float)thumbPhotos[0].Width / elements[0].InputImage.Width;
                foreach (PhotoProcessor processor in new PhotoProcessor[] { mapper, blender })
                {
                    processor.DisposeInput = false;
                    processor.IsIntegre = false;
                    processor.IsPreview = true;
                    processor.ProcessBGR2RGB = false;
                }
                previewForm.InitPresetThumbnails(mapper, blender, isSingle);
            }
            thumbHdr.Dispose();
            Array.ForEach(thumbPhotos, p => p.Dispose());

            // The window opens as it was last closed (PreviewForm_FormClosing stores it): its size
            // over the minimum (with none stored, its designed size) and its maximised state, both
            // kept outside low-resolution mode, where the thumbnails show; its zoom level, at which
            // the first preview is rendered. It is maximised once shown, as by the user, so that it
            // fits the preview to its new size.
            bool restoreSize = !previewForm.IsInLowResolutionMode;
            int widthDiff = LightRegistry.WidthDiff, heightDiff = LightRegistry.HeightDiff;
            if (restoreSize && widthDiff >= 0 && heightDiff >= 0)
                previewForm.Size = new Size(previewForm.MinimumSize.Width + widthDiff, previewForm.MinimumSize.Height + heightDiff);
            previewForm.ZoomLevel = LightRegistry.PreviewZoom;
            using (PhotoImage preview = RenderPreview(previewForm.CurrentSettings, previewForm.ZoomLevel, true))
                previewForm.SetPreviewImage(preview);

            renderWorker = new BackgroundWorker();
            renderWorker.DoWork += RenderPreviewWork;
            renderWorker.RunWorkerCompleted += RenderPreviewCompleted;
            previewForm.SettingsChanged += PreviewFormChanged;
            previewForm.MethodChanged += PreviewFormChanged;
            previewForm.ZoomLevelChanged += PreviewFormChanged;
            previewForm.ShowPreviewChanged += PreviewFormChanged;
            previewForm.ProcessingNeeded += PreviewFormProcessingNeeded;
            previewForm.FormClosed += PreviewFormClosed;

            inputForm.Hide();
            previewForm.Show();
            if (restoreSize && LightRegistry.PreviewWindowMaximized)
                previewForm.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Step 1 comes back with Next enabled; after a saved result it is emptied for other
        /// photos.
        /// </summary>
        private void PreviewFormClosed(object sender, FormClosedEventArgs e)
        {
            previewForm = null;
            if (resultSaved)
                inputForm.ResetAndStartAgain();
            inputForm.SetNextButtonEnability(true);
            inputForm.Show();
        }

        #region Preview (step 2)

        /// <summary>
        /// Renders the preview again with the window's settings, zoom and choice of original or
        /// preview. While a rendering runs, only the newest request is kept for after it.
        /// </summary>
        private void PreviewFormChanged(object sender, EventArgs e)
        {
            if (renderWorker.IsBusy)
            {
                renderAgain = true;
                return;
            }
            renderWorker.RunWorkerAsync(new object[] { previewForm.CurrentSettings.Clone(), previewForm.ZoomLevel, previewForm.ShowPreview });
        }

        private void RenderPreviewWork(object sender, DoWorkEventArgs e)
        {
            object[] request = (object[])e.Argument;
            e.Result = RenderPreview((SharedProcessingSettings)request[0], (int)request[1], (bool)request[2]);
        }

        /// <summary>
        /// The preview rendered with the settings, or the original, at the zoom level.
        /// </summary>
        private PhotoImage RenderPreview(SharedProcessingSettings settings, int zoom, bool showPreview)
        {
            // The original is the middle exposure.
            PhotoImage image = showPreview ? Render(settings, true, null)
                                           : photos[photos.Length / 2].GetNewRef();
            // Each zoom level doubles or halves the preview.
            if (zoom != 0)
            {
                float factor = (float)Math.Pow(2, zoom);
                PhotoImage zoomed = image.GetResizedImage(new Size(Math.Max(1, (int)(image.Width * factor)), Math.Max(1, (int)(image.Height * factor))));
                image.Dispose();
                image = zoomed;
            }
            return image;
        }

        private void RenderPreviewCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PhotoImage image = e.Error == null ? (PhotoImage)e.Result : null;
            if (previewForm != null)
            {
                // A newer request replaces this image before it is shown.
                if (renderAgain)
                {
                    renderAgain = false;
                    PreviewFormChanged(this, EventArgs.Empty);
                }
                else if (image != null)
                    previewForm.SetPreviewImage(image);
                else
                    MessageBox.Show(String.Format(DynamicText.TextErrorBuildingPreview, e.Error.Message));
                previewForm.SetZoomButtonsEnability(true);
            }
            if (image != null)
                image.Dispose();
        }

        #endregion

        #region Finish and save (step 3)

        /// <summary>
        /// Processes the photos at full size with the window's settings, showing the steps in a
        /// progress window, then opens the finishing window in place of the preview window.
        /// </summary>
        private void PreviewFormProcessingNeeded(object sender, EventArgs e)
        {
            SharedProcessingSettings settings = (SharedProcessingSettings)previewForm.CurrentSettings.Clone();
            previewForm.Enabled = false;

            ProcessProgressControl progress = new ProcessProgressControl();
            XtraForm progressForm = new XtraForm();
            progressForm.Text = Constants.ApplicationName;
            progressForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            progressForm.ControlBox = false;
            progressForm.ShowInTaskbar = false;
            progressForm.StartPosition = FormStartPosition.CenterScreen;
            progressForm.ClientSize = progress.Size;
            progressForm.Controls.Add(progress);
            progressForm.Show(previewForm);

            ProgressNotifier notifier = new ProgressNotifier();
            notifier.NotifyProgress += progress.DisplayProgress;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs args) { args.Result = Process(settings, notifier); };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args)
            {
                worker.Dispose();
                progressForm.Close();
                progressForm.Dispose();
                previewForm.Enabled = true;
                if (args.Error != null)
                {
                    MessageBox.Show(args.Error.Message);
                    return;
                }
                finishForm = new FinishForm((PhotoImage)args.Result, PMHdrImageDocument.Instance.OutputName);
                finishForm.FormClosed += FinishFormClosed;
                previewForm.Hide();
                finishForm.Show();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The full-size result: tone mapping renders the full-size merge (kept for another try
        /// with other settings), fusion the photos themselves.
        /// </summary>
        private PhotoImage Process(SharedProcessingSettings settings, ProgressNotifier notifier)
        {
            PMHdrImageDocument document = PMHdrImageDocument.Instance;
            PhotoImage[] fullPhotos = Array.ConvertAll(files, f => new PhotoImage(f, false));
            try
            {
                if (settings is ToneMappingSettings && document.MergedHdrFullResolution == null)
                    document.MergedHdrFullResolution = Merge(fullPhotos, notifier, true);
                PhotoImage result = Render(settings, false, notifier, document.MergedHdrFullResolution, fullPhotos);
                if (document.FinalImageFullResolution != null)
                    document.FinalImageFullResolution.Dispose();
                document.FinalImageFullResolution = result;
                return result;
            }
            finally
            {
                Array.ForEach(fullPhotos, p => p.Dispose());
            }
        }

        /// <summary>
        /// Step 2 comes back, or after a saved result, step 1 for other photos.
        /// </summary>
        private void FinishFormClosed(object sender, FormClosedEventArgs e)
        {
            resultSaved = finishForm.ResultSaved;
            finishForm = null;
            if (resultSaved)
                previewForm.Close();
            else
                previewForm.Show();
        }

        #endregion

        #region Processing

        /// <summary>
        /// Merges photos to an HDR image as the input window's preview does: several photos are
        /// aligned and, when crop is set, cropped to their common area, and their exposures guessed
        /// when their EXIF has none.
        /// </summary>
        private static PhotoImage Merge(PhotoImage[] inputs, ProgressNotifier notifier, bool crop)
        {
            using (HdrGenerator generator = new HdrGenerator())
            {
                generator.IsIntegre = false;
                generator.DisposeInput = false;
                generator.ResizeInputImagesAfterAlign = false;
                generator.InputPhotos = inputs;
                generator.AlignImages = inputs.Length > 1;
                generator.AlignmentCrop = crop;
                generator.AlignmentType = EAlignmentType.Sharp;
                generator.UseGlobalBuffer = false;
                generator.DisposeBufferOnDisk = false;
                generator.GuessMultipleEV = true;
                generator.ProgressMeter = notifier;
                generator.ExecuteProcess();
                return generator.OutputPhoto;
            }
        }

        /// <summary>
        /// Renders the preview-sized merge and photos.
        /// </summary>
        private PhotoImage Render(SharedProcessingSettings settings, bool isPreview, ProgressNotifier notifier)
        {
            return Render(settings, isPreview, notifier, PMHdrImageDocument.Instance.MergedHdrForPreview, photos);
        }

        /// <summary>
        /// Renders settings: a tone mapping method on the merged HDR image, a fusion method on the
        /// photos (aligned as the merge aligns them). A final result carries the watermark when
        /// PhotoImage.UnregisteredVersion says so.
        /// </summary>
        private PhotoImage Render(SharedProcessingSettings settings, bool isPreview, ProgressNotifier notifier, PhotoImage hdr, PhotoImage[] exposures)
        {
            ToneMappingSettings toneMapping = settings as ToneMappingSettings;
            PhotoProcessor processor;
            if (toneMapping != null)
            {
                ToneMapper mapper = new ToneMapper(toneMapping.Method);
                mapper.ApplySettings(toneMapping);
                mapper.InputPhotos = new[] { hdr };
                processor = mapper;
            }
            else
            {
                BlendingSettings blending = (BlendingSettings)settings;
                Blender blender = new Blender(blending.BlendingType);
                blender.ApplySettings(blending);
                blender.InputPhotos = exposures;
                blender.AlignImages = exposures.Length > 1;
                blender.AlignmentCrop = true;
                blender.AlignmentType = EAlignmentType.Sharp;
                if (isPreview)
                    blender.PreviewToSourceRatio = previewRatio;
                processor = blender;
            }
            using (processor)
            {
                processor.DisposeInput = false;
                processor.ResizeInputImagesAfterAlign = false;
                processor.IsIntegre = false;
                processor.IsPreview = isPreview;
                // The calculation photos hold their samples in BGR order, the full-size merge (loaded
                // from the files) in RGB order: the results come out in BGR order either way.
                processor.ProcessBGR2RGB = !isPreview;
                processor.ProgressMeter = notifier;
                processor.ExecuteProcess();
                return processor.OutputPhoto;
            }
        }

        /// <summary>
        /// A copy of a photo at another size, with its EXIF.
        /// </summary>
        private static PhotoImage Reduced(PhotoImage photo, Size size)
        {
            PhotoImage reduced = photo.GetResizedImage(size);
            reduced.ExifBuffer = photo.ExifBuffer;
            return reduced;
        }

        #endregion
    }
}
