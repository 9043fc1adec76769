using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Utils;
using DevExpress.XtraEditors;
using DorveDex.Controls;
using DorveDex.Misc;
using Photomatix.Controls;
using Photomatix.Misc;

namespace DorveDex
{
    /// <summary>
    /// Step 3, the finishing window: the processed result beside the tools panel. It crops the
    /// result to a frame drawn with the mouse, straightens it, undoes either (UndoRedoStack),
    /// saves it as a JPEG or a 16-bit TIFF at the size the tools panel asks, and hands the saved
    /// file to another program. Each step keeps the watermark that PhotoImage.UnregisteredVersion
    /// asks for.
    /// </summary>
    public class FinishForm : XtraForm
    {
        private const int ToolsWidth = 250;
        private const int Gap = 12;

        private readonly UndoRedoStack steps;
        private readonly ToolsPanel tools = new ToolsPanel();
        private readonly SimpleButton btnStraighten;
        private readonly StraightenPanel straighten;
        private readonly SimpleButton btnSave;
        private readonly SimpleButton btnExport;
        private readonly DisplayableImageControl view = new DisplayableImageControl();
        private readonly SaveFileDialog saveDialog = new SaveFileDialog();
        private readonly OpenFileDialog programDialog = new OpenFileDialog();

        /// <summary>
        /// The current step reduced to fit the image area, and its full size over the shown size.
        /// </summary>
        private PhotoImage shown;
        private float scale;

        private bool cropping;
        private Point cropStart;
        private Rectangle cropFrame;
        private int vertical, horizontal;
        private float rotation;
        private string savedFile;

        /// <param name="result">The processed result; the window takes a reference of its own.</param>
        /// <param name="outputName">Path and name, without extension, offered for saving.</param>
        public FinishForm(PhotoImage result, string outputName)
        {
            Text = "Step 3: Finish & Save";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Constants.BackColorStep2LeftPanel;
            ClientSize = new Size(ToolsWidth + Constants.DefaultPreviewSize.Width + 2 * Gap, Constants.DefaultPreviewSize.Height + 2 * Gap);

            steps = new UndoRedoStack(result.GetNewRef());

            tools.Location = Point.Empty;
            tools.EventStartCrop += StartCrop;
            tools.EventApplyCrop += ApplyCrop;
            tools.EventCancelCrop += CancelCrop;
            tools.EventCropRatioChanged += CropRatioChanged;
            tools.EventUndoCrop += Undo;
            Controls.Add(tools);

            // The tools panel holds a straighten panel in the real estate edition only; the other
            // editions get one below it, opened by a button of its own.
            if (LightRegistry.IsRealEstateEdition)
            {
                tools.StraightenOptionsChanged += StraightenOptionsChanged;
                tools.ApplyButtonClick += ApplyStraighten;
                tools.CancelButtonClick += CancelStraighten;
            }
            else
            {
                btnStraighten = AddButton("Straighten", tools.Bottom + 6, StartStraighten);
                straighten = new StraightenPanel();
                straighten.Location = new Point(0, btnStraighten.Bottom + 6);
                straighten.StraightenOptionsChanged += StraightenOptionsChanged;
                straighten.ApplyButtonClick += ApplyStraighten;
                straighten.CancelButtonClick += CancelStraighten;
                Controls.Add(straighten);
            }

            btnSave = AddButton("Save...", ClientSize.Height - 2 * 34, SaveClick);
            btnExport = AddButton("Open With...", ClientSize.Height - 34, ExportClick);
            btnExport.Enabled = false;

            view.BackColor = Constants.BackColorStep2MiddlePanel;
            view.Paint += ViewPaint;
            view.MouseDown += ViewMouseDown;
            view.MouseMove += ViewMouseMove;
            Controls.Add(view);

            saveDialog.Filter = "JPEG (*.jpg)|*.jpg|TIFF 16-bit (*.tif)|*.tif";
            saveDialog.InitialDirectory = Path.GetDirectoryName(outputName);
            saveDialog.FileName = Path.GetFileName(outputName);
            programDialog.Filter = "Programs (*.exe)|*.exe|All files (*.*)|*.*";

            ShowStep();
        }

        /// <summary>
        /// Whether the result was saved at least once.
        /// </summary>
        public bool ResultSaved { get; private set; }

        private SimpleButton AddButton(string text, int top, EventHandler click)
        {
            SimpleButton button = new SimpleButton();
            button.Text = text;
            button.Appearance.ForeColor = Constants.ForeColorStep2LeftPanel;
            button.Bounds = new Rectangle(16, top, 218, 28);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Shows the current step fitted to the image area, and gives its size to the resize
        /// choices and the crop ratio.
        /// </summary>
        private void ShowStep()
        {
            PhotoImage current = steps.CurrentAction.StepImage;
            Size area = Constants.DefaultPreviewSize;
            float fit = Math.Min(1f, Math.Min((float)area.Width / current.Width, (float)area.Height / current.Height));
            Size size = new Size(Math.Max(1, (int)(current.Width * fit)), Math.Max(1, (int)(current.Height * fit)));
            if (shown != null)
                shown.Dispose();
            // Shown at 8 bits a sample. The reduction and the resize each make a buffer of their
            // own, so the copy starts on a reference to the step's buffer.
            shown = Copy(current, PBuffer.GetNewRef(current.ImageBuffer), current.Size);
            if (shown.BitsPerSample == 16)
                shown.ReduceBitDepth();
            if (size != current.Size)
                shown.Resize(size);
            scale = (float)current.Width / shown.Width;
            ShowImage(shown);
            tools.FormatTextForSize(current.Size);
            tools.SetUndoEnability(steps.CanUndo);
        }

        /// <summary>
        /// Shows an image in the middle of the image area, at its own size.
        /// </summary>
        private void ShowImage(PhotoImage image)
        {
            Size area = Constants.DefaultPreviewSize;
            view.Bounds = new Rectangle(ToolsWidth + Gap + (area.Width - image.Width) / 2, Gap + (area.Height - image.Height) / 2, image.Width, image.Height);
            view.SetPhotoImageCopy(image);
        }

        /// <summary>
        /// Makes a photo the current step, after the steps undone before it.
        /// </summary>
        private void AddStep(string undoText, PhotoImage photo)
        {
            steps.AddAction(new UndoRedoStack.UndoRedoObject(undoText, photo));
            ShowStep();
        }

        private void Undo(object sender, EventArgs e)
        {
            steps.Undo();
            ShowStep();
        }

        /// <summary>
        /// A photo with the metadata of another and a buffer of its own.
        /// </summary>
        private static PhotoImage Copy(PhotoImage source, PBuffer buffer, Size size)
        {
            PhotoImage copy = new PhotoImage(source);
            copy.ImageBuffer = buffer;
            copy.Size = size;
            copy.ExifBuffer = source.ExifBuffer;
            copy.IccProfile = source.IccProfile;
            copy.ProfileLen = source.ProfileLen;
            return copy;
        }

        #region Crop

        /// <summary>
        /// The frame starts round the whole image (at the ratio asked for).
        /// </summary>
        private void StartCrop(object sender, EventArgs e)
        {
            cropping = true;
            tools.SetResizeVisibility(false);
            tools.SetUndoEnability(false);
            if (btnStraighten != null)
                btnStraighten.Enabled = false;
            cropFrame = Frame(Point.Empty, new Point(view.Width, view.Height));
            view.Invalidate();
        }

        private void CropRatioChanged(object sender, EventArgs e)
        {
            cropFrame = Frame(cropFrame.Location, new Point(cropFrame.Right, cropFrame.Bottom));
            view.Invalidate();
        }

        /// <summary>
        /// Crops the full-size step to the frame and marks the cropped result again.
        /// </summary>
        private void ApplyCrop(object sender, EventArgs e)
        {
            PhotoImage current = steps.CurrentAction.StepImage;
            Rectangle rect = new Rectangle((int)(cropFrame.X * scale), (int)(cropFrame.Y * scale),
                                           Math.Max(1, (int)(cropFrame.Width * scale)), Math.Max(1, (int)(cropFrame.Height * scale)));
            rect.Intersect(new Rectangle(Point.Empty, current.Size));
            PhotoImage cropped = Copy(current, InteropWrapper.GetCroppedImage(current, rect), rect.Size);
            cropped.Qwertyuiop();
            EndCrop();
            AddStep("Crop", cropped);
        }

        private void CancelCrop(object sender, EventArgs e)
        {
            EndCrop();
            tools.SetUndoEnability(steps.CanUndo);
        }

        private void EndCrop()
        {
            cropping = false;
            tools.ResetCrop();
            tools.SetResizeVisibility(true);
            if (btnStraighten != null)
                btnStraighten.Enabled = true;
            view.Invalidate();
        }

        /// <summary>
        /// The frame from one corner towards another, inside the image, at the crop ratio (height
        /// over width) when one is asked.
        /// </summary>
        private Rectangle Frame(Point from, Point to)
        {
            to = new Point(Math.Max(0, Math.Min(view.Width, to.X)), Math.Max(0, Math.Min(view.Height, to.Y)));
            int width = Math.Abs(to.X - from.X), height = Math.Abs(to.Y - from.Y);
            float ratio = tools.CropRatio;
            if (ratio > 0)
            {
                if (height > width * ratio)
                    height = (int)Math.Round(width * ratio);
                else
                    width = (int)Math.Round(height / ratio);
            }
            return new Rectangle(to.X < from.X ? from.X - width : from.X, to.Y < from.Y ? from.Y - height : from.Y, width, height);
        }

        private void ViewMouseDown(object sender, MouseEventArgs e)
        {
            cropStart = e.Location;
        }

        private void ViewMouseMove(object sender, MouseEventArgs e)
        {
            if (!cropping || e.Button != MouseButtons.Left)
                return;
            Rectangle frame = Frame(cropStart, e.Location);
            if (frame.Width > 0 && frame.Height > 0)
            {
                cropFrame = frame;
                view.Invalidate();
            }
        }

        /// <summary>
        /// While cropping, the image outside the frame is shaded.
        /// </summary>
        private void ViewPaint(object sender, PaintEventArgs e)
        {
            if (!cropping)
                return;
            using (Brush shade = new SolidBrush(Color.FromArgb(140, Color.Black)))
            {
                e.Graphics.FillRectangle(shade, 0, 0, view.Width, cropFrame.Top);
                e.Graphics.FillRectangle(shade, 0, cropFrame.Bottom, view.Width, view.Height - cropFrame.Bottom);
                e.Graphics.FillRectangle(shade, 0, cropFrame.Top, cropFrame.Left, cropFrame.Height);
                e.Graphics.FillRectangle(shade, cropFrame.Right, cropFrame.Top, view.Width - cropFrame.Right, cropFrame.Height);
            }
            e.Graphics.DrawRectangle(Pens.White, cropFrame.X, cropFrame.Y, cropFrame.Width - 1, cropFrame.Height - 1);
        }

        #endregion

        #region Straighten

        private void StartStraighten(object sender, EventArgs e)
        {
            btnStraighten.Enabled = false;
            tools.Enabled = false;
            straighten.Expand();
        }

        /// <summary>
        /// Shows the shown image straightened. The rotation comes in tenths of a degree.
        /// </summary>
        private void StraightenOptionsChanged(int vertical, int horizontal, float rotation)
        {
            this.vertical = vertical;
            this.horizontal = horizontal;
            this.rotation = rotation / 10f;
            using (PhotoImage preview = Straightened(shown, true))
                ShowImage(preview);
        }

        private void ApplyStraighten(object sender, EventArgs e)
        {
            AddStep("Straighten", Straightened(steps.CurrentAction.StepImage, false));
            EndStraighten();
        }

        private void CancelStraighten(object sender, EventArgs e)
        {
            EndStraighten();
        }

        /// <summary>
        /// The sliders go back to zero, which shows the current step again.
        /// </summary>
        private void EndStraighten()
        {
            if (straighten == null)
                return;
            straighten.Reset();
            tools.Enabled = true;
            btnStraighten.Enabled = true;
        }

        /// <summary>
        /// A copy of a photo straightened with the panel's values (a final one marked again).
        /// </summary>
        private PhotoImage Straightened(PhotoImage source, bool isPreview)
        {
            PhotoImage photo = Copy(source, source.GetImageBufferCopy(), source.Size);
            if (vertical == 0 && horizontal == 0 && rotation == 0)
                return photo;
            using (PostProcessor post = new PostProcessor())
            {
                post.CurrentSettings.SetDefault();
                post.CurrentSettings.VerticalPerspective = vertical;
                post.CurrentSettings.HorizontalPerspective = horizontal;
                post.CurrentSettings.Rotation = rotation;
                post.RedoWatermark = PhotoImage.UnregisteredVersion(EProductType.Application);
                post.InputPhoto = photo;
                post.IsPreview = isPreview;
                post.DisposeInput = false;
                post.DisposeOutput = false;
                post.ExecuteProcess();
            }
            return photo;
        }

        #endregion

        #region Save and export

        /// <summary>
        /// Saves the current step, resized as the tools panel asks, as a 16-bit TIFF when the name
        /// ends in .tif or .tiff, otherwise as a JPEG.
        /// </summary>
        private void SaveClick(object sender, EventArgs e)
        {
            if (saveDialog.ShowDialog(this) != DialogResult.OK)
                return;
            PhotoImage current = steps.CurrentAction.StepImage;
            Size size = tools.SizeToResizeTo;
            // The resize makes a buffer of its own; the step's buffer is only read.
            PhotoImage photo = size.IsEmpty ? current.GetNewRef() : Copy(current, PBuffer.GetNewRef(current.ImageBuffer), current.Size);
            try
            {
                if (!size.IsEmpty)
                {
                    photo.Resize(size);
                    photo.Qwertyuiop();
                }
                photo.FileName = saveDialog.FileName;
                string extension = Path.GetExtension(saveDialog.FileName).ToLowerInvariant();
                bool saved = extension == ".tif" || extension == ".tiff" ? photo.SaveAsTiff() : photo.SaveAsJpeg();
                if (!saved)
                {
                    MessageBox.Show(String.Format("The result could not be saved as {0}.", saveDialog.FileName));
                    return;
                }
            }
            finally
            {
                photo.Dispose();
            }
            savedFile = saveDialog.FileName;
            ResultSaved = true;
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Hands the saved file to a program the user picks.
        /// </summary>
        private void ExportClick(object sender, EventArgs e)
        {
            if (programDialog.ShowDialog(this) != DialogResult.OK)
                return;
            string error = PhotoUtils.ExportToExternalProgram(programDialog.FileName, savedFile);
            if (error != null)
                MessageBox.Show(error);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                steps.Dispose();
                if (shown != null)
                    shown.Dispose();
                saveDialog.Dispose();
                programDialog.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
