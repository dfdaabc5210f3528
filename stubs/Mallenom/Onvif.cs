// Stand-in for ONVIF cameras and their discovery: discovery finds one camera, which answers on
// 127.0.0.1 only (never another address). The camera is a small HTTP server on a free port of
// 127.0.0.1 with the account admin / 12345: its device and media services answer in plain text
// instead of SOAP, and its snapshot and stream addresses serve the current frame of a moving test
// pattern as PNG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Mallenom.Onvif
{
    public sealed class ProbeMatch
    {
        public ProbeMatch(IReadOnlyList<Uri> addresses, IReadOnlyList<string> scopes)
        {
            Addresses = addresses;
            Scopes = scopes;
        }

        public IReadOnlyList<Uri> Addresses { get; }
        public IReadOnlyList<string> Scopes { get; }
    }

    public sealed class DiscoveredDeviceResponse
    {
        public DiscoveredDeviceResponse(ProbeMatch probeMatch) => ProbeMatch = probeMatch;

        public ProbeMatch ProbeMatch { get; }
    }

    public static class OnvifDiscovery
    {
        /// <summary>Reports every camera that answers (the local stand-in camera), then waits out the timeout.</summary>
        public static async Task DiscoverAsync(Action<DiscoveredDeviceResponse> onDiscovered, TimeSpan timeout)
        {
            Verify.Argument.IsNotNull(onDiscovered, nameof(onDiscovered));
            // Unlike ONVIF discovery, which multicasts a WS-Discovery probe, this stub sends
            // nothing on the network. The first call starts the local camera on a thread-pool
            // thread, and its one answer is reported before the wait.
            var camera = await Task.Run(() => LocalOnvifCamera.Instance).ConfigureAwait(false);
            onDiscovered(new DiscoveredDeviceResponse(new ProbeMatch(new[] { camera.DeviceAddress },
                new[] { "onvif://www.onvif.org/type/video_encoder", "onvif://www.onvif.org/name/TestCamera", "onvif://www.onvif.org/hardware/TestPattern" })));
            await Task.Delay(timeout).ConfigureAwait(false);
        }
    }

    /// <summary>User name and password of a device; empty user name: anonymous.</summary>
    public sealed class DeviceAccessCredentials
    {
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        /// <summary>The address with the credentials as its user info.</summary>
        public Uri Authorize(Uri uri)
        {
            if (string.IsNullOrEmpty(UserName)) return uri;
            return new UriBuilder(uri) { UserName = Uri.EscapeDataString(UserName), Password = Uri.EscapeDataString(Password ?? string.Empty) }.Uri;
        }

        /// <summary>Sends the credentials with the request (basic authentication).</summary>
        public void Authorize(HttpWebRequest request)
        {
            if (!string.IsNullOrEmpty(UserName))
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
        }
    }

    public sealed class FaultCode
    {
        public FaultCode(string name) => Name = name;

        public string Name { get; }

        public bool Matches(FaultCode other) => other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);
    }

    public sealed class Fault
    {
        public Fault(FaultCode code) => Code = code;

        public FaultCode Code { get; }
    }

    public static class GenericFaults
    {
        public static Fault NotAuthorized { get; } = new Fault(new FaultCode("ter:NotAuthorized"));
    }

    public sealed class SoapException : Exception
    {
        public SoapException(Fault fault) : base(fault.Code.Name) => Fault = fault;

        public Fault Fault { get; }
    }

    public sealed class MediaCapabilities
    {
        public Uri Address { get; internal set; }
    }

    public sealed class Capabilities
    {
        public MediaCapabilities Media { get; } = new MediaCapabilities();
    }

    public sealed class Profile
    {
        public string Token { get; internal set; }
    }

    public sealed class MediaUri
    {
        public Uri Uri { get; internal set; }
    }

    public enum StreamType
    {
        RTP_Unicast,
    }

    public enum TransportProtocol
    {
        UDP,
    }

    /// <summary>Talks to a device service; a device refusing the credentials gives a NotAuthorized fault.</summary>
    public abstract class OnvifEndpoint
    {
        protected OnvifEndpoint(Uri address, DeviceAccessCredentials credentials)
        {
            Verify.Argument.IsNotNull(address, nameof(address));
            Address = address;
            Credentials = credentials ?? new DeviceAccessCredentials();
        }

        public Uri Address { get; }
        public DeviceAccessCredentials Credentials { get; }

        /// <summary>
        /// Sends a GET with the operation in the query string and authenticates only with an HTTP
        /// Basic header. ONVIF devices instead take SOAP POSTs authenticated by WS-UsernameToken or
        /// HTTP digest. Any error other than 401 leaves this method as a WebException.
        /// </summary>
        protected async Task<string[]> CallAsync(string operation)
        {
            var request = (HttpWebRequest) WebRequest.Create(new Uri(Address, "?op=" + operation));
            request.Timeout = 5000;
            Credentials.Authorize(request);
            try
            {
                using (var response = await request.GetResponseAsync().ConfigureAwait(false))
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return (await reader.ReadToEndAsync().ConfigureAwait(false)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new SoapException(GenericFaults.NotAuthorized);
            }
        }
    }

    public sealed class OnvifDeviceEndpoint : OnvifEndpoint
    {
        public OnvifDeviceEndpoint(Uri address, DeviceAccessCredentials credentials) : base(address, credentials)
        {
        }

        /// <summary>
        /// ONVIF allows GetSystemDateAndTime without credentials. In this stub it needs them like
        /// every other call and gives NotAuthorized when they are wrong.
        /// </summary>
        public async Task<DateTime> GetSystemDateAndTimeAsync() =>
            DateTime.Parse((await CallAsync("GetSystemDateAndTime").ConfigureAwait(false))[0], System.Globalization.CultureInfo.InvariantCulture);

        public async Task<Capabilities> GetCapabilitiesAsync()
        {
            var capabilities = new Capabilities();
            capabilities.Media.Address = new Uri((await CallAsync("GetCapabilities").ConfigureAwait(false))[0]);
            return capabilities;
        }
    }

    public sealed class OnvifMediaEndpoint : OnvifEndpoint
    {
        public OnvifMediaEndpoint(Uri address, DeviceAccessCredentials credentials) : base(address, credentials)
        {
        }

        public async Task<IReadOnlyList<Profile>> GetProfilesAsync() =>
            (await CallAsync("GetProfiles").ConfigureAwait(false)).Select(t => new Profile { Token = t }).ToArray();

        /// <summary>
        /// streamType and protocol are ignored, and the stub returns an HTTP address of PNG frames
        /// whatever is asked. An ONVIF device answers RTP unicast over UDP with an RTSP address.
        /// </summary>
        public async Task<MediaUri> GetMediaUriAsync(string profileToken, StreamType streamType, TransportProtocol protocol) =>
            new MediaUri { Uri = new Uri((await CallAsync("GetStreamUri&profile=" + profileToken).ConfigureAwait(false))[0]) };

        public async Task<MediaUri> GetSnapshotUriAsync(string profileToken) =>
            new MediaUri { Uri = new Uri((await CallAsync("GetSnapshotUri&profile=" + profileToken).ConfigureAwait(false))[0]) };
    }

    /// <summary>The stand-in camera on 127.0.0.1 (see the top of this file).</summary>
    public sealed class LocalOnvifCamera
    {
        private static readonly Lazy<LocalOnvifCamera> _instance = new Lazy<LocalOnvifCamera>(() => new LocalOnvifCamera());
        private readonly HttpListener _listener = new HttpListener();
        private readonly DateTime _started = DateTime.UtcNow;

        private LocalOnvifCamera()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public static LocalOnvifCamera Instance => _instance.Value;

        public const string UserName = "admin";
        public const string Password = "12345";

        public int Port { get; }

        public Uri DeviceAddress => new Uri($"http://127.0.0.1:{Port}/onvif/device_service");

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            if (!IPAddress.IsLoopback(request.RemoteEndPoint.Address)) { response.StatusCode = 403; return; }
            if (request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)))
            {
                response.StatusCode = 401;
                return;
            }
            var path = request.Url.AbsolutePath;
            var baseUri = $"http://127.0.0.1:{Port}/onvif/";
            string text = null;
            switch (request.QueryString["op"])
            {
                case "GetSystemDateAndTime": text = DateTime.UtcNow.ToString("o"); break;
                case "GetCapabilities": text = baseUri + "media_service"; break;
                // The profile list is fixed. Any profile token, even one that is not listed, gets
                // stream and snapshot addresses.
                case "GetProfiles": text = "Profile_1\nProfile_2"; break;
                case "GetStreamUri": text = baseUri + "stream/" + request.QueryString["profile"]; break;
                case "GetSnapshotUri": text = baseUri + "snapshot/" + request.QueryString["profile"]; break;
            }
            if (text != null)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                response.ContentType = "text/plain";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else if (path.StartsWith("/onvif/snapshot/") || path.StartsWith("/onvif/stream/"))
            {
                using (var frame = DrawFrame())
                using (var png = new MemoryStream())
                {
                    frame.Save(png, ImageFormat.Png);
                    response.ContentType = "image/png";
                    response.OutputStream.Write(png.GetBuffer(), 0, (int) png.Length);
                }
            }
            else response.StatusCode = 404;
        }

        /// <summary>Colour bars with a bar that moves with time and the time itself.</summary>
        private Bitmap DrawFrame()
        {
            var bitmap = new Bitmap(640, 360);
            var t = (DateTime.UtcNow - _started).TotalSeconds;
            using (var g = Graphics.FromImage(bitmap))
            {
                var colors = new[] { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue };
                for (var i = 0; i < colors.Length; i++)
                    using (var brush = new SolidBrush(colors[i])) g.FillRectangle(brush, i * 640 / colors.Length, 0, 640 / colors.Length + 1, 360);
                g.FillRectangle(Brushes.Black, (int) (t * 80 % 640), 0, 12, 360);
                using (var font = new Font(FontFamily.GenericSansSerif, 20))
                    g.DrawString("127.0.0.1  " + DateTime.Now.ToString("HH:mm:ss.f"), font, Brushes.Black, 12, 316);
            }
            return bitmap;
        }
    }
}
