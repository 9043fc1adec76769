/*
 * Drives the program's three steps end to end on bracketed photos made by the ImageInputFormTests
 * fixture. Each test starts a Session through Run, clicks Next to get the preview window, and
 * often clicks "Next: Finish & Save" to get the finishing window. It then acts on controls and
 * fields looked up by their private names with the statically imported Get and Call helpers.
 * Background work is awaited by polling: previews through the workflow's renderWorker, processing
 * by waiting for a FinishForm to open. The LightRegistry settings the windows write are recorded
 * per test instance and put back in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Utils;
using DevExpress.XtraEditors;
using DorveDex.Controls;
using DorveDex.Misc;
using Microsoft.Win32;
using Photomatix.Controls;
using Xunit;
using Session = DorveDex.Tests.ImageInputFormTests.Session;
using static DorveDex.Tests.ImageInputFormTests;
using static DorveDex.Tests.PreviewFormTests;

namespace DorveDex.Tests
{
    /// <summary>
    /// The steps as the program joins them: the input window started on bracketed JPEGs made
    /// here, its Next, the preview window it opens, "Next: Finish &amp; Save", the finishing
    /// window, each driven through its own controls.
    /// </summary>
    [Collection("ImageInputForm")]
    public class WorkflowTests : IDisposable
    {
        /// <summary>Larger than the input window's calculation size (480 x 320).</summary>
        private static readonly Size Large = new Size(600, 400);

        /// <summary>
        /// Supplies the photo files through Photos(...); it is disposed only after the settings
        /// below are restored.
        /// </summary>
        private readonly ImageInputFormTests input = new ImageInputFormTests();
        /// <summary>
        /// A new GUID per instance gives each test its own folder, so saved files and the helper
        /// script of one test never meet another's.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dd-workflow-tests", Guid.NewGuid().ToString("N"));
        // What the windows store when used, put back after each test.
        private readonly int oldWidthDiff = LightRegistry.WidthDiff, oldHeightDiff = LightRegistry.HeightDiff, oldZoom = LightRegistry.PreviewZoom;
        /// <summary>
        /// Recorded when the instance is built, before the constructor changes any of these values.
        /// </summary>
        private readonly int oldSaveSize = LightRegistry.SaveSizeIndex;
        private readonly bool oldMaximized = LightRegistry.PreviewWindowMaximized, oldFixedRatio = LightRegistry.CropRatioIsFixed;

        public WorkflowTests()
        {
            // Save writes into this folder, so it must exist before any test saves.
            Directory.CreateDirectory(folder);
            // Index 0 is the resize choice the size checks rely on; only the half-size test picks
            // index 1 itself.
            LightRegistry.SaveSizeIndex = 0;
            // A free frame keeps a drawn 300 x 200 frame at 300 x 200; the fixed-ratio crop test
            // turns the ratio on itself.
            LightRegistry.CropRatioIsFixed = false;
            // Step 2 opens at the zoom and maximised state it was closed with.
            LightRegistry.PreviewZoom = 0;
            LightRegistry.PreviewWindowMaximized = false;
        }

        /// <summary>
        /// Restores every recorded setting before disposing the fixture and removing the folder.
        /// </summary>
        public void Dispose()
        {
            LightRegistry.WidthDiff = oldWidthDiff;
            LightRegistry.HeightDiff = oldHeightDiff;
            LightRegistry.PreviewZoom = oldZoom;
            LightRegistry.PreviewWindowMaximized = oldMaximized;
            LightRegistry.SaveSizeIndex = oldSaveSize;
            LightRegistry.CropRatioIsFixed = oldFixedRatio;
            input.Dispose();
            // A failed delete raising IOException leaves the folder behind rather than failing the
            // test.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void Next_ThreeCheckedPhotos_OpensThePreviewOfTheirMergeInPlaceOfStep1()
        {
            // Photos "a", "b" and "c" all start checked, so Next merges three shots.
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);

                // Next hides step 1 rather than closing it.
                Assert.False(s.Form.Visible);
                Assert.True(preview.Visible);
                Assert.Equal("Natural", Get<CheckButton>(preview, "btnNatural").Text);
                // The merge: the sky keeps the stripes only the dark shot holds.
                PhotoImage shown = View(preview).Photo;
                // The single photo keeps a width of 240 (see the next test), so the merged result
                // is allowed up to 8 pixels less.
                Assert.InRange(shown.Width, 232, 240);
                Assert.True(SkyDetail(shown) > 20);
                // Thumbnails of every preset, the fusion ones (box 4) from the photos.
                var boxes = Get<List<PictureEdit>>(preview, "thumbBoxes");
                Assert.Equal(37, boxes.Count);
                // The pixel strings of box 0 and box 4 must differ, so box 4 is not a copy of box
                // 0.
                Assert.NotEqual(Pixels((Bitmap)boxes[0].Image), Pixels((Bitmap)boxes[4].Image));
            });
        }

        [Fact]
        public void OneCheckedPhoto_TakesTheSinglePhotoPathToASavedResult()
        {
            Run(input.Photos("a", "b", "c"), s =>
            {
                // Unchecking "a" and then "c" leaves only the middle photo. WaitIdle after each
                // change lets the input window settle before the next one.
                s.Thumbnails[0].Checked = false;
                s.WaitIdle();
                s.Thumbnails[2].Checked = false;
                s.WaitIdle();
                PreviewForm preview = Next(s);
                // With one photo, the preset button reads the enhanced text instead of "Natural".
                Assert.Equal(DynamicText.TextEnhanced, Get<CheckButton>(preview, "btnNatural").Text);
                Assert.True(View(preview).Visible);

                FinishForm finish = Finish(preview);
                string file = Save(s, finish, "single.jpg");

                // 240 x 160 is the size of a photo from the default Photos overload, saved
                // unresized at index 0.
                using (var saved = new Bitmap(file))
                    Assert.Equal(new Size(240, 160), saved.Size);
            });
        }

        [Fact]
        public void Next_OpensStep2AtItsDesignedSize_ThenAtTheSizeAndZoomItWasClosedWith()
        {
            // A new account: no size stored.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // Passing false makes a missing value no error, so this works whether or not a
                // size was stored before.
                key.DeleteValue("PreviewWidthDiff", false);
                key.DeleteValue("PreviewHeightDiff", false);
            }
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);
                // Its designed client size (1070 x 800), which its layout may widen.
                Assert.Equal(800, preview.ClientSize.Height);
                Assert.True(preview.ClientSize.Width >= 1070);
                // Grown by 30 x 20 so that the stored size differs from the designed one.
                Size closed = new Size(preview.Width + 30, preview.Height + 20);
                preview.Size = closed;
                preview.ZoomLevel = -1;
                // Lets the render started by the zoom change finish before the window closes.
                WaitRendered(s);
                preview.Close();

                // A second preview window is opened, and it must take the size and zoom the first
                // one was closed with.
                preview = Next(s);

                Assert.Equal(closed, preview.Size);
                Assert.Equal(-1, preview.ZoomLevel);
            });
        }

        [Fact]
        public void PresetThenSlider_RenderThePreviewInTheBackground_TheNewestSettingsWin()
        {
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);
                string first = Shown(preview);

                Get<CheckButton>(preview, "btnGrunge").PerformClick();
                // Not rendered yet: the window is free meanwhile.
                Assert.Equal(first, Shown(preview));
                // Changed while the Grunge render may still be running; the shown result must be
                // the one with this newer value.
                Get<SliderItem>(preview, "itemStrengthDE").SliderControl.Value = 20;
                WaitRendered(s);
                string last = Shown(preview);
                Assert.NotEqual(first, last);

                // The original (the middle shot) and back: the preview of the same settings.
                CheckEdit showPreview = Get<CheckEdit>(preview, "chkShowPreview");
                showPreview.Checked = false;
                WaitRendered(s);
                // With the preview off, the window shows the middle shot's calculation image
                // unprocessed.
                using (Bitmap middle = s.Form.InputElements[1].CalculationImage.GetAsBitmap())
                    Assert.Equal(Pixels(middle), Shown(preview));
                showPreview.Checked = true;
                WaitRendered(s);
                Assert.Equal(last, Shown(preview));
            });
        }

        [Fact]
        public void ZoomIn_RendersThePreviewAtTwiceItsSize()
        {
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);
                int width = View(preview).Photo.Width;

                // OnClick is called directly on the PictureEdit button.
                Call(Get<PictureEdit>(preview, "btnZoomIn"), "OnClick", EventArgs.Empty);
                WaitRendered(s);

                Assert.Equal(1, preview.ZoomLevel);
                // Zoom level 1 renders at twice the width shown at level 0.
                Assert.Equal(2 * width, View(preview).Photo.Width);
                Assert.True(Get<bool>(preview, "zoomInEnabled") && Get<bool>(preview, "zoomOutEnabled"));
            });
        }

        [Theory]
        [InlineData("btnDefault", false)]
        [InlineData("btnNatural", true)]
        public void FinishAndSave_ProcessesThePhotosAtFullSizeShowingTheSteps_ThenOpensTheFinishingWindow(string presetButton, bool fusion)
        {
            // Large (600 x 400) exceeds the 480 x 320 calculation size, so full-size processing
            // gives a bigger result than the preview.
            Run(input.Photos(Large, "a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);
                Get<CheckButton>(preview, presetButton).PerformClick();
                WaitRendered(s);
                var headlines = new HashSet<string>();

                FinishForm finish = Finish(preview, headlines);

                // The default preset shows the tone-mapping headline, while Natural shows the
                // fusing headline.
                Assert.Contains(fusion ? DynamicText.TextFusingImages : DynamicText.TextToneMapping, headlines);
                Assert.False(preview.Visible);
                PhotoImage result = Current(finish);
                // Processing may trim up to 8 pixels from the 600-pixel width.
                Assert.InRange(result.Width, Large.Width - 8, Large.Width);
                Assert.Equal(16, result.BitsPerSample);
                Assert.True(ToneMapperTests.HasWatermark(result));
                // Its colours: the scene is warmer than it is blue.
                Assert.True(TestImages.Sample(result, 300, 300, 0) > TestImages.Sample(result, 300, 300, 2));
                // Shown reduced to 8 bits a sample.
                Assert.Equal(result.Size, Get<DisplayableImageControl>(finish, "view").Photo.Size);
            });
        }

        [Fact]
        public void Crop_AFrameDrawnAtTheOriginalRatio_CropsTheResultToItAndMarksIt()
        {
            Run(input.Photos(Large, "a", "b", "c"), s =>
            {
                // The preview is left at its default preset.
                FinishForm finish = Finish(Next(s));
                PhotoImage before = Current(finish);
                ToolsPanel tools = Get<ToolsPanel>(finish, "tools");
                Get<SimpleButton>(tools, "btnShowCrop").PerformClick();
                CropOptionsPanel crop = Get<CropOptionsPanel>(tools, "pnlCrop");
                Get<CheckEdit>(crop, "chkFixedRatio").Checked = true;

                // Drawn 60 wide and 170 high: the ratio keeps it 60 wide and makes it 40 high.
                var view = Get<DisplayableImageControl>(finish, "view");
                // The press at (20, 30) and the drag to (80, 200) draw a 60 x 170 frame. Against
                // the 600 x 400 original (3:2), 60 wide gives 60 x 2 / 3 = 40 high.
                Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 30, 0));
                Call(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 80, 200, 0));
                Get<SimpleButton>(crop, "btnApply").PerformClick();

                PhotoImage cropped = Current(finish);
                Assert.Equal(new Size(60, 40), cropped.Size);
                Assert.Equal(cropped.Size, view.Photo.Size);
                // The pixel at (21, 31) of the result must become (1, 1) of the crop, one pixel in
                // from the frame's corner at (20, 30), for each of the three channels.
                for (int c = 0; c < 3; c++)
                    Assert.Equal(TestImages.Sample(before, 21, 31, c), TestImages.Sample(cropped, 1, 1, c));
                Assert.True(ToneMapperTests.HasWatermark(cropped));
                // The crop is undoable, so its undo button shows.
                Assert.True(Get<SimpleButton>(tools, "btnUndoCrop").Visible);
            });
        }

        [Fact]
        public void Straighten_ThenUndo_TurnsTheShownResultAndBringsItBack()
        {
            Run(input.Photos(Large, "a", "b", "c"), s =>
            {
                FinishForm finish = Finish(Next(s));
                PhotoImage before = Current(finish);
                var view = Get<DisplayableImageControl>(finish, "view");
                string shown = Pixels(view.Photo.GetAsBitmap());

                Get<SimpleButton>(finish, "btnStraighten").PerformClick();
                StraightenPanel straighten = Get<StraightenPanel>(finish, "straighten");
                // A value of 30 is the 3-degree turn checked below.
                Get<SliderItem>(straighten, "itemRotation").SliderControl.Value = 30;
                // The view shows the turn before Apply.
                Assert.NotEqual(shown, Pixels(view.Photo.GetAsBitmap()));
                Get<SimpleButton>(straighten, "btnApply").PerformClick();

                // Turned 3 degrees and cut to the largest rectangle of its shape inside.
                PhotoImage turned = Current(finish);
                // Cutting the turned 600-wide result down to a rectangle leaves it narrower,
                // between 500 and 590.
                Assert.InRange(turned.Width, 500, 590);
                Assert.True(ToneMapperTests.HasWatermark(turned));
                ToolsPanel tools = Get<ToolsPanel>(finish, "tools");
                // The same undo button that undoes a crop also undoes the straightening.
                Call(Get<SimpleButton>(tools, "btnUndoCrop"), "OnClick", EventArgs.Empty);

                // Undo returns to the very object that was current before, not to an equal image.
                Assert.Same(before, Current(finish));
                Assert.Equal(shown, Pixels(view.Photo.GetAsBitmap()));
                Assert.False(Get<SimpleButton>(tools, "btnUndoCrop").Visible);
            });
        }

        [Fact]
        public void Save_CroppedResult_WritesAJpegAndA16BitTiffThatCarryTheMark()
        {
            Run(input.Photos(Large, "a", "b", "c"), s =>
            {
                FinishForm finish = Finish(Next(s));
                ToolsPanel tools = Get<ToolsPanel>(finish, "tools");
                Get<SimpleButton>(tools, "btnShowCrop").PerformClick();
                var view = Get<DisplayableImageControl>(finish, "view");
                // The drag from (100, 100) to (400, 300) frames 300 x 200. The ratio is free, so
                // the frame keeps that size.
                Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
                Call(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 400, 300, 0));
                Get<SimpleButton>(Get<CropOptionsPanel>(tools, "pnlCrop"), "btnApply").PerformClick();

                // The same result is saved twice, once under a .jpg name and once under a .tif
                // name.
                string jpeg = Save(s, finish, "result.jpg");
                string tiff = Save(s, finish, "result.tif");

                using (var saved = new PhotoImage(tiff))
                using (var savedJpeg = new PhotoImage(jpeg))
                {
                    Assert.Equal(new Size(300, 200), saved.Size);
                    Assert.Equal(16, saved.BitsPerSample);
                    Assert.True(ToneMapperTests.HasWatermark(saved));
                    // The JPEG holds the same picture, mark included.
                    Assert.Equal(saved.Size, savedJpeg.Size);
                    // Mean absolute difference of channel 1 over all 300 x 200 = 60000 pixels. Up
                    // to 3 allows for JPEG loss, while a missing mark or a different picture would
                    // exceed it.
                    double diff = 0;
                    for (int y = 0; y < 200; y++)
                        for (int x = 0; x < 300; x++)
                            diff += Math.Abs(TestImages.Sample(saved, x, y, 1) - TestImages.Sample(savedJpeg, x, y, 1));
                    Assert.InRange(diff / (300 * 200), 0, 3);
                }
                // Saving sets ResultSaved, which decides what closing the finishing window does.
                Assert.True(finish.ResultSaved);
            });
        }

        [Fact]
        public void Save_ResizedToHalf_WritesTheResultAtHalfItsSize()
        {
            Run(input.Photos(Large, "a", "b", "c"), s =>
            {
                FinishForm finish = Finish(Next(s));
                Size size = Current(finish).Size;
                // Index 1 halves the saved size; a 597-wide result, for example, would save 298
                // wide under integer division.
                Get<ComboBoxEdit>(Get<ToolsPanel>(finish, "tools"), "cbxResizeImage").SelectedIndex = 1;

                using (var saved = new Bitmap(Save(s, finish, "half.jpg")))
                    Assert.Equal(new Size(size.Width / 2, size.Height / 2), saved.Size);
            });
        }

        [Fact]
        public void OpenWith_AfterSaving_HandsTheSavedFileToTheChosenProgram()
        {
            string program = Path.Combine(folder, "viewer.sh");
            string received = Path.Combine(folder, "received.txt");
            // A shell script that writes its first argument into received.txt stands in for the
            // chosen program. It and the chmod call need a system with /bin/sh.
            File.WriteAllText(program, "#!/bin/sh\necho \"$1\" > \"" + received + "\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            Run(input.Photos("a", "b", "c"), s =>
            {
                FinishForm finish = Finish(Next(s));
                string file = Save(s, finish, "open.jpg");

                // The export dialog is answered with the script's path and its "Open" button.
                s.Click(Get<SimpleButton>(finish, "btnExport"), AnswerFileDialog(program, "Open"));

                // The script runs as its own process, so the test waits until it has written a
                // non-empty file.
                Wait(() => File.Exists(received) && new FileInfo(received).Length > 0);
                // Trim drops the newline that echo adds.
                Assert.Equal(file, File.ReadAllText(received).Trim());
            });
        }

        [Fact]
        public void PreviewClosed_BringsBackStep1WithItsPhotosAndNext()
        {
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);

                // Closing step 2 while nothing is processed returns to step 1 with its photos
                // kept.
                preview.Close();

                Assert.True(s.Form.Visible);
                Assert.Equal(3, s.Thumbnails.Count);
                Assert.True(s.Find<Button>("btnNext").Enabled);
            });
        }

        [Fact]
        public void FinishingWindowClosed_BringsBackStep2_OrOnceSavedAnEmptyStep1()
        {
            Run(input.Photos("a", "b", "c"), s =>
            {
                PreviewForm preview = Next(s);
                // Closing an unsaved finishing window brings step 2 back, visible and enabled
                // again.
                Finish(preview).Close();
                Assert.True(preview.Visible && preview.Enabled);

                FinishForm finish = Finish(preview);
                Save(s, finish, "done.jpg");
                // Once saved, closing the finishing window also disposes the preview and empties
                // step 1.
                finish.Close();

                Assert.True(preview.IsDisposed);
                Assert.True(s.Form.Visible);
                Assert.Empty(s.Thumbnails);
                Assert.True(s.Find<Button>("btnNext").Enabled);
            });
        }

        #region Steps

        /// <summary>
        /// Starts the program on the photos and runs the test once the input window is ready;
        /// the windows of the later steps are closed after it.
        /// </summary>
        private static void Run(string[] photos, Action<Session> test)
        {
            // The whole session, including its cleanup, runs inside OnUi.
            OnUi(() =>
            {
                using (var s = new Session(photos))
                {
                    try
                    {
                        s.WaitIdle();
                        test(s);
                        // A test also fails if any message was collected during it.
                        Assert.Empty(s.Messages);
                    }
                    finally
                    {
                        // Finishing windows are closed first, because closing one brings step 2
                        // back; the previews are closed after that. ToArray copies the list
                        // because closing changes Application.OpenForms.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is FinishForm).ToArray())
                            f.Close();
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is PreviewForm).ToArray())
                            f.Close();
                    }
                }
            });
        }

        /// <summary>The input window's Next, clicked; the preview window it opens.</summary>
        private static PreviewForm Next(Session s)
        {
            // OnClick is called directly on the Next button.
            Call(s.Find<Button>("btnNext"), "OnClick", EventArgs.Empty);
            // Single fails if no preview window is open or more than one is, so a previous preview
            // must be closed before Next is clicked again.
            return Application.OpenForms.OfType<PreviewForm>().Single();
        }

        /// <summary>Waits for the preview the window asked for last.</summary>
        private static void WaitRendered(Session s)
        {
            // The render worker belongs to the input window's workflow object. Polling until it is
            // not busy covers any render that has already been started.
            var worker = Get<BackgroundWorker>(Get<object>(s.Form, "workflow"), "renderWorker");
            Wait(() => !worker.IsBusy);
        }

        private static ScrollableDisplayableImageControl View(PreviewForm preview)
        {
            return Get<ScrollableDisplayableImageControl>(preview, "previewImage");
        }

        private static string Shown(PreviewForm preview)
        {
            // The bitmap is disposed once its pixels are turned into the comparison string.
            using (Bitmap shown = View(preview).Photo.GetAsBitmap())
                return Pixels(shown);
        }

        /// <summary>
        /// "Next: Finish &amp; Save", clicked; the finishing window it opens once the photos are
        /// processed. The headlines the progress window shows meanwhile go to headlines.
        /// </summary>
        private static FinishForm Finish(PreviewForm preview, HashSet<string> headlines = null)
        {
            // Processing starts on the click. The Wait below polls until a finishing window opens.
            Get<SimpleButton>(preview, "btnProcess").PerformClick();
            Wait(() =>
            {
                // On each poll, the progress label of every visible window is recorded, so only
                // headlines shown at polling times are collected.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible))
                    foreach (ProcessProgressControl progress in f.Controls.OfType<ProcessProgressControl>())
                        if (headlines != null) headlines.Add(Get<LabelControl>(progress, "lblProgress").Text);
                return Application.OpenForms.OfType<FinishForm>().Any();
            });
            return Application.OpenForms.OfType<FinishForm>().Single();
        }

        private static PhotoImage Current(FinishForm finish)
        {
            // The current step of the undo stack holds the image that crop, straighten and undo
            // replace.
            return Get<UndoRedoStack>(finish, "steps").CurrentAction.StepImage;
        }

        /// <summary>Save, clicked, answered with a file of the test's folder; the file.</summary>
        private string Save(Session s, FinishForm finish, string name)
        {
            // Saved inside the test's own folder, so Dispose removes it.
            string file = Path.Combine(folder, name);
            // The save dialog is answered with this path and its "Save" button.
            s.Click(Get<SimpleButton>(finish, "btnSave"), AnswerFileDialog(file, "Save"));
            // Checked right after Click returns, so the save must have written the file by then.
            Assert.True(File.Exists(file));
            return file;
        }

        #endregion
    }
}
