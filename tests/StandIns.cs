using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Stubs;
using TFT.Key;
using TFT.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TFT.Tests
{
    /// <summary>
    /// Starts the stand-ins once, points the program at them and closes each message box the
    /// program shows, keeping its text in Shown. Every test starts with no key file.
    /// </summary>
    public abstract class StandIns
    {
        /// <summary>
        /// Owns the windows a test opens, as the program's main thread does. It is made first,
        /// because Mono posts every window's awaited continuations to the first thread that did.
        /// </summary>
        public static readonly Control Ui = StartUi();
        /// <summary>
        /// The file KeySave writes and CheckKey reads, as the key tests show.
        /// </summary>
        public const string KeyFile = "dataKey.encryptFile";
        /// <summary>
        /// One free port serves the local server for the whole run.
        /// </summary>
        public static readonly string Url = "http://127.0.0.1:" + FreePort();
        public static readonly ConcurrentQueue<string> Shown = new ConcurrentQueue<string>();

        static StandIns()
        {
            // The update check reads these tags; the tests treat 1.1.0 as the newest.
            File.WriteAllLines("releases.txt", new[] { "1.0.0 http://127.0.0.1/releases/tag/1.0.0", "1.1.0 http://127.0.0.1/releases/tag/1.1.0" });
            StubServer.Start(new Uri(Url).Port, "releases.txt");
            GetKey.WORLD_TIME_URL = Url + "/api/timezone/Etc/UTC";
            GetKey.MEGAURL = Url + "/api?api=";
            UpdateSoftwareServices.GITHUB_REPO = Url + "/repos/owner/TFT/releases/latest";
            // Background, so it never keeps the test process alive.
            new Thread(CloseMessageBoxes) { IsBackground = true }.Start();
        }

        protected StandIns()
        {
            // Every test starts with no key file and an empty Shown.
            File.Delete(KeyFile);
            while (Shown.TryDequeue(out _)) { }
        }

        static Control StartUi()
        {
            Control ui = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                ui = new Control();
                // Creating the handle lets other threads Invoke on this control.
                ui.CreateControl();
                new WindowsFormsSynchronizationContext();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Ui must be set before the static initializer returns.
            ready.Wait();
            return ui;
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose; the port is released again, so nothing listens on it
            // afterwards.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Up to 300 polls of 100 ms, about 30 seconds, then one final check.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        static void CloseMessageBoxes()
        {
            var closed = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(50);
                Form[] forms;
                // OpenForms may change while it is copied; the next round retries.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                // The closed set keeps a box that is still closing from being recorded twice.
                foreach (Form box in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && closed.Add(f)))
                {
                    Shown.Enqueue((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    box.BeginInvoke(new Action(box.Close));
                }
            }
        }
    }
}
