using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.Net;
using Android.OS;
using LMS.Droid.Services;
using LMS.Interfaces;
using LMS.Models.Exceptions;
using Xunit;

namespace LMS.Tests
{
    /// <summary>Rules of the Android project's own services. They use HOME and the stand-in's connection: one at a time with the app tests.</summary>
    [Collection("App")]
    public class AndroidTests : IDisposable
    {
        /// <summary>
        /// The test home for this one test; its Path is where the file service's Documents folder
        /// is expected to appear.
        /// </summary>
        readonly TestHome _home = new TestHome();

        public AndroidTests()
        {
            Process.EndInPlace();
        }

        public void Dispose()
        {
            Process.EndInPlace();
            _home.Dispose();
        }

        [Fact]
        public void NetworkStatusFollowsTheConnectionTypeAndItsBroadcasts()
        {
            // The event checks below pump MainLooper with RunUntilIdle, so it is attached before
            // anything subscribes.
            MainLooper.Instance.Attach();
            var network = new Network();
            // The type names differ in case ("WIFI", "mobile"), so the mapping is expected to
            // ignore case; an unlisted type such as ETHERNET gives ReachableViaUnknownNetwork, and
            // no active network gives NotReachable.
            foreach (var (type, expected) in new[]
            {
                ("WIFI", NetworkStatus.ReachableViaWiFiNetwork),
                ("mobile", NetworkStatus.ReachableViaCarrierDataNetwork),
                ("ETHERNET", NetworkStatus.ReachableViaUnknownNetwork),
                (null, NetworkStatus.NotReachable)
            })
            {
                ConnectivityManager.SetActiveNetwork(type);
                Assert.Equal(expected, network.InternetConnectionStatus());
            }
            ConnectivityManager.SetActiveNetwork("MOBILE");
            // With mobile data active, a Wi-Fi reachability check fails even for the loopback
            // address, within the one-second timeout.
            Assert.False(network.IsReachableByWifi("127.0.0.1", TimeSpan.FromSeconds(1)).Result);

            // Subscribers hear each change until the last one leaves.
            NetworkStatus? heard = null;
            Action<NetworkStatus> handler = s => heard = s;
            network.ReachabilityChanged += handler;
            ConnectivityManager.SetActiveNetwork(null);
            // The change is only asserted after the looper has run, for at most 10 ms, so it has
            // had the chance to reach the handler.
            MainLooper.Instance.RunUntilIdle(TimeSpan.FromMilliseconds(10));
            Assert.Equal(NetworkStatus.NotReachable, heard);
            network.ReachabilityChanged -= handler;
            heard = null;
            ConnectivityManager.SetActiveNetwork("WIFI");
            MainLooper.Instance.RunUntilIdle(TimeSpan.FromMilliseconds(10));
            // Once the handler has been removed, a later change must not reach it.
            Assert.Null(heard);
        }

        [Fact]
        public void ArchiveExtractsIntoItsCourseFolderAndSkipsEntriesOutsideIt()
        {
            var big = new string('x', 5000);
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                // The entries are a manifest, a folder entry with no data (text is null, so
                // nothing is written), a 5000-character file two folders deep, and two names that
                // climb out of the target with "../".
                foreach (var (name, text) in new[] { ("imsmanifest.xml", "<manifest/>"), ("res/", null), ("res/img/big.txt", big), ("../outside.txt", "x"), ("../70/evil.txt", "x") })
                {
                    var entry = archive.CreateEntry(name);
                    if (text != null)
                    {
                        using (var writer = new StreamWriter(entry.Open()))
                        {
                            writer.Write(text);
                        }
                    }
                }
            }
            // The stream is rewound so the whole archive is saved; the saved file must match it
            // byte for byte.
            zip.Position = 0;
            var service = new FileServiceAndroid();
            service.SaveScormPackage(zip, "course.zip");
            Assert.Equal(zip.ToArray(), File.ReadAllBytes(Path.Combine(_home.Path, "Documents", "course.zip")));

            Assert.True(service.ExtractArchiveToTempFolder("course.zip", 7));
            Assert.Equal("<manifest/>", service.GetManifest(7));
            // GetFullTempPath is joined to "res/img/big.txt" with no separator, so it is expected
            // to end with one.
            Assert.Equal(big, File.ReadAllText(service.GetFullTempPath(7) + "res/img/big.txt"));
            Assert.False(File.Exists(Path.Combine(_home.Path, "Documents", "Temp", "outside.txt")));
            // "../70/evil.txt" from course 7's folder would land in Temp/70, whose path starts
            // with the text of Temp/7, so a prefix check on the folder path that left out the
            // trailing separator would let it through.
            Assert.False(Directory.Exists(Path.Combine(_home.Path, "Documents", "Temp", "70")));

            // Extracting another course removes the previous one's files.
            service.ExtractArchiveToTempFolder("course.zip", 8);
            // Unpacking course 8 removes course 7's folder as a whole.
            Assert.False(Directory.Exists(service.GetFullTempPath(7)));
            Assert.Equal("<manifest/>", service.GetManifest(8));
        }

        [Fact]
        public void KeyVaultKeepsValuesAcrossInstances()
        {
            // The two keys differ only in case and are expected to be kept apart, and each step
            // uses a fresh instance, so the values must outlast the instance that stored them.
            new KeyVaultStorage().Store("Password", new byte[] { 1, 2, 3 });
            new KeyVaultStorage().Store("password", new byte[] { 4 });

            var later = new KeyVaultStorage();
            Assert.True(later.Contains("Password"));
            Assert.Equal(new byte[] { 1, 2, 3 }, later.Retrieve("Password"));
            Assert.Equal(new byte[] { 4 }, later.Retrieve("password"));
            later.Delete("Password");
            Assert.False(new KeyVaultStorage().Contains("Password"));
            Assert.Null(later.Retrieve("Password"));
        }

        [Fact]
        public void LocalizeTakesTheDeviceLocaleFallsBackToItsLanguageAndKeepsAChoice()
        {
            // The cached culture is a private static field, cleared by reflection before each case
            // so that the device culture is read again.
            var stored = typeof(Localize).GetField("_cultureInfo", BindingFlags.NonPublic | BindingFlags.Static);
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            try
            {
                // A locale that is known is kept as it is; for de-ZZ only the language, "de", is
                // expected back.
                foreach (var (device, expected) in new[] { ("pt-BR", "pt-BR"), ("de-ZZ", "de") })
                {
                    stored.SetValue(null, null);
                    CultureInfo.CurrentCulture = new CultureInfo(device);
                    Assert.Equal(expected, new Localize().GetCurrentCultureInfo().Name);
                }

                // A choice made with SetLocalize wins over a device culture set afterwards.
                new Localize().SetLocalize("ru");
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                Assert.Equal("ru", new Localize().GetCurrentCultureInfo().Name);
            }
            finally
            {
                // Clears the cached choice and puts back the thread's cultures, so later tests see
                // what was there before.
                stored.SetValue(null, null);
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public async Task HttpClientPostsJsonWithItsCredentialsAndThrowsTheFailedStatus()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                string received = null;
                var server = Task.Run(async () =>
                {
                    // The first request is answered with 200 and every later one with 403;
                    // received holds the Authorization header, content type and body of the latest
                    // request.
                    for (var status = 200; ; status = 403)
                    {
                        var context = await listener.GetContextAsync();
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            received = context.Request.Headers["Authorization"] + " " + context.Request.ContentType + " " + reader.ReadToEnd();
                        }
                        context.Response.StatusCode = status;
                        context.Response.Close();
                    }
                });
                var client = new CustomHttpClient();

                await client.PostRequest($"http://127.0.0.1:{port}/a", "tok", new { Id = 1 });
                // A token is sent as a Bearer header, and the object goes out as UTF-8 JSON with
                // its property name as written.
                Assert.Equal("Bearer tok application/json; charset=utf-8 {\"Id\":1}", received);

                // The overload with a user name and password sends Basic credentials, and the 403
                // answer surfaces as a WindowsRequestException carrying that code.
                var error = await Assert.ThrowsAsync<WindowsRequestException>(() => client.PostRequest($"http://127.0.0.1:{port}/b", "DOMAIN\\user", "pw", new { Id = 2 }));
                Assert.Equal(403, error.Code);
                Assert.StartsWith("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("DOMAIN\\user:pw")) + " ", received);
            }
        }
    }
}
