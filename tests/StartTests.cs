/*
 * Runs xUnit checks on startup services: the configuration download and its fallback,
 * minimum-version parsing, switching the locale, plural and missing-key texts, feature
 * preferences, and log filtering. The configuration test sends HttpClient through a loopback proxy
 * started by StartProxy. That proxy records each request line and replies with a fixed XML
 * document. RecordingAppender collects log texts, so the test can run engine frames until the
 * download reports success or failure. The tests touch global state (LogManager, the
 * BuildConfigurationManager singleton, PlayerPrefs, the HTTP_PROXY variable), and several of them
 * reset what they change in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// The body the proxy serves: its minimumversion 54 and customerservice "downloaded" are
        /// what the online case expects, while the offline case expects 55 and an empty endpoint.
        /// </summary>
        private const string DownloadedConfiguration =
            "<configuration><minimumversion>54</minimumversion><killswitch>0</killswitch>" +
            "<endpoints><customerservice>downloaded</customerservice></endpoints></configuration>";

        /// <summary>
        /// Online, the proxy answers, so the downloaded values win and are cached. Offline, nothing
        /// listens on the proxy port, so the download fails and the earlier values remain.
        /// </summary>
        [Theory]
        [InlineData(true, "54", "downloaded")]
        [InlineData(false, "55", "")]
        public void ConfigurationComesFromTheDefaultFileUntilADownloadReplacesIt(bool online, string minimumVersion, string customerService)
        {
            // Removing a cached copy from an earlier run keeps it from supplying values and makes
            // the final File.Exists check depend on this run alone.
            string cached = Application.persistentDataPath + "/assets/configuration.xml";
            if (File.Exists(cached))
            {
                File.Delete(cached);
            }
            List<string> requests = new List<string>();
            // The proxy is set up before Initialize so the manager's request already goes to it.
            TcpListener proxy = StartProxy(online, requests);
            // The appender is registered before the manager starts, so the download outcome
            // message cannot be logged before anyone listens.
            RecordingAppender log = new RecordingAppender();
            LogManager.AddAppender(log);
            GameObject go = new GameObject("ConfigurationEndPointManager");
            ConfigurationEndPointManager manager = go.AddComponent<ConfigurationEndPointManager>();
            try
            {
                manager.Initialize();
                // Each frame sleeps 5 ms to give the background download time. The wait stops on
                // either the success or the failure message, so the offline case ends without
                // running out the bound of 1000.
                Assert.True(EngineLoop.RunFramesUntil(() =>
                {
                    Thread.Sleep(5);
                    return log.Texts.Exists(t => t.StartsWith("Downloaded the configuration") || t.StartsWith("Failed downloading"));
                }, 1000));
            }
            finally
            {
                // Destroy only takes effect at the end of a frame, so one more frame is run to
                // finish tearing down the component.
                UnityEngine.Object.Destroy(go);
                EngineLoop.RunFrame();
                if (proxy != null)
                {
                    proxy.Stop();
                }
            }

            Assert.Equal(online, requests.Exists(r => r.StartsWith("GET http://") && r.Contains("/en-US/")));
            Assert.Equal(minimumVersion, manager.ConfigurationData.minimumversion);
            Assert.Equal(0, manager.ConfigurationData.killswitch);
            // Whichever source supplied the configuration, its minimum version must allow the
            // running version.
            Assert.True(manager.ConfigurationData.MinimumIntVersion <= CurrentVersion.version);
            Assert.Equal(customerService, manager.ConfigurationData.endpoints.customerservice);
            // A cache file exists only after a successful download.
            Assert.Equal(online, File.Exists(cached));
        }

        /// <summary>
        /// A value that is not a number, is null, or does not fit in an int (99999999999 is larger
        /// than 2147483647) gives int.MinValue, so the check "MinimumIntVersion &lt;= version"
        /// passes for every version.
        /// </summary>
        [Theory]
        [InlineData("55", 55)]
        [InlineData("latest", int.MinValue)]
        [InlineData(null, int.MinValue)]
        [InlineData("99999999999", int.MinValue)]
        public void AMinimumVersionThatIsNotANumberLetsEveryVersionRun(string minimumVersion, int expected)
        {
            Assert.Equal(expected, new configuration { minimumversion = minimumVersion }.MinimumIntVersion);
        }

        [Fact]
        public void ChoosingALanguageChangesTheTextsAndIsKept()
        {
            // Instance is shared, and a locale change is stored in PlayerPrefs under "Lang", so
            // the finally block sets en-US again and removes the handler.
            BuildConfigurationManager config = BuildConfigurationManager.Instance;
            ILocalizationHelper announced = null;
            BuildConfigurationManager.LocaleChangedHandler handler = helper => announced = helper;
            config.OnLocaleChanged += handler;
            try
            {
                Assert.Equal(new[] { "en-US", "de" }, config.SupportedLocales);
                Assert.Equal("My programs", config.LocalizationHelper.LocalizedString("TabletStrings.LobbyScreenTitle"));

                // Setting Locale raises OnLocaleChanged with the new helper; the next assert
                // checks that it is the same object now exposed as LocalizationHelper.
                config.Locale = "de";

                Assert.Same(config.LocalizationHelper, announced);
                Assert.Equal("de", PlayerPrefs.GetString("Lang"));
                Assert.Equal("Deutsch", config.GetLanguage("de"));
                Assert.Equal("de-DE", config.CurrentCultureInfo.Name);
                Assert.Equal("Meine Programme", announced.LocalizedString("TabletStrings.LobbyScreenTitle"));
                Assert.Equal("Warten", CurrentLanguage.GetBlockName(BlockDefs.BlockDefs.b_Wait));
                // The extra argument "Robot" fills a placeholder in the translated text.
                Assert.Equal("Hardware: Robot", announced.LocalizedString("TabletStrings.HardwareScreenTitle", "Robot"));
                Assert.Equal("Rot", announced.EnumValueDescription("Identification_Color", "Red"));
                // EnLocalizationHelper stays English whatever the current locale is.
                Assert.Equal("Wait", config.EnLocalizationHelper.BlockDisplayName("Wait"));
            }
            finally
            {
                config.Locale = "en-US";
                config.OnLocaleChanged -= handler;
            }
        }

        /// <summary>
        /// Zero and one both take the singular text, and only 3 takes the plural. The count chooses
        /// the form, and its string fills the number into the text.
        /// </summary>
        [Theory]
        [InlineData(0, "0 program selected")]
        [InlineData(1, "1 program selected")]
        [InlineData(3, "3 programs selected")]
        public void ACountAboveOnePicksThePluralText(int count, string expected)
        {
            ILocalizationHelper en = BuildConfigurationManager.Instance.EnLocalizationHelper;
            Assert.Equal(expected, en.LocalizedStringPluralized("TabletStrings.LobbySelectedProgramTitle", count, count.ToString()));
        }

        [Fact]
        public void AMissingKeyGivesTheMarker()
        {
            ILocalizationHelper en = BuildConfigurationManager.Instance.EnLocalizationHelper;
            // A lookup that fails does not throw. Each kind has its own marker: the key in double
            // angle brackets, "block:" plus the name, or type/value. An overlay hint gives "???".
            Assert.Equal("<<TabletStrings.NoSuchKey>>", en.LocalizedString("TabletStrings.NoSuchKey"));
            Assert.Equal("<<block:NoSuchBlock>>", en.BlockDisplayName("NoSuchBlock"));
            Assert.Equal("<<Identification_Color/Pink>>", en.EnumValueDescription("Identification_Color", "Pink"));
            Assert.Equal("???", en.OverlayStringDescription("NoSuchHint"));
        }

        [Fact]
        public void AFeatureSettingReadButNeverSavedIsNotStored()
        {
            var prefs = new CachingPlayerPrefs();
            // Reading with a default must not write the key, so HasKey stays false afterwards.
            prefs.GetInt("feature.NEVER_SAVED.DAILY", 0);

            Assert.False(prefs.HasKey("feature.NEVER_SAVED.DAILY"));
        }

        [Fact]
        public void LogMessagesPassTheRootLevelAndThenEachAppendersFilter()
        {
            // The file appender lets Info and above through, and the console lets Warn and above
            // through. With RootLevel at Debug, every message reaches both, and each one filters
            // on its own.
            FileLogAppender file = new FileLogAppender { LevelFilter = LogLevel.Info };
            UnityEngineLogAppender console = new UnityEngineLogAppender { LevelFilter = LogLevel.Warn };
            LogManager.AddAppender(file);
            LogManager.AddAppender(console);
            List<LogType> shown = new List<LogType>();
            Application.LogCallback callback = (text, stack, type) => { if (text.Contains("start-test")) shown.Add(type); };
            Application.logMessageReceived += callback;
            LogLevel rootLevel = LogManager.RootLevel;
            ILog logger = LogManager.GetLogger(typeof(StartTests));
            try
            {
                LogManager.RootLevel = LogLevel.Debug;
                // The file length is measured around each message. Debug is below the file filter,
                // so the size must not change, while Info must make the file grow.
                long empty = new FileInfo(file.FilePath).Length;
                logger.Debug("start-test debug");
                Assert.Equal(empty, new FileInfo(file.FilePath).Length);
                logger.Info("start-test info");
                long afterInfo = new FileInfo(file.FilePath).Length;
                Assert.True(afterInfo > empty);
                logger.Warn("start-test warn");
                // Raising the root level to Error drops the next Warn before any appender sees it.
                // So shown should hold Warning for the first warn and then Error and Exception for
                // the error call that carries an exception.
                LogManager.RootLevel = LogLevel.Error;
                logger.Warn("start-test dropped");
                logger.Error("start-test error", new InvalidOperationException("start-test exception"));
            }
            finally
            {
                LogManager.RootLevel = rootLevel;
                Application.logMessageReceived -= callback;
                // This leaves the console appender passing only errors once the test is over.
                console.LevelFilter = LogLevel.Error;
            }
            // The file log is EV3Log.txt in persistentDataPath.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "EV3Log.txt"), Path.GetFullPath(file.FilePath));
            Assert.Equal(new[] { LogType.Warning, LogType.Error, LogType.Exception }, shown);
        }

        /// <summary>
        /// The HTTP proxy that HttpClient uses, on this machine; it answers every request with the
        /// downloaded configuration. Offline (online false) nothing listens there.
        /// </summary>
        private static TcpListener StartProxy(bool online, List<string> requests)
        {
            // A port is chosen only when HTTP_PROXY is unset. Binding port 0 lets the system pick
            // a free loopback port, and the probe is stopped so the proxy can bind that port
            // later.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY")))
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
                probe.Stop();
            }
            // The default proxy may already have been fixed by earlier HttpClient use, so the
            // assert checks that requests really go to a loopback proxy.
            Uri proxyUri = HttpClient.DefaultProxy.GetProxy(new Uri("http://configuration.test/"));
            Assert.True(proxyUri != null && proxyUri.IsLoopback, "HTTP requests must go to a proxy on this machine");
            // Offline, nothing is started, so connecting to the proxy port fails and the download
            // reports failure.
            if (!online)
            {
                return null;
            }
            TcpListener proxy = new TcpListener(IPAddress.Loopback, proxyUri.Port);
            proxy.Start();
            Task.Run(() =>
            {
                try
                {
                    // Connections are served one at a time until proxy.Stop makes AcceptTcpClient
                    // throw; both exception types are caught so the task ends quietly.
                    while (true)
                    {
                        using (TcpClient client = proxy.AcceptTcpClient())
                        using (NetworkStream stream = client.GetStream())
                        {
                            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                            // The first line is the request line, such as a GET with an absolute
                            // URL. It is added under a lock because the test thread reads the list
                            // later.
                            string line = reader.ReadLine();
                            lock (requests)
                            {
                                requests.Add(line);
                            }
                            // The remaining headers are read up to the blank line; a GET is taken
                            // to have no body.
                            while (!string.IsNullOrEmpty(reader.ReadLine()))
                            {
                            }
                            byte[] body = Encoding.UTF8.GetBytes(DownloadedConfiguration);
                            // Content-Length tells the client where the body ends, and Connection:
                            // close matches the socket being closed when the using block ends.
                            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            });
            return proxy;
        }

        /// <summary>
        /// Stores the text of each message Print receives, whatever LevelFilter is set to, and adds
        /// it under a lock on the list.
        /// </summary>
        private class RecordingAppender : ILogAppender
        {
            public readonly List<string> Texts = new List<string>();

            public LogLevel LevelFilter { get; set; }

            public void Print(ILogMessage message)
            {
                lock (Texts)
                {
                    Texts.Add(message.Text);
                }
            }
        }
    }
}
