using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixdalin_GPUDewarperAIO_dotNet;
using SmartClient;
using WelriZa.Client;
using static WelriZa.Tests.Harness;

namespace WelriZa.Tests
{
    /// <summary>
    /// Tests that run the client stand-in: each test has its own store folder, and its clients exit at its end.
    /// </summary>
    public abstract class ClientTests : IDisposable
    {
        protected readonly List<string> _said = new List<string>();
        private readonly List<ClientHost> _clients = new List<ClientHost>();
        protected readonly string _store = NewFolder();

        public void Dispose()
        {
            foreach (ClientHost client in _clients.Where(c => c.Definition != null))
            {
                client.Exit();
            }
        }

        protected ClientHost Client(string camera, params string[] more)
        {
            List<string> args = new List<string> { "--store", _store, "--start", "2026-01-01T00:00:00Z" };
            if (camera != null)
            {
                args.AddRange(new[] { "--camera", "Cam=" + camera });
            }
            args.AddRange(more);
            ClientHost client = Start(_said, args.ToArray());
            _clients.Add(client);
            return client;
        }

        protected ClientHost Restart(ClientHost client, string camera, params string[] more)
        {
            client.Exit();
            return Client(camera, more);
        }

        /// <summary>
        /// Turns GPU dewarping off in the options and restarts, as the options page says.
        /// </summary>
        protected ClientHost CpuClient(string camera)
        {
            ClientHost client = Client(camera);
            ((BDewarping_OptionsUserControl)client.OpenOptions()[0]).UseGPU = false;
            client.OptionsOk();
            return Restart(client, camera);
        }

        protected static DSDK_AIO Transform(ClientHost client)
        {
            return Get<DSDK_AIO>(client.ItemControl, "_transform");
        }

        protected static bool Shows(ClientHost client, Func<Bitmap, bool> seen)
        {
            return Pump(() =>
            {
                using (Bitmap image = Printed(client))
                {
                    return seen(image);
                }
            }, 10000);
        }
    }

    /// <summary>
    /// Starts the client stand-in as a user would, with cameras made from fisheye images the test draws, and reads
    /// what the plug-in shows. Colours as in DewarperTests: magenta near the optical axis, red, green, blue, yellow
    /// towards the image's top, right, bottom, left; white outside the circle.
    /// </summary>
    internal static class Harness
    {
        public static readonly Color[] Sectors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A folder of `frames` fisheye frames; frame i has a black mark i + 1 pixels wide in its top-left corner,
        /// outside the circle, so the frames differ.
        /// </summary>
        public static string Fisheye(int frames = 1, int size = 256)
        {
            string folder = NewFolder();
            for (int i = 0; i < frames; i++)
            {
                using (Bitmap b = new Bitmap(size, size))
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    for (int s = 0; s < 4; s++)
                    {
                        using (Brush brush = new SolidBrush(Sectors[s]))
                        {
                            g.FillPie(brush, 0, 0, size, size, 225 + 90 * s, 90);
                        }
                    }
                    g.FillEllipse(Brushes.Magenta, size * 0.4f, size * 0.4f, size * 0.2f, size * 0.2f);
                    g.FillRectangle(Brushes.Black, 0, 0, 1 + i, 1);
                    b.Save(Path.Combine(folder, "frame" + i + ".png"));
                }
            }
            return folder;
        }

        /// <summary>
        /// Starts the client; its messages to the user and modal dialogs are collected instead of waiting for a click.
        /// </summary>
        public static ClientHost Start(List<string> said, params string[] args)
        {
            // A client that closed leaves its plug-in objects to the finalizers; they run before the next start.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ClientHost client = new ClientHost();
            client.ShowMessage = (text, caption) => said.Add(text);
            client.Start(args);
            Pump(() => false, 300);
            return client;
        }

        /// <summary>
        /// Runs the UI loop until the condition holds or the time is up; true if it holds.
        /// </summary>
        public static bool Pump(Func<bool> until, int milliseconds = 8000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return until();
        }

        /// <summary>
        /// Closes every dialog that opens while the action runs (a modal loop keeps the timer going) and returns
        /// their captions; `answer`, if given, answers the dialog instead.
        /// </summary>
        public static List<string> Dialogs(Action action, Action<Form> answer = null)
        {
            List<string> captions = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in new List<Form>(Forms()))
                {
                    if (form.Modal)
                    {
                        captions.Add(form.Text);
                        if (answer != null)
                        {
                            answer(form);
                        }
                        else
                        {
                            form.DialogResult = DialogResult.Cancel;
                        }
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return captions;
        }

        private static IEnumerable<Form> Forms()
        {
            foreach (Form form in Application.OpenForms)
            {
                yield return form;
            }
        }

        /// <summary>
        /// Prints the item through the client and returns the printed view (the page without its title lines).
        /// </summary>
        public static Bitmap Printed(ClientHost client)
        {
            string before = client.LastPrintFile;
            client.Print();
            Pump(() => client.LastPrintFile != before, 3000);
            using (Bitmap page = new Bitmap(client.LastPrintFile))
            {
                return page.Clone(new Rectangle(0, 48, page.Width, page.Height - 48), page.PixelFormat);
            }
        }

        /// <summary>
        /// The colour at a point given in fractions of the image's width and height.
        /// </summary>
        public static Color At(Bitmap image, double fx, double fy)
        {
            return image.GetPixel((int)(fx * (image.Width - 1)), (int)(fy * (image.Height - 1)));
        }

        public static bool Same(Color a, Color b)
        {
            return Math.Abs(a.R - b.R) < 40 && Math.Abs(a.G - b.G) < 40 && Math.Abs(a.B - b.B) < 40;
        }

        /// <summary>
        /// A private field or property of the plug-in, read as the client cannot: for what it only shows on screen.
        /// </summary>
        public static T Get<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>
        /// Calls a non-public method of a control, such as OnMouseDown, as a mouse event would.
        /// </summary>
        public static void Call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
    }
}
