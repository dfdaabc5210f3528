// Stand-in for the FFmpeg player: it "plays" an http address that serves a still image (as the
// stand-in ONVIF camera's stream address does) by fetching it ten times a second and handing each
// decoded image to the video renderer. User info in the address is sent as basic authentication.
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Mallenom.FFmpeg
{
    /// <summary>Receives the decoded frames of a player.</summary>
    public interface IVideoRenderer
    {
        /// <summary>Called on the player's thread; the bitmap is disposed after the call.</summary>
        void RenderFrame(Bitmap frame);
    }

    public sealed class OpenOptions
    {
    }

    public sealed class PlaybackComponentsFactory
    {
        internal PlaybackComponentsFactory(Func<IVideoRenderer> video) => Video = video;

        internal Func<IVideoRenderer> Video { get; }
    }

    public sealed class PlaybackComponentsFactoryBuilder
    {
        private Func<IVideoRenderer> _video;

        public PlaybackComponentsFactoryBuilder AddVideo(Func<IVideoRenderer> videoRendererFactory)
        {
            Verify.Argument.IsNotNull(videoRendererFactory, nameof(videoRendererFactory));
            _video = videoRendererFactory;
            return this;
        }

        public PlaybackComponentsFactory Build() => new PlaybackComponentsFactory(_video);
    }

    public sealed class Player : IDisposable
    {
        private readonly PlaybackComponentsFactory _components;
        private CancellationTokenSource _playback;
        private Task _loop = Task.CompletedTask;

        public Player(PlaybackComponentsFactory components)
        {
            Verify.Argument.IsNotNull(components, nameof(components));
            _components = components;
        }

        public bool IsOpen => _playback != null;

        /// <summary>Opens the address (its first frame must arrive) and keeps playing it until closed.</summary>
        public async Task OpenAsync(string url, OpenOptions options)
        {
            Verify.Argument.IsNeitherNullNorWhitespace(url, nameof(url));
            await CloseAsync().ConfigureAwait(false);
            var uri = new Uri(url);
            var renderer = _components.Video?.Invoke();
            var first = await FetchAsync(uri).ConfigureAwait(false);
            var playback = new CancellationTokenSource();
            _playback = playback;
            _loop = Task.Run(async () =>
            {
                var frame = first;
                while (!playback.IsCancellationRequested)
                {
                    using (frame) renderer?.RenderFrame(frame);
                    try
                    {
                        await Task.Delay(100, playback.Token).ConfigureAwait(false);
                        frame = await FetchAsync(uri).ConfigureAwait(false);
                    }
                    catch (Exception) { return; }
                }
            });
        }

        public async Task CloseAsync()
        {
            var playback = _playback;
            _playback = null;
            if (playback == null) return;
            playback.Cancel();
            await _loop.ConfigureAwait(false);
        }

        private static async Task<Bitmap> FetchAsync(Uri uri)
        {
            var request = (HttpWebRequest) WebRequest.Create(new UriBuilder(uri) { UserName = "", Password = "" }.Uri);
            request.Timeout = 5000;
            if (!string.IsNullOrEmpty(uri.UserInfo))
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.UnescapeDataString(uri.UserInfo)));
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var stream = response.GetResponseStream())
            using (var decoded = new Bitmap(stream))
                return new Bitmap(decoded);
        }

        public void Dispose() => _playback?.Cancel();
    }
}
