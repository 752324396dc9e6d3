/*
 * Streams a map from an HTTP link to the local game client as W3Gs MapPart packets. The link and
 * expected size arrive from the remote in a Gps CysalixDownloadMapLink packet, and a later W3Gs
 * StartDownload from the remote starts one download task at a time. While that task runs, the
 * pre-local hook skips local MapPartOk packets and throttles MapSize packets. Any failure sends
 * CysalixMapStateInterestingChange to the remote. The factory builds one instance per proxy under
 * feature flag 1.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using NLog;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Connector.Features
{
	public class HttpMapDownloaderFactory : IFeatureFactory
	{
		public uint FeatureFlag { get; } = HttpMapDownloader.FeatureId;

		public IFeature CreateFeature(ConnectorProxyService connectorProxy)
		{
			return new HttpMapDownloader(connectorProxy);
		}
	}

	public class HttpMapDownloader : IFeature, IPacketHandler, IDisposable, IPrePacketHandler
	{
		private class HttpMapInfo
		{
			private string _url;
			private uint _size;

			public string Url { get => _url; set => _url = value; }
			public uint Size { get => _size; set => _size = value; }
		}

		public static readonly uint FeatureId = 1;

		private static Logger log = LogManager.GetCurrentClassLogger();

		private ConnectorProxyService connectorProxy;
		private HttpMapInfo httpMapInfo;
		private Task downloadMapTask;
		private CancellationTokenSource downloadMapTaskTokenSource;
		private long _lastMapSizeSendTime;
		public HttpMapDownloader(ConnectorProxyService connectorProxy)
		{
			this.connectorProxy = connectorProxy;
		}

		public int Order => 10;
		public int OrderFromPreLocal => 50;
		public int OrderFromPreRemote => 0;
		public int OrderFromLocal => 0;
		public int OrderFromRemote => 10;

		public PacketContinueAction OnPreLocalPacket(WarcraftIIIPacket packet, Type source)
		{
			if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.MapPartOk))
			{
				if (downloadMapTask != null)
				{
					return PacketContinueAction.Skip;
				}
			}
			else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.MapSize))
			{
				if (downloadMapTask != null)
				{
					// During a download, local MapSize packets pass at most once per 500 ms. With
					// one passed at 1000 ms, those at 1200 and 1499 are skipped and one at 1500
					// passes.
					if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - _lastMapSizeSendTime < 500)
					{
						return PacketContinueAction.Skip;
					}

					_lastMapSizeSendTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				}
			}
			return PacketContinueAction.None;
		}

		public PacketContinueAction OnPreRemotePacket(WarcraftIIIPacket packet, Type source)
		{
			return PacketContinueAction.None;
		}

		public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
		{
			return PacketContinueAction.None;
		}



		public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
		{
			if (packet.HeaderConstant == HeaderConstants.Gps && packet.IsType(GpsTypes.CysalixDownloadMapLink))
			{
				// Only the first link is kept; later ones are ignored.
				if (this.httpMapInfo == null)
				{
					var p = new CysalixMapDownloadLink();
					p.Parse(packet.Paylaod);
					this.httpMapInfo = new HttpMapInfo()
					{
						Size = p.ExceptedSize,
						Url = p.Url
					};
				}
			}

			if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.StartDownload))
			{
				// Starts only when a link is known and no download is running. The continuation
				// clears both fields on success, failure or cancel, so a later StartDownload can
				// start again.
				if (this.downloadMapTask == null && this.httpMapInfo != null)
				{
					downloadMapTaskTokenSource = new CancellationTokenSource();
					downloadMapTask = StartMapDownload(downloadMapTaskTokenSource.Token);
					downloadMapTask.ContinueWith(t =>
					{
						downloadMapTaskTokenSource = null;
						downloadMapTask = null;
					});
				}
			}

			return PacketContinueAction.None;
		}

		private async Task StartMapDownload(CancellationToken token)
		{
			WebRequest webRequest = WebRequest.Create(httpMapInfo.Url);
			if (connectorProxy.Connector.Settings.SocksOptions != null && connectorProxy.Connector.Settings.SocksOptions.HttpRequestsViaSocks)
			{
				webRequest.Proxy = connectorProxy.Connector.GetWebProxy();
			}


			webRequest.Method = "GET";
			((HttpWebRequest)webRequest).UserAgent = $"C# connector {Assembly.GetExecutingAssembly().GetName().Version}";

			try
			{
				log.Info("Starting download map ftom http server");
				log.Debug("Url = " + httpMapInfo.Url);

				// Cancelling the token aborts the request, so the pending await or read ends with
				// an exception that is handled below.
				token.Register(() =>
				{
					webRequest.Abort();
				});

				using WebResponse response = await webRequest.GetResponseAsync();
				// A ContentLength of -1 means the server sent none, so the size check applies only
				// when a length is given; the content type must be exactly
				// application/octet-stream.
				if (response.ContentLength != -1 && response.ContentLength != httpMapInfo.Size)
				{
					throw new IOException($"Unexpected response content length. Expected {httpMapInfo.Size} got {response.ContentLength}");
				}

				if (response.ContentType != "application/octet-stream")
				{
					throw new IOException("Unexpected response content type " + response.ContentType);
				}

				var responseData = response.GetResponseStream();
				var part = new byte[1400];
				uint sended = 0;
				while (true)
				{
					int readed = await responseData.ReadAsync(part, 0, part.Length);
					if (readed == 0)
					{
						break;
					}
					// The sender id comes from the first entry of LobbyState.Players on every
					// chunk, and the download fails if the lobby has no players.
					var playerEnumerator = connectorProxy.LobbyState.Players.Values.GetEnumerator();
					if (!playerEnumerator.MoveNext())
					{
						throw new Exception("A player is required to download the map");
					}

					var packet = new W3gsMapPart()
					{
						FromPid = playerEnumerator.Current.PlayerId,
						ToPid = connectorProxy.LobbyState.PlayerId,
						StartPosition = sended,
						Data = part
					};
					// A short read is copied into an array of exact size. StartPosition is the
					// byte count sent before this chunk, so reads of 1400, 1400 and 200 bytes go
					// out at 0, 1400 and 2800.
					if (readed != part.Length)
					{
						packet.Data = new byte[readed];
						Array.Copy(part, 0, packet.Data, 0, readed);
					}

					sended += (uint)readed;
					connectorProxy.SendToLocalSocket(packet.ToPacket());
				}
			}
			catch (Exception e)
			{
				// A cancelled download is not logged as a warning, but the remote is still told
				// about the failure below.
				if (!token.IsCancellationRequested)
				{
					log.Warn(e, "An exception occurred during loading map");
				}

				connectorProxy.SendToRemoteSocket(new CysalixMapStateInterestingChange()
				{
					Interesting = true
				}.ToPacket());
			}
		}

		public void Dispose()
		{
			// Cancelling aborts a running download through the token registration in
			// StartMapDownload.
			downloadMapTaskTokenSource?.Cancel();
			downloadMapTaskTokenSource?.Dispose();
		}
	}
}
