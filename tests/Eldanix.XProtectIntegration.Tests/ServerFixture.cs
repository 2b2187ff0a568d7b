/*
 * The Event Server plug-in as its host starts it (LprBackgroundPlugin.Init over a fresh working
 * folder), with the Feed and BlackList services hosted as LprBackgroundPlugin hosts them, on a
 * NotificationService of the fixture's own: Mono cannot open the Notification host that they
 * would otherwise take it from.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.EventServerPlugin;
using Xunit;

// EPPlus measures text through libgdiplus, which crashes under Mono when two tests do it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eldanix.XProtectIntegration.Tests
{
    /// <summary>
    /// The one ServerFixture is shared by every test class marked [Collection("Server")], so the
    /// hosts and the working folder are set up once.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// This is the camera id that PostLpr sends by default.
        /// </summary>
        public const string CameraId = "6f1f2c1e-8a0b-4a34-9a8e-0c1d2e3f4a01";

        readonly LprBackgroundPlugin plugin = new LprBackgroundPlugin();
        /// <summary>
        /// This list holds only the hosts that opened, so Dispose closes what is running.
        /// </summary>
        readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public ServerFixture()
        {
            var folder = ConfigurationManager.AppSettings["EldanixWorkingFolder"];
            // The working folder is deleted and recreated, so each run starts with no data left
            // from earlier runs.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // The configured address uses "+" as a host wildcard for listening, and a client
            // cannot connect to that, so requests go to localhost.
            BaseAddress = ConfigurationManager.AppSettings["EldanixManagementServiceAddress"].Replace("+", "localhost");

            // Mono's ServiceHost.Open leaves an ambient transaction on the thread that calls it,
            // which the services' own connections would then join: the hosts open on a thread of
            // their own.
            var start = new Thread(() =>
            {
                plugin.Init();
                Notifications = new NotificationService();
                BlackList = new BlackListService(Notifications);
                Host(new FeedService(Notifications), typeof(IServerFeedService), BaseAddress, "/lpr");
                Host(BlackList, typeof(IBlackListService), BaseAddress + "/BlackList", "");
            });
            start.Start();
            // The constructor waits for the thread, so Notifications, BlackList and the open hosts
            // exist before Client is built or used.
            start.Join();
            // The trailing slash makes relative paths add to the base instead of replacing its
            // last segment. For example, "BlackList/ImportMasterData" lands under the service
            // address.
            Client = new HttpClient { BaseAddress = new Uri(BaseAddress + "/") };

            using (var masterData = ExcelHelper.MasterDataToStream(MasterData()))
            {
                // The lookup lists are imported through the live endpoint. If the import fails,
                // the fixture throws and no test in the collection runs.
                Send(HttpMethod.Post, "BlackList/ImportMasterData", new StreamContent(masterData)).EnsureSuccessStatusCode();
            }
        }

        public string BaseAddress { get; private set; }
        public HttpClient Client { get; private set; }
        internal NotificationService Notifications { get; private set; }
        internal BlackListService BlackList { get; private set; }

        /// <summary>
        /// These are the lookup lists that blacklist entries can refer to by id. Model ids 1 and 2
        /// belong to the make with id 1.
        /// </summary>
        public static BlackListMasterData MasterData()
        {
            return new BlackListMasterData
            {
                Sites = new[] { new IdName { Id = 1, Name = "Airport" }, new IdName { Id = 2, Name = "Harbour" } },
                Levels = new[] { new IdName { Id = 1, Name = "High" }, new IdName { Id = 2, Name = "Low" } },
                PlateStatuses = new[] { new IdName { Id = 1, Name = "Stolen" } },
                VehicleColors = new[] { new IdName { Id = 1, Name = "Red" } },
                VehicleMakes = new[]
                {
                    new IdNameWithChilds { Id = 1, Name = "Volvo", Childs = new[] { new IdName { Id = 1, Name = "V70" }, new IdName { Id = 2, Name = "XC90" } } }
                }
            };
        }

        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null)
        {
            // StreamContent carries no Content-Type, so raw bodies such as the master-data stream
            // are marked application/octet-stream. Content that already has a type is left as it
            // is.
            if (content != null && content.Headers.ContentType == null)
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // Blocks on the send and returns the response whatever its status, so callers can
            // assert on failures.
            return Client.SendAsync(new HttpRequestMessage(method, path) { Content = content }).Result;
        }

        public string Get(string path)
        {
            var response = Send(HttpMethod.Get, path);
            // Throws HttpRequestException on any non-success status, so Get returns only a
            // successful body.
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Posts a read as the LPR camera does; gives the HTTP status.
        /// </summary>
        public HttpResponseMessage PostLpr(string lpId, DateTime timeUtc, byte[] image = null, string cameraId = CameraId)
        {
            // A new Guid ("N" form, 32 hex digits) gives each post its own boundary.
            var content = new MultipartFormDataContent("----LprBoundary" + Guid.NewGuid().ToString("N"));
            // This is the text form that the parser reads. For example, 18 Dec 2026 10:11:12.345
            // becomes "2026.12.18 10.11.12:345", and it is used for both local and UTC time.
            var time = timeUtc.ToString("yyyy.MM.dd HH.mm.ss:fff", CultureInfo.InvariantCulture);
            var fields = new Dictionary<string, string>
            {
                { "LPID", lpId }, { "LANE", "1" }, { "TIME_LOCAL", time }, { "TIME_UTC", time },
                { "FRAMESIZE_PIX", "1920x1080" }, { "LANERECT_PIX", "0,0,1920,1080" }, { "LANERECT_REL", "0,0,1,1" },
                { "PLATERECT_PIX", "10,10,110,40" }, { "PLATERECT_REL", "0.01,0.01,0.06,0.04" }
            };
            // With a null cameraId the field is left out, which gives a read with no attached
            // camera.
            if (cameraId != null) fields.Add("FLD_milestonecamera", cameraId);
            foreach (var field in fields) content.Add(new StringContent(field.Value), field.Key);
            // The image defaults to 16 bytes and the frame to 32 bytes. Jpeg is seeded by length,
            // so the same call always gives the same bytes.
            content.Add(new ByteArrayContent(image ?? Jpeg(16)), "IMAGE", "image.jpg");
            content.Add(new ByteArrayContent(Jpeg(32)), "FRAME", "frame.jpg");
            return Client.PostAsync("lpr/Add", content).Result;
        }

        public LprDataFeedInfo[] Search(string text, DateTime startUtc, DateTime endUtc, string cameraId, int offset, int count)
        {
            // The "s" format has no fraction, so the search bounds are whole seconds, such as
            // 2026-12-18T10:11:12. Only the search text is URI-escaped.
            var xml = Get(string.Format(CultureInfo.InvariantCulture,
                "Data/SearchLprs/?searchText={0}&startDateUtc={1:s}&endDateUtc={2:s}&cameraId={3}&offset={4}&count={5}",
                Uri.EscapeDataString(text), startUtc, endUtc, cameraId, offset, count));
            return Read<LprDataFeedInfo[]>(xml);
        }

        public static T Read<T>(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // The reply is DataContract XML, so it is read back with the same serializer type
                // it was written with.
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        /// <summary>
        /// What the host wrote out while the action ran and for up to the given time after, until
        /// an alarm was written.
        /// </summary>
        public static string ConsoleDuring(Action action, int waitMilliseconds)
        {
            var saved = Console.Out;
            var output = new StringWriter();
            // Host threads can write at the same time as the test thread, so the shared
            // StringWriter is wrapped to serialize the writes.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                action();
                // Polls every 100 ms and stops early once ALARM appears. For example, a 250 ms
                // wait sleeps at 0, 100 and 200 ms, and so waits at most 300 ms.
                for (var waited = 0; waited < waitMilliseconds && !output.ToString().Contains("ALARM"); waited += 100)
                    Thread.Sleep(100);
                return output.ToString();
            }
            finally
            {
                // Restores the real console even when the action throws, so later tests do not
                // write into this buffer.
                Console.SetOut(saved);
            }
        }

        public static byte[] Jpeg(int length)
        {
            var bytes = new byte[length];
            // Seeding with the length makes the content repeatable. The length must be at least 2
            // for the two marker bytes.
            new Random(length).NextBytes(bytes);
            // FF D8 is the JPEG start-of-image marker, so the random bytes begin like a JPEG file.
            bytes[0] = 0xFF;
            bytes[1] = 0xD8;
            return bytes;
        }

        void Host(object service, Type contract, string address, string relative)
        {
            var host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(contract, BindingFactory.CreateBinding(), relative).Behaviors.Add(new WebHttpBehavior());
            // The host is added to hosts only after Open succeeds.
            host.Open();
            hosts.Add(host);
        }

        public void Dispose()
        {
            // The HTTP hosts are closed before the plug-in is shut down.
            hosts.ForEach(host => host.Close());
            plugin.Close();
        }
    }
}
