using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Android.App;
using LodeRunner;
using LodeRunner.Managers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreezeRunner.Tests
{
    /// <summary>
    /// Starts the app once, through the stand-in host and Activity1, on a display of 1920x1080, with
    /// no saved progress. The game exits after its first frame; its thread then runs the tests'
    /// steps, since the graphics device belongs to it.
    /// </summary>
    static class App
    {
        public const float Scale = 1.5f;
        static readonly BlockingCollection<Action> Steps = new BlockingCollection<Action>();
        static readonly MethodInfo UpdateMethod = typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo DrawMethod = typeof(Game1).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        /// <summary>
        /// The request lines that reached the web proxy, a listener on 127.0.0.1. A tunnel to
        /// HOST:443 is answered over TLS as that host, and its request line is kept after
        /// "HOST:443 ".
        /// </summary>
        public static readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

        /// <summary>The screen that the app showed when it started.</summary>
        public static BaseScreen StartScreen;

        static App()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            var certificate = new CertificateRequest("CN=scores.example", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            // The app's HTTPS requests trust this test's own certificate alone.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => cert.GetCertHashString() == certificate.GetCertHashString();
            new Thread(() =>
            {
                while (true)
                    using (var client = proxy.AcceptTcpClient())
                    {
                        Stream stream = client.GetStream();
                        var reader = new StreamReader(stream);
                        string line = reader.ReadLine(), tunnel = "";
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        if (line.StartsWith("CONNECT "))
                        {
                            stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                            var tls = new SslStream(stream);
                            tls.AuthenticateAsServer(certificate);
                            stream = tls;
                            reader = new StreamReader(tls);
                            tunnel = line.Split(' ')[1] + " ";
                            line = reader.ReadLine();
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        }
                        Requests.Add(tunnel + line);
                        stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        stream.Flush();
                    }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("ANDROID_DISPLAY_SIZE", "1920x1080");
            // No user at the console: an activity that the app starts finishes at once.
            Console.SetIn(TextReader.Null);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("LevelsInfo.xml"))
                    store.DeleteFile("LevelsInfo.xml");
            var started = new ManualResetEventSlim();
            new Thread(() =>
            {
                new Thread(() =>
                {
                    while (!started.IsSet)
                    {
                        Game1.Instance?.Exit();
                        Thread.Sleep(50);
                    }
                }).Start();
                ActivityHost.Run(typeof(Activity1).Assembly);
                started.Set();
                StartScreen = Field<BaseScreen>(Game1.Instance, "_currentScreen");
                foreach (var step in Steps.GetConsumingEnumerable())
                    step();
            }) { IsBackground = true }.Start();
            started.Wait();
        }

        public static GameTime Frame
        {
            get { return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(33)); }
        }

        /// <summary>Runs the action on the game's thread.</summary>
        public static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Steps.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Runs Game1's Update (and Draw) for this many frames of 33 ms.</summary>
        public static void Frames(int count, bool draw = false)
        {
            for (int i = 0; i < count; i++)
            {
                UpdateMethod.Invoke(Game1.Instance, new object[] { Frame });
                if (draw)
                    DrawMethod.Invoke(Game1.Instance, new object[] { Frame });
            }
        }

        /// <summary>What the action draws into a black render target of this size, row by row.</summary>
        public static Color[] Render(int width, int height, Action draw)
        {
            var device = Game1.Instance.GraphicsDevice;
            var pixels = new Color[width * height];
            using (var target = new RenderTarget2D(device, width, height))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                draw();
                device.SetRenderTarget(null);
                target.GetData(pixels);
            }
            return pixels;
        }

        /// <summary>A finger at the layout point (x, y), as the touchscreen reports it.</summary>
        public static void Touch(TouchLocationState state, float x, float y)
        {
            AddEvent.Invoke(null, new object[] { 1, state, new Vector2(x, y) * Scale });
        }

        public static void Tap(float x, float y)
        {
            Touch(TouchLocationState.Pressed, x, y);
            Frames(1);
            Touch(TouchLocationState.Released, x, y);
            Frames(1);
        }

        /// <summary>What the action printed, as the device's log.</summary>
        public static string Output(Action action)
        {
            var old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }

        /// <summary>A fresh game of the level, on the game screen, playing.</summary>
        public static void Play(int level)
        {
            GameManager.Instance = new GameManager();
            LevelManager.Instance.CurrentLevelNo = level;
            LevelManager.Instance.LoadLevel();
            Game1.Instance.ImmediateChange(ScreensEnum.GameScreen);
            GameScreen.Instance.CurrentState = GameScreenEnum.playing;
        }

        /// <summary>Level 1 with no enemies, the runner placed at the tile (col, row).</summary>
        public static void PlayAlone(int col, int row)
        {
            Play(1);
            EnemyManager.Instance.Reset();
            PlayerManager.Instance.StartPosition = new Vector2(col * 60, row * 60);
        }

        public static void Menu()
        {
            Game1.Instance.ImmediateChange(ScreensEnum.MainMenu);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        public static T Field<T>(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .GetValue(target is Type ? null : target);
        }
    }
}
