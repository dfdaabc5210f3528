/*
 * Tracks one discovered ONVIF device: its state, capabilities, media profiles, default stream
 * address and a snapshot image. Update queries the device through a device endpoint and then a
 * media endpoint. It moves State to Updating and then to Ready, AuthorizationRequired or Error,
 * and each change raises StateChanged. A snapshot is downloaded over HTTP with the node's
 * credentials, published through the shared Snapshot reference, and announced by SnapshotUpdated.
 * If the snapshot URI path fails, a fixed URL is tried for devices advertising one scope string.
 * DiscoveryResponse must be set before Update, and events may fire on a thread-pool thread because
 * the awaits do not resume on the caller's context.
 */
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Imaging.GdiPlus;
using Mallenom.Onvif;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Recar2.Onvif
{
	class DeviceNode
	{
		private DeviceNodeState _state;
		/// <summary>
		/// Holds the current snapshot for readers of Snapshot. UpdateSnapshot swaps its value while
		/// locking on this object.
		/// </summary>
		private readonly Reference<ImageData> _snapshot = new Reference<ImageData>();
		private MediaUri _defaultStreamUri;

		public Uri Address { get; private set; }
		public DeviceAccessCredentials AccessCredentials { get; } = new DeviceAccessCredentials();

		public DeviceNodeState State
		{
			get => _state;
			private set
			{
				if (_state != value)
				{
					_state = value;
					StateChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler StateChanged;
		public event EventHandler SnapshotUpdated;

		public DiscoveredDeviceResponse DiscoveryResponse { get; set; }
		public IReadOnlyList<Profile> Profiles { get; private set; }
		public Capabilities Capabilities { get; private set; }
		public IReadOnlyReference<ImageData> Snapshot => _snapshot;

        #region Utility
		/// <summary>
		/// Exposes a bitmap as read-only locked image data. Freeing the value disposes both the
		/// locked data and the bitmap, so the wrapper owns the bitmap it is given.
		/// </summary>
		sealed class BitmapAsImageData : ThreadSafeValueSource<ImageData>
		{
			public BitmapAsImageData(System.Drawing.Bitmap bitmap)
			{
				Bitmap = bitmap;
			}

			System.Drawing.Bitmap Bitmap { get; }

			protected override ImageData Allocate() =>
				Bitmap.Lock(System.Drawing.Imaging.ImageLockMode.ReadOnly);

			protected override void Free(ImageData value)
			{
				value.Dispose();
				Bitmap.Dispose();
			}
		}

		/// <summary>
		/// The old value is released first, so passing null leaves the reference empty instead of
		/// keeping the previous image.
		/// </summary>
		static void UpdateSnapshot(Reference<ImageData> snapshotReference, System.Drawing.Bitmap snapshot)
		{
			lock (snapshotReference)
			{
				snapshotReference.UnreferenceValue();
				if (snapshot == null)
					return;
				snapshotReference.ReferenceValue(new BitmapAsImageData(snapshot));
			}
		}
        #endregion

		/// <summary>
		/// Because this is async void, callers cannot await it and all failures are handled inside.
		/// A call made while State is Updating returns at once.
		/// </summary>
		public async void Update()
		{
			if (State == DeviceNodeState.Updating)
				return;

			State = DeviceNodeState.Updating;
			// Only the first advertised address of the probe match is used.
			Address = DiscoveryResponse.ProbeMatch.Addresses[0];
			OnvifDeviceEndpoint deviceSession = new OnvifDeviceEndpoint(Address, AccessCredentials);
			try
			{
				// The result of this first call is discarded. Any failure here, including an
				// authorization fault, goes to the catch blocks below.
				await deviceSession.GetSystemDateAndTimeAsync().ConfigureAwait(false);
				Capabilities = await deviceSession.GetCapabilitiesAsync().ConfigureAwait(false);
				OnvifMediaEndpoint mediaSession = new OnvifMediaEndpoint(Capabilities.Media.Address, AccessCredentials);
				Profiles = await mediaSession.GetProfilesAsync().ConfigureAwait(false);
				if (Profiles != null && Profiles.Count > 0)
				{
					// The default stream is RTP unicast over UDP for the first profile. Ready is
					// set only after this URI arrives, so on this branch GetStreamUri is non-null
					// once Ready.
					_defaultStreamUri = await mediaSession.GetMediaUriAsync(Profiles[0].Token, StreamType.RTP_Unicast, TransportProtocol.UDP).ConfigureAwait(false);
					State = DeviceNodeState.Ready;

					// A snapshot failure here does not change State, which stays Ready; only the
					// fixed-URL fallback runs.
					try
					{
						MediaUri uri = await mediaSession.GetSnapshotUriAsync(Profiles[0].Token).ConfigureAwait(false);
						if (uri != null)
						{
							System.Drawing.Bitmap snapshot = await TryDownloadSnapshotAsync(uri.Uri).ConfigureAwait(false);
							UpdateSnapshot(_snapshot, snapshot);

							SnapshotUpdated?.Invoke(this, EventArgs.Empty);
						}
					}
					// Some devices do not support GetSnapshotUri method
					// Use some hardcoded urls instead
					catch
					{
						DownloadKnownSnapshots();
					}
				}
				else
					State = DeviceNodeState.Ready;
			}
			catch (SoapException exception) when (exception.Fault.Code.Matches(GenericFaults.NotAuthorized.Code))
			{
				// A SOAP fault whose code matches the generic not-authorized code maps to
				// AuthorizationRequired. Every other failure maps to Error, and both cases still
				// try the fallback snapshot.
				State = DeviceNodeState.AuthorizationRequired;
				DownloadKnownSnapshots();
			}
			catch
			{
				State = DeviceNodeState.Error;
				DownloadKnownSnapshots();
			}
		}

		/// <summary>
		/// This is the fallback when no snapshot came from the device's own URI. Only devices whose
		/// scopes contain the listed scope are tried, and download errors are swallowed, leaving
		/// the snapshot as it was.
		/// </summary>
		private async void DownloadKnownSnapshots()
		{
			// INVIEW2016 snapshots
			if (DiscoveryResponse.ProbeMatch.Scopes.Contains("onvif://www.onvif.org/Inview2016/"))
			{
				// The URL is built from the host of Address alone, over plain HTTP with a fixed
				// path.
				Uri uri = new Uri("http://" + Address.Host + "/onvif/snapshot/1/1");
				try
				{
					System.Drawing.Bitmap snapshot = await TryDownloadSnapshotAsync(uri).ConfigureAwait(false);
					UpdateSnapshot(_snapshot, snapshot);

					SnapshotUpdated?.Invoke(this, EventArgs.Empty);
				}
				catch { }
			}
		}

		/// <summary>
		/// Returns null until a stream URI has been obtained. Otherwise it returns that URI with
		/// the credentials applied by Authorize, as a string.
		/// </summary>
		public string GetStreamUri()
		{
			if (_defaultStreamUri == null)
				return null;

			return AccessCredentials.Authorize(_defaultStreamUri.Uri).ToString();
		}

		private async Task<System.Drawing.Bitmap> TryDownloadSnapshotAsync(Uri uri)
		{
			// Expect100Continue is turned off so the request is sent without waiting for a 100
			// Continue reply, and credentials are attached before sending.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.ServicePoint.Expect100Continue = false;
			AccessCredentials.Authorize(request);
			// A copy is returned, since a bitmap read from a stream needs that stream for its whole
			// life.
			using (System.Net.WebResponse response = await request.GetResponseAsync().ConfigureAwait(false))
			using (Stream stream = response.GetResponseStream())
			using (var image = new System.Drawing.Bitmap(stream))
				return new System.Drawing.Bitmap(image);
		}
	}
}
