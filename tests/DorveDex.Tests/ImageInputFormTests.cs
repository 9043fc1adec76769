using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using AldeFen;
using DorveDex.Controls;
using DorveDex.Misc;
using Photomatix.Controls;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    [CollectionDefinition("ImageInputForm", DisableParallelization = true)]
    public class ImageInputFormCollection
    {
    }

    /// <summary>
    /// The input window (step 1), started as the program starts it (Program.CreateMainWindow, then
    /// shown), on bracketed JPEGs made here. It runs on one STA thread; the dialogs it opens are
    /// answered by a timer on that thread, the trial window at start is closed by it.
    /// </summary>
    [Collection("ImageInputForm")]
    public class ImageInputFormTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dd-input-tests", Guid.NewGuid().ToString("N"));
        private readonly string oldPosition = LightRegistry.WindowPosition;
        private readonly bool oldSelectSingle = LightRegistry.SelectSingleThumbnail;
        private readonly string oldOpenDirectory = RegistryAccess.LastOpenDirectory;

        public ImageInputFormTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            LightRegistry.WindowPosition = oldPosition;
            LightRegistry.SelectSingleThumbnail = oldSelectSingle;
            RegistryAccess.LastOpenDirectory = oldOpenDirectory;
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void Start_ShowsTheTrialWindow()
        {
            OnUi(() =>
            {
                using (var s = new Session())
                    Assert.True(s.TrialShown);
            });
        }

        [Fact]
        public void CommandLine_ThreePhotos_ShowsThemCheckedWithTheirMergedPreview()
        {
            string[] photos = Photos("a", "b", "c");
            OnUi(() =>
            {
                using (var s = new Session(photos))
                {
                    s.WaitIdle();
                    Assert.Equal(3, s.Thumbnails.Count);
                    Assert.All(s.Thumbnails, t => Assert.True(t.Checked));
                    Assert.True(s.Preview.Visible);
                    // The alignment crops a pixel or so.
                    Assert.InRange(s.Preview.Photo.Width, Width - 8, Width);
                    Assert.InRange(s.Preview.Photo.Height, Height - 8, Height);
                    // The sky is clipped in the middle and bright shots: its detail in the preview
                    // comes from the dark shot, merged in.
                    Assert.True(SkyDetail(s.Preview.Photo) > 20);
                }
            });
        }

        [Fact]
        public void CheckExposures_PhotosSmallerThanTheCalculationSize_ShowsTheReport()
        {
            string[] photos = Photos("a", "b", "c");
            OnUi(() =>
            {
                using (var s = new Session(photos))
                {
                    s.WaitIdle();
                    Call(s.Form, "HandleCheckExposureClicked", null, EventArgs.Empty);
                    Assert.True(PreviewFormTests.Get<WebBrowser>(s.Form, "lblHtmlExposureInfo").Visible);
                }
            });
        }

        [Fact]
        public void CommandLine_ATextFileAmongThePhotos_IsReportedAndSkipped()
        {
            string text = Path.Combine(folder, "notes.txt");
            File.WriteAllText(text, "not a photo");
            string[] photos = Photos("a", "b");
            OnUi(() =>
            {
                using (var s = new Session(photos[0], text, photos[1]))
                {
                    s.WaitIdle();
                    Assert.Contains(s.Messages, m => m.Contains(text));
                    Assert.Equal(2, s.Thumbnails.Count);
                }
            });
        }

        [Fact]
        public void Drop_Photos_AddsThemWithTheirPreview()
        {
            string[] photos = Photos("a", "b");
            OnUi(() =>
            {
                using (var s = new Session())
                {
                    var data = new DataObject(DataFormats.FileDrop, photos);
                    Call(s.Find<Control>("pnlPreview"), "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    s.WaitIdle();
                    Assert.Equal(2, s.Thumbnails.Count);
                    Assert.True(s.Preview.Visible);
                }
            });
        }

        [Fact]
        public void Browse_ChoosingTwoPhotos_AddsThem()
        {
            string[] photos = Photos("a", "b");
            // The dialog opens in the last folder photos came from: an empty one here.
            RegistryAccess.LastOpenDirectory = Directory.CreateDirectory(Path.Combine(folder, "empty")).FullName;
            OnUi(() =>
            {
                using (var s = new Session())
                {
                    // The file dialog's name box takes several quoted names.
                    s.Click("btnBrowse", AnswerFileDialog(string.Join(" ", photos.Select(p => "\"" + p + "\"")), "Open"));
                    s.WaitIdle();
                    Assert.Equal(2, s.Thumbnails.Count);
                    Assert.Equal(folder, RegistryAccess.LastOpenDirectory.TrimEnd(Path.DirectorySeparatorChar));
                }
            });
        }

        [Fact]
        public void Uncheck_APhoto_ComputesThePreviewAgainWithoutIt()
        {
            string[] photos = Photos("a", "b", "c");
            OnUi(() =>
            {
                using (var s = new Session(photos))
                {
                    s.WaitIdle();
                    Assert.True(SkyDetail(s.Preview.Photo) > 20);

                    // Without the dark shot, the sky is clipped in both photos left.
                    s.Thumbnails[0].Checked = false;
                    s.WaitIdle();

                    Assert.Equal(2, s.Form.NumberOfCheckedImages);
                    Assert.True(s.Preview.Visible);
                    Assert.True(SkyDetail(s.Preview.Photo) < 5);
                }
            });
        }

        [Fact]
        public void Reset_AfterLoading_EmptiesTheWindow()
        {
            string[] photos = Photos("a", "b");
            OnUi(() =>
            {
                using (var s = new Session(photos))
                {
                    s.WaitIdle();
                    s.Find<Button>("btnReset").PerformClick();

                    Assert.Empty(s.Thumbnails);
                    Assert.False(s.Preview.Visible);
                    Assert.True(s.Find<Button>("btnBrowse").Visible);
                }
            });
        }

        [Fact]
        public void Preferences_LonePhotoNotSelected_LoadsALonePhotoUnchecked()
        {
            string[] photos = Photos("b");
            OnUi(() =>
            {
                using (var s = new Session())
                {
                    s.Click("btnPreferences", dialog =>
                    {
                        if (dialog.GetType().Name != "PreferencesForm") return false;
                        ((CheckBox)FindIn(dialog, c => c is CheckBox && c.Text == "Select a photo that is loaded alone")).Checked = false;
                        ((Button)FindIn(dialog, c => c is Button && c.Text == "OK")).PerformClick();
                        return true;
                    });
                    var data = new DataObject(DataFormats.FileDrop, photos);
                    Call(s.Find<Control>("pnlPreview"), "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    s.WaitIdle();

                    Assert.False(LightRegistry.SelectSingleThumbnail);
                    Assert.False(s.Thumbnails.Single().Checked);
                    Assert.False(s.Preview.Visible);
                }
            });
        }

        [Fact]
        public void HelpLink_Bracketed_OpensTheHelpWindowOnAPageBesideTheProgram()
        {
            OnUi(() =>
            {
                using (var s = new Session())
                {
                    var pages = NavigationRecorder.Attach(PreviewFormTests.Get<WebBrowser>(s.Form, "helpBrowser"));
                    var link = s.Find<LinkLabel>("lnkBracketed");
                    Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));

                    Form help = Application.OpenForms.Cast<Form>().Single(f => f != s.Form && f.Visible);
                    Assert.True(FindIn(help, c => c is WebBrowser).Visible);
                    string page = Assert.Single(pages).Replace('\\', Path.DirectorySeparatorChar);
                    Assert.Equal(Path.Combine(RegistryAccess.MainApplicationPath, "doc", "BracketedPhotos.html"), page);
                    Assert.True(File.Exists(page));
                }
            });
        }

        /// <summary>
        /// Keeps the addresses a WebBrowser is sent to: Mono's WebBrowser has no engine here and drops
        /// them, so its engine object is wrapped and every call but the navigation's is passed on.
        /// </summary>
        private class NavigationRecorder : RealProxy
        {
            private readonly object target;
            private readonly List<string> pages;

            private NavigationRecorder(Type type, object target, List<string> pages) : base(type)
            {
                this.target = target;
                this.pages = pages;
            }

            public static List<string> Attach(WebBrowser browser)
            {
                var pages = new List<string>();
                FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
                host.SetValue(browser, new NavigationRecorder(host.FieldType, host.GetValue(browser), pages).GetTransparentProxy());
                return pages;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                object result = method.Invoke(target, call.Args);
                if (method.Name == "get_Navigation")
                    result = new NavigationRecorder(method.ReturnType, result, pages).GetTransparentProxy();
                else if (method.Name == "Go" && call.ArgCount == 1 && call.Args[0] is string)
                    pages.Add((string)call.Args[0]);
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void WindowPosition_IsKeptForTheNextStart()
        {
            OnUi(() =>
            {
                using (var s = new Session())
                    s.Form.Location = new Point(123, 145);
                using (var s = new Session())
                    Assert.Equal(new Point(123, 145), s.Form.Location);
            });
        }

        [Fact]
        public void Plugin_AddOpenedDocuments_LoadsTheEditorsDocuments()
        {
            string[] photos = Photos("a", "b");
            string host = Path.Combine(Path.GetDirectoryName(typeof(ImageInputFormTests).Assembly.Location), "ImageEditorHost.exe");
            var start = new ProcessStartInfo(host, string.Join(" ", photos.Select(p => "\"" + p + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process editor = Process.Start(start))
            {
                try
                {
                    string port = editor.StandardOutput.ReadLine().Split(' ')[1];
                    OnUi(() =>
                    {
                        using (var s = new Session(AutomationClientHandler.HostSwitch, port))
                        {
                            s.Click("btnAddOpened", dialog =>
                            {
                                if (!(dialog is OpenedImageDialog)) return false;
                                var list = (ListBox)FindIn(dialog, c => c is ListBox);
                                for (int i = 0; i < list.Items.Count; i++)
                                    list.SetSelected(i, true);
                                ((Button)FindIn(dialog, c => c is Button && c.Text == "OK")).PerformClick();
                                return true;
                            });
                            s.WaitIdle();
                            Assert.Equal(2, s.Thumbnails.Count);
                        }
                    });
                    Assert.StartsWith("REGISTER ", editor.StandardOutput.ReadLine());
                }
                finally
                {
                    editor.Kill();
                    editor.WaitForExit();
                }
            }
        }

        #region Photos

        /// <summary>
        /// How much the green of a row of the sky varies across the photo.
        /// </summary>
        internal static int SkyDetail(PhotoImage photo)
        {
            int min = 255, max = 0;
            for (int x = 0; x < photo.Width; x++)
            {
                int g = photo.GetPixel(x, 10).G;
                min = Math.Min(min, g);
                max = Math.Max(max, g);
            }
            return max - min;
        }

        private const int Width = 240, Height = 160;

        /// <summary>
        /// JPEGs of one scene, a bright sky over dark ground, both with stripes, shot at 1/4, 1 and
        /// 4 times the middle exposure (names a, b, c), in the test's folder: only the dark shot
        /// keeps the sky's stripes.
        /// </summary>
        internal string[] Photos(params string[] names)
        {
            return Photos(new Size(Width, Height), names);
        }

        /// <summary>
        /// The same photos at another size.
        /// </summary>
        internal string[] Photos(Size size, params string[] names)
        {
            return names.Select(name =>
            {
                double exposure = name == "a" ? 0.25 : name == "b" ? 1 : 4;
                string file = Path.Combine(folder, name + ".jpg");
                using (var bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb))
                {
                    for (int y = 0; y < size.Height; y++)
                        for (int x = 0; x < size.Width; x++)
                        {
                            double light = (y < size.Height / 3 ? 3.0 : 0.15) * (0.7 + 0.3 * Math.Sin(x / 12.0));
                            int v = (int)Math.Min(255, 255 * Math.Pow(light * exposure, 1 / 2.2));
                            bmp.SetPixel(x, y, Color.FromArgb(v, v * 9 / 10, v * 8 / 10));
                        }
                    bmp.Save(file, ImageFormat.Jpeg);
                }
                return file;
            }).ToArray();
        }

        #endregion

        #region The window on its thread

        /// <summary>
        /// The input window as the program starts it, and a timer that answers the dialogs it
        /// opens: the trial window and message boxes are closed (their texts kept), the others go
        /// to the handler that a Click names.
        /// </summary>
        internal sealed class Session : IDisposable
        {
            public readonly ImageInputForm Form;
            public bool TrialShown;
            public readonly List<string> Messages = new List<string>();
            private Func<Form, bool> answer;
            private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

            public Session(params string[] args)
            {
                timer.Tick += AnswerDialogs;
                timer.Start();
                Form = Program.CreateMainWindow(args);
                Form.Show();
            }

            private void AnswerDialogs(object sender, EventArgs e)
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (dialog == Form || !dialog.Visible)
                        continue;
                    if (dialog.GetType().Name == "TrialForm")
                    {
                        TrialShown = true;
                        dialog.Close();
                    }
                    else if (dialog.GetType().Name == "MessageBoxForm")
                    {
                        // Mono's message box keeps its text in this field.
                        Messages.Add((string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
                        dialog.Close();
                    }
                    else if (answer != null && answer(dialog))
                        answer = null;
                }
            }

            /// <summary>
            /// Clicks the named button, as the user does, and answers the dialog it opens with
            /// the handler (true once answered); returns when it is answered.
            /// </summary>
            public void Click(string button, Func<Form, bool> handler)
            {
                Click(Find<Button>(button), handler);
            }

            /// <summary>
            /// Clicks a button of any window as the named one is clicked.
            /// </summary>
            public void Click(Control b, Func<Form, bool> handler)
            {
                answer = handler;
                // Raised as a mouse click raises it (PerformClick skips a button that takes no
                // focus), and posted, so that the dialog's own loop runs the timer.
                Form.BeginInvoke((MethodInvoker)(() => Call(b, "OnClick", EventArgs.Empty)));
                Wait(() => answer == null);
            }

            /// <summary>
            /// Waits for the window's workers (loading, preview): Reset is enabled again when
            /// they are done.
            /// </summary>
            public void WaitIdle()
            {
                Application.DoEvents();
                Wait(() => Find<Button>("btnReset").Enabled);
            }

            public List<CheckedImage> Thumbnails
            {
                get { return All(Form).OfType<CheckedImage>().Where(t => t.Parent != null).ToList(); }
            }

            public DisplayableImageControl Preview
            {
                get { return All(Form).OfType<DisplayableImageControl>().Single(); }
            }

            public T Find<T>(string name) where T : Control
            {
                return All(Form).OfType<T>().Single(c => c.Name == name);
            }

            public void Dispose()
            {
                timer.Dispose();
                Form.Close();
                Form.Dispose();
            }
        }

        internal static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        internal static Control FindIn(Control parent, Func<Control, bool> match)
        {
            return All(parent).First(match);
        }

        /// <summary>
        /// A handler for Click that answers a file dialog with a name (or several, quoted) and
        /// its button. Mono's file dialog lists the folder on another thread, and hangs when its
        /// button is clicked before it is done: it is answered after a second.
        /// </summary>
        internal static Func<Form, bool> AnswerFileDialog(string names, string button)
        {
            int ticks = 0;
            return dialog =>
            {
                if (dialog.GetType().Name != "DialogForm" || ++ticks < 20) return false;
                var name = (ComboBox)FindIn(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = names;
                ((Button)FindIn(dialog, c => c is Button && c.Text == button)).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// Calls a method of the target or of a class it derives from, found by its name and its
        /// number of parameters (so that a ref parameter, as WndProc's, is found too).
        /// </summary>
        internal static void Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null)
                {
                    m.Invoke(target, args);
                    return;
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds (at most a minute).
        /// </summary>
        internal static void Wait(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The input window didn't get there in a minute.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        private static Thread uiThread;

        /// <summary>
        /// Runs the test's body on the tests' STA thread, where the windows live, and hands back
        /// its failure.
        /// </summary>
        internal static void OnUi(Action body)
        {
            lock (uiWork)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(() => { foreach (Action a in uiWork.GetConsumingEnumerable()) a(); });
                    uiThread.IsBackground = true;
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                }
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        #endregion
    }
}
