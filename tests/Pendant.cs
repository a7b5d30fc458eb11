// Runs a test against the example pendant as the example starts it: the controller stand-in from a
// copy of the sample settings, the screens of Screens.xml in a shown window, all on one UI thread.
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
    using Xunit;

    /// <summary>
    /// Each instance wraps one controller and one application built from a settings file. The
    /// static Run creates the instance on the single UI thread, runs the test there and rethrows
    /// any failure on the calling thread.
    /// </summary>
    internal sealed class Pendant
    {
        /// <summary>
        /// Screens.xml, Controller.xml and the internal folder are read from this base directory.
        /// </summary>
        private static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Run adds one action per test to this queue and waits for it, so tests run one after
        /// another on the same UI thread.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Pendant()
        {
            // The thread consumes queued actions for as long as the process lives. It runs in a
            // single-threaded apartment, which Windows Forms needs, and as a background thread so
            // it does not keep the process alive.
            Thread ui = new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        private Pendant(string settings)
        {
            // The view model is one per process, as on the pendant; each test starts a new one.
            typeof(TpuSafetyConfigurationView).Assembly.GetType("DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.SafetyControllerVM")
                .GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Controller = new Controller(settings);
            App = new TpuApplication(Controller, Path.Combine(Here, "Screens.xml"));
        }

        public Controller Controller { get; private set; }

        public TpuApplication App { get; private set; }

        /// <summary>Gets what the stand-ins logged.</summary>
        public StringWriter Log { get; } = new StringWriter();

        /// <summary>
        /// Screen is set by Show, and Shortcut and Control read it, so Show has to be called before
        /// either of them.
        /// </summary>
        public TpuWindowBaseRobot Screen { get; private set; }

        /// <summary>Gets the popup over the screen.</summary>
        public TpuPopupBase Popup
        {
            // The last popup in depth-first control order is taken as the one on top.
            get { return All(App).OfType<TpuPopupBase>().LastOrDefault(); }
        }

        /// <summary>Copies the sample settings and internal disk to a new folder, with the test's changes.</summary>
        public static string Settings(Action<XElement> change = null, string safetyConfiguration = null)
        {
            // Every call gets its own folder, so tests never share settings or disk files.
            string folder = Path.Combine(Path.GetTempPath(), "safety-tests", Guid.NewGuid().ToString("N"));
            string disk = Path.Combine(Here, "internal");
            foreach (string file in Directory.GetFiles(disk, "*", SearchOption.AllDirectories))
            {
                // The file's path relative to the disk folder, found by skipping the folder path
                // and its separator, is kept under the new internal folder.
                string copy = Path.Combine(folder, "internal", file.Substring(disk.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            XDocument settings = XDocument.Load(Path.Combine(Here, "Controller.xml"));
            // The change receives the root element, and a null change leaves the copy as it was.
            change?.Invoke(settings.Root);
            settings.Save(Path.Combine(folder, "Controller.xml"));
            if (safetyConfiguration != null)
            {
                // A given safety configuration replaces the copied sc_cfg.xml before the
                // controller reads it.
                File.WriteAllText(Path.Combine(folder, "internal/options/sc/sc_cfg.xml"), safetyConfiguration);
            }

            return Path.Combine(folder, "Controller.xml");
        }

        /// <summary>Opens the pendant on the settings and runs the test on the UI thread.</summary>
        public static void Run(string settings, Action<Pendant> test)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    TextWriter error = Console.Error;
                    Pendant pendant = null;
                    try
                    {
                        pendant = new Pendant(settings);
                        // The console error stream is redirected into Log for the whole test and
                        // restored in finally, so anything written there during the test can be
                        // asserted on.
                        Console.SetError(pendant.Log);
                        pendant.App.Show();
                        // The 100 ms pump lets the shown window process its first events before
                        // the test starts.
                        pendant.Pump(100);
                        test(pendant);
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        // The finally block closes and disposes the application even when a test
                        // fails, and sets done so the waiting caller is released whether the test
                        // passed or threw.
                        pendant?.App.Close();
                        pendant?.App.Dispose();
                        Console.SetError(error);
                        done.Set();
                    }
                });
                done.Wait();
            }

            // Rethrowing through ExceptionDispatchInfo raises the failure on the test's own thread
            // with its original stack trace, so xUnit reports the failing assertion.
            failure?.Throw();
        }

        public static void Run(Action<Pendant> test)
        {
            Run(Settings(), test);
        }

        /// <summary>Switches to the offered screen of the given type.</summary>
        public T Show<T>()
            where T : TpuWindowBaseRobot
        {
            // Single throws if the application offers no screen of the type, or more than one.
            T screen = App.Screens.OfType<T>().Single();
            App.ShowScreen(screen);
            Screen = screen;
            Pump(100);
            return screen;
        }

        public TpuShortcutBar.TpuShortcut Shortcut(string id)
        {
            return Screen.Menu.GetItem(id);
        }

        public void Press(string shortcut)
        {
            Shortcut(shortcut).PerformClick();
            Pump(50);
        }

        /// <summary>Presses the buttons of the popup, in order.</summary>
        public void Answer(params string[] buttons)
        {
            foreach (string text in buttons)
            {
                TpuPopupBase popup = Popup;
                Assert.NotNull(popup);
                All(popup).OfType<Button>().Single(b => b.Text == text).PerformClick();
                Pump(50);
            }
        }

        public string PopupText()
        {
            return All(Popup).OfType<Label>().First().Text;
        }

        public T Control<T>(string name)
            where T : Control
        {
            // The control is looked up by name among the screen's direct children only, and the
            // cast throws if the type does not match.
            return (T)Screen.Controls[name];
        }

        /// <summary>Processes the window's events until the condition holds.</summary>
        public void Until(Func<bool> condition, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The wait gives up after 5 seconds with a failed assertion that names what was
                // being waited for.
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting until " + what);
                Pump(20);
            }
        }

        public void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The do-while loop processes events at least once, even when 0 ms is passed.
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (watch.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>Gets a pixel of the control as it paints itself.</summary>
        public static Color Pixel(Control control, int x, int y)
        {
            // The whole control is drawn into a bitmap of its own size, so x and y are in control
            // coordinates.
            using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
                return bitmap.GetPixel(x, y);
            }
        }

        /// <summary>Gets the colour in the middle of an image.</summary>
        public static Color Middle(Image image)
        {
            // The image has to be a Bitmap. For a 10 by 10 image, the pixel read is (5, 5).
            return ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
        }

        /// <summary>
        /// Yields every descendant in depth-first pre-order: each child, then that child's own
        /// descendants.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child))
                {
                    yield return grandchild;
                }
            }
        }
    }
}
