/*
 * Keeps a game alive across a dropped link to the remote host. It buffers every packet that comes
 * from the local side, trims that buffer as the remote acknowledges packets, and replays what is
 * left after reconnecting. The constructor sends a GpscInit, and the remote's Gps Init reply
 * supplies the reconnect data that arms the 10-second ack timer and every later path. After a
 * remote drop, OnDisconnect starts a background reconnect loop, and when no remote action arrives
 * for 60 seconds the empty-action timer feeds the local game IncomingAction packets. A Gps
 * Reconnect reply resends the unacknowledged buffer and releases local W3Gs traffic again, while a
 * Reject disconnects the proxy.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

using Timer = System.Timers.Timer;

namespace AlveTo.Connector.Features
{
	public class GProxy : Services.Interfaces.IFeature, IPacketHandler, IDisconnectHook, IDisposable
	{
		public static readonly uint FeatureId = 4;

		private static Logger log = LogManager.GetCurrentClassLogger();

		private ConnectorProxyService connectorProxyService;
		/// <summary>
		/// Null until the remote's Gps Init arrives; the ack, reconnect and empty-action paths are
		/// gated on it, so before then this feature only buffers and counts packets.
		/// </summary>
		private ReconnectData reconnectData;

		private Timer ackTimer;
		private Timer emptyActionTimer;
		private CancellationTokenSource reconnectTaskTokenSource;
		/// <summary>
		/// False only between a remote disconnect and the remote's Reconnect reply; while false,
		/// local W3Gs packets are buffered but not forwarded.
		/// </summary>
		private bool synchronized;
		/// <summary>
		/// Set once the local side sends LeaveGame, so a later local socket close is treated as a
		/// deliberate exit and no Lost leave is sent for it.
		/// </summary>
		private bool leaveReqSend;
		public int Order => 30;
		public int OrderFromLocal => 100;
		public int OrderFromRemote => -100;

		private class ReconnectData
		{
			/// <summary>
			/// How many empty actions may be fed to the local game, one per silent minute, before a
			/// real remote action must arrive.
			/// </summary>
			public uint NumEmptyActions { get; set; }
			public byte PlayerId { get; set; }
			public ushort ReconnectPort { get; set; }
			public uint ReconnectKey { get; set; }
		}

		public GProxy(ConnectorProxyService connectorProxyService)
		{
			this.connectorProxyService = connectorProxyService;
			// Both counters start at 1 rather than 0; SendAck and ProcessAck use them directly, so
			// changing the start shifts every ack value exchanged with the remote.
			totalPacketsReceivedFromLocal = 1;
			totalPacketsReceivedFromRemote = 1;
			connectorProxyService.SendToRemoteSocket(new GpscInit()
			{
				Version = 1
			}.ToPacket());
			ackTimer = new Timer()
			{
				Enabled = false,
				AutoReset = true,
				Interval = 10_000
			};
			ackTimer.Elapsed += (_, __) => SendAck();
			emptyActionTimer = new Timer()
			{
				AutoReset = false,
				Enabled = false,
				Interval = 60_000
			};
			// Fires 60 seconds after the last remote IncomingAction or after its own last firing,
			// and reschedules itself each time. While the remote stays silent, one empty action
			// goes out per minute until NumEmptyActions are used; after that only the warning
			// repeats each minute.
			emptyActionTimer.Elapsed += (_, __) =>
			{
				if (this.numEmptyActionsUsed < reconnectData.NumEmptyActions)
				{
					log.Debug("Sending empty action.");
					// The lag screen for every entry in LobbyState.Laggers is closed before the
					// empty action and reopened after it.
					StopLagScreen();
					SendEmptyAction();
					StartLagScreen();
					this.numEmptyActionsUsed++;
				}
				else
				{
					log.Info("Ran out of time to reconnect, Warcraft III will disconnect soon.");
					connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] ran out of time to reconnect, Warcraft III will disconnect soon.");
				}
				ScheduleEmptyActionTimer();
			};

			this.synchronized = true;
		}



		/// <summary>
		/// Every local packet is queued here for replay after a reconnect; entries leave only when
		/// ProcessAck sees the remote confirm them.
		/// </summary>
		private ConcurrentQueue<WarcraftIIIPacket> packetBuffer = new ConcurrentQueue<WarcraftIIIPacket>();

		public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
		{
			// Packets are buffered even while unsynchronized, so the W3Gs packets held back below
			// are still resent once Reconnect arrives.
			packetBuffer.Enqueue(packet);
			totalPacketsReceivedFromLocal++;

			if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.LeaveGame))
			{
				leaveReqSend = true;
			}

			if (!this.synchronized && packet.HeaderConstant == HeaderConstants.W3Gs)
			{
				return PacketContinueAction.NoSend;
			}
			else
			{
				return PacketContinueAction.None;
			}
		}

		/// <summary>
		/// Empty actions sent since the last real remote IncomingAction.
		/// </summary>
		private uint numEmptyActionsUsed;
		/// <summary>
		/// Counts every local packet of any header; together with the buffer length it gives how
		/// many the remote has already confirmed.
		/// </summary>
		private uint totalPacketsReceivedFromLocal;
		/// <summary>
		/// Counts only remote W3Gs packets; this is the value sent in acks and in GpscReconnect.
		/// </summary>
		private uint totalPacketsReceivedFromRemote;

		public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
		{
			if (packet.HeaderConstant == HeaderConstants.W3Gs)
			{
				totalPacketsReceivedFromRemote++;

				if (this.reconnectData != null)
				{
					if (packet.IsType(W3GsTypes.IncomingAction))
					{
						// Any empty actions not yet used are sent now, so the local game receives
						// exactly NumEmptyActions between real actions. With NumEmptyActions 3 and
						// one timer firing (used 1), two more go out here, then the counter
						// restarts at 0 and the timer starts a new 60 seconds.
						while (this.numEmptyActionsUsed < this.reconnectData.NumEmptyActions)
						{
							SendEmptyAction();
							this.numEmptyActionsUsed++;
						}

						this.numEmptyActionsUsed = 0;
						ScheduleEmptyActionTimer();
					}

					if (packet.IsType(W3GsTypes.IncomingAction2))
					{
						// Same top-up, but the counter is left at the maximum, so the timer's next
						// firing only warns and no empty actions go out until an IncomingAction
						// resets it.
						while (this.numEmptyActionsUsed < this.reconnectData.NumEmptyActions)
						{
							SendEmptyAction();
							this.numEmptyActionsUsed++;
						}

						this.numEmptyActionsUsed = this.reconnectData.NumEmptyActions;
					}
				}
			}

			if (packet.HeaderConstant == HeaderConstants.Gps)
			{
				if (packet.IsType(GpsTypes.Init))
				{
					// Only the first Init is used; later ones are ignored.
					if (reconnectData == null)
					{
						var p = new GpssInit();
						p.Parse(packet.Paylaod);
						reconnectData = new ReconnectData()
						{
							NumEmptyActions = p.NumEmptyActions,
							PlayerId = p.PlayerId,
							ReconnectKey = p.ReconnectKey,
							ReconnectPort = p.ReconnectPort
						};
						ackTimer.Enabled = true;
						// With NumEmptyActions 3 this reports (3+1)*60 = 240 seconds: one silent
						// minute before the first empty action plus one minute per empty action.
						log.Info($"Disconnect protection is ready ({(p.NumEmptyActions + 1) * 60} second buffer)");
						log.Debug($"NumEmptyActions = {p.NumEmptyActions}, PlayerId = {p.PlayerId}, ReconnectKey = {p.ReconnectKey}, ReconnectPort = {p.ReconnectPort}");
						connectorProxyService.LobbyState.SendMessageForLocalPlayer($"[GProxy] disconnect protection is ready ({(p.NumEmptyActions + 1) * 60} second buffer)");
					}

					return PacketContinueAction.Skip;
				}
				else if (packet.IsType(GpsTypes.Reconnect))
				{
					if (reconnectData != null)
					{
						var p = new GpssReconnect();
						p.Parse(packet.Paylaod);
						// Acknowledged packets are dropped first, so only those the remote has not
						// yet seen are replayed in their original order before local W3Gs traffic
						// is released.
						ProcessAck(p.LastPacket);
						log.Debug($"Reconnect: LastPacket = {p.LastPacket}");
						foreach (var i in this.packetBuffer)
						{
							connectorProxyService.SendToRemoteSocket(i);
						}

						log.Debug("Reconnect buffer sended.");
						log.Info("Reconnect successfully");
						synchronized = true;
					}

					return PacketContinueAction.Skip;
				}
				else if (packet.IsType(GpsTypes.Ack))
				{
					if (reconnectData != null)
					{
						var p = new GpsAck();
						p.Parse(packet.Paylaod);
						log.Debug($"Remote ack = {p.LastPacket}");
						ProcessAck(p.LastPacket);
					}
					return PacketContinueAction.Skip;
				}
				else if (packet.IsType(GpsTypes.Reject))
				{
					if (reconnectData != null)
					{
						var p = new GpssReject();
						p.Parse(packet.Paylaod);
						log.Warn($"Reconnect rejected. Reason {p.Reason}");
						connectorProxyService.LobbyState.SendMessageForLocalPlayer($"[GProxy] Reconnect rejected. Reason {p.Reason}");
						connectorProxyService.Disconnect(typeof(GProxy));
					}
					return PacketContinueAction.Skip;
				}
			}

			return PacketContinueAction.None;
		}

		public DisconnectContinueAction OnDisconnect(Models.Enums.Source source)
		{
			// Reconnect is tried only when the remote side dropped, the game has started and Init
			// data exists; all other cases end with Dispose.
			if (this.reconnectData != null && source == Models.Enums.Source.Remote && this.connectorProxyService.LobbyState.State == LobbyStatus.Game)
			{
				log.Info("Detected disconnect. Trying reconnect.");
				this.connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Disconnected from remote host. Trying reconnect.");
				this.synchronized = false;
				// The task is created unstarted so the token source can be stored in the field
				// first; the loop reads that field on its first pass.
				var task = CreateReconnectTask();
				var tokenSource = this.reconnectTaskTokenSource = new CancellationTokenSource();
				task.ContinueWith(_ =>
				{
					// Only this task's source is released; a later reconnect may have set its own.
					tokenSource.Dispose();
					Interlocked.CompareExchange(ref this.reconnectTaskTokenSource, null, tokenSource);
				});
				task.Start();
				return DisconnectContinueAction.None;
			}

			// A local close during a game without a prior LeaveGame is reported to every lobby
			// player in a chat message, followed by a LeaveGame with reason Lost.
			if (this.connectorProxyService.LobbyState.State == LobbyStatus.Game && source == Models.Enums.Source.Local && !leaveReqSend)
			{
				connectorProxyService.SendToRemoteSocket(new W3gsChatToHost()
				{
					ToPlayerIds = connectorProxyService.LobbyState.Players.Select(i => i.Key).ToArray(),
					FromPlayerId = connectorProxyService.LobbyState.PlayerId,
					Message = "Local socket closed!!!",
					ExtraFlags = new byte[4],
					Flag = (byte)W3gsMessageFlag.Break
				}.ToPacket());
				connectorProxyService.SendToRemoteSocket(new W3gsLeaveGame()
				{
					Reason = (uint)W3gsLeaveReason.Lost
				}.ToPacket());
			}

			return DisconnectContinueAction.Dispose;
		}

		/// <summary>
		/// Runs every 10 seconds from ackTimer once Init is received, and does nothing while no
		/// remote socket exists.
		/// </summary>
		private void SendAck()
		{
			if (this.connectorProxyService.HasRemoteSocket)
			{
				log.Trace($"Local ack = {this.totalPacketsReceivedFromRemote}");
				this.connectorProxyService.SendToRemoteSocket(new GpsAck() { LastPacket = totalPacketsReceivedFromRemote }.ToPacket());
			}
		}

		/// <summary>
		/// Confirmed packets are those counted but no longer buffered. With 11 counted and 4
		/// buffered, 7 are confirmed, so an ack of 9 drops the 2 oldest and leaves 2. An ack of 20
		/// gives 13, which is clamped to 4 after the warning, and an ack at or below 7 changes
		/// nothing.
		/// </summary>
		private void ProcessAck(uint ack)
		{
			var remotePacketsConfirmed = totalPacketsReceivedFromLocal - (uint)packetBuffer.Count;
			if (ack > remotePacketsConfirmed)
			{
				var remotePacketsUnconfirmed = ack - remotePacketsConfirmed;
				if (remotePacketsUnconfirmed > (uint)packetBuffer.Count)
				{
					log.Warn($"Forward ACK {remotePacketsUnconfirmed} > {packetBuffer.Count}");
					connectorProxyService.LobbyState.SendMessageForLocalPlayer($"Forward ACK {remotePacketsUnconfirmed} > {packetBuffer.Count}");
					remotePacketsUnconfirmed = (uint)packetBuffer.Count;
				}
				while (remotePacketsUnconfirmed > 0)
				{
					packetBuffer.TryDequeue(out WarcraftIIIPacket _);
					remotePacketsUnconfirmed--;
				}
			}
		}

		/// <summary>
		/// Retries until connected or cancelled: each attempt has 15 seconds, and a failure waits 5
		/// seconds, less if cancelled, before the next. Cancellation ends the task with
		/// OperationCanceledException at the top of the loop.
		/// </summary>
		private Task CreateReconnectTask()
		{
			return new Task(() =>
			{
				while (true)
				{
					this.reconnectTaskTokenSource.Token.ThrowIfCancellationRequested();
					var connected = false;
					TcpClient newSocket = null;
					log.Info("Try reconnect . . .");
					connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Try reconnect . . .");
					if (connectorProxyService.Connector.Settings.SocksOptions?.BotConnectViaSocks == true)
					{
						// The timer cancels the connect after 15 seconds; the Wait below then
						// throws, and the catch counts that as a failed attempt.
						using (var abortConnect = new CancellationTokenSource())

						using (var abortTimer = new Timer()
						{
							AutoReset = false,
							Interval = 15_000d,
							Enabled = true
						})
						{
							abortTimer.Elapsed += (_, __) =>
							{
								abortConnect.Cancel();
								abortConnect.Dispose();
								abortTimer.Dispose();
							};
							try
							{
								log.Debug("Connect using socks.");
								var socks = new InitializationSocksService(
									connectorProxyService.Connector,
									connectorProxyService.Connector.Settings.SocksOptions.SocksHost, connectorProxyService.Connector.Settings.SocksOptions.SocksPort
									);
								var task = socks.ConnectBySocks(connectorProxyService.LanGame.RemoteHost, reconnectData.ReconnectPort, abortConnect.Token);
								task.Wait(abortConnect.Token);
								newSocket = task.Result;
								connected = true;
							}
							catch (Exception e)
							{
								log.Info(e, "Connection failed");
								connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Connection failed");
								connectorProxyService.LobbyState.SendMessageForLocalPlayer(e, false);
								connected = false;
							}
						}
					}
					else
					{
						CancellationTokenRegistration registration = default;
						try
						{
							log.Debug("Plain connect.");
							newSocket = new TcpClient();
							var result = newSocket.BeginConnect(
								connectorProxyService.LanGame.RemoteHost,
								reconnectData.ReconnectPort,
								null,
								null
							);
							// Cancelling the reconnect closes the pending socket so the wait below
							// returns early.
							registration = reconnectTaskTokenSource.Token.Register(() => newSocket.Close());

							// On timeout the socket is closed and connected stays false, so the
							// attempt is discarded and retried.
							connected = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(15));
							if (!connected)
							{
								newSocket.Close();
							}
							try
							{
								newSocket.EndConnect(result);
							}
							catch (NullReferenceException)
							{

							}
							// A cancellation raised here is caught below like any other failure;
							// the 5-second wait then returns at once and the check at the top of
							// the loop ends the task.
							this.reconnectTaskTokenSource.Token.ThrowIfCancellationRequested();
						}
						catch (AggregateException e)
						{
							log.Info(e.GetBaseException(), "Connection failed");
							connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Connection failed");
							connectorProxyService.LobbyState.SendMessageForLocalPlayer(e.GetBaseException(), false);
							connected = false;
						}
						catch (Exception e)
						{
							log.Info(e, "Connection failed");
							connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Connection failed");
							connectorProxyService.LobbyState.SendMessageForLocalPlayer(e, false);
							connected = false;
						}
						finally
						{
							registration.Dispose();
						}
					}

					if (connected)
					{
						WarcraftIIISocket newWarcraftIIISocket = new WarcraftIIISocket(newSocket);
						// The new connection first sends the player id and reconnect key, along
						// with how many remote W3Gs packets were received.
						newWarcraftIIISocket.WritePacket(new GpscReconnect()
						{
							PlayerId = reconnectData.PlayerId,
							ReconnectKey = reconnectData.ReconnectKey,
							LastPacket = totalPacketsReceivedFromRemote
						}.ToPacket());
						// The proxy releases the dropped remote side only after OnDisconnect returns.
						SpinWait.SpinUntil(() => !connectorProxyService.HasRemoteSocket, 15_000);
						connectorProxyService.SetupRemoteSocket(newWarcraftIIISocket, true);
						log.Info("Connected.");
						connectorProxyService.LobbyState.SendMessageForLocalPlayer("[GProxy] Connected . . .");
						return;
					}
					else
					{
						newSocket?.Dispose();
						// Waits 5 seconds between attempts, returning early if the reconnect is
						// cancelled.
						this.reconnectTaskTokenSource.Token.WaitHandle.WaitOne(5000);
					}
				}
			});
		}

		private void SendEmptyAction()
		{
			// An IncomingAction with a two-byte zeroed payload, sent only to the local game.
			connectorProxyService.SendToLocalSocket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.IncomingAction, new byte[2]));
		}

		private void StopLagScreen()
		{
			// Each current lagger gets its own StopLag packet.
			foreach (var id in connectorProxyService.LobbyState.Laggers)
			{
				var p = new W3gsStopLag()
				{
					LagTime = 60000,
					PlayerId = id
				};
				connectorProxyService.SendToLocalSocket(p.ToPacket());
			}
		}

		private void StartLagScreen()
		{
			// Sends nothing when no player is lagging; otherwise a single StartLag lists all
			// laggers, each with 60000.
			if (connectorProxyService.LobbyState.Laggers.Count > 0)
			{
				List<W3gsStartLag.LaggerData> data = new List<W3gsStartLag.LaggerData>();
				foreach (var id in connectorProxyService.LobbyState.Laggers)
				{
					data.Add(new W3gsStartLag.LaggerData()
					{
						LagTime = 60000,
						PlayerId = id
					});
				}

				var p = new W3gsStartLag()
				{
					Laggers = data.ToArray()
				};
				connectorProxyService.SendToLocalSocket(p.ToPacket());
			}
		}

		private void ScheduleEmptyActionTimer()
		{
			// Stop before Start restarts the full 60 seconds from now, even if the timer was
			// already counting.
			emptyActionTimer.Stop();
			emptyActionTimer.Interval = 60000;
			emptyActionTimer.Start();
		}


		public void Dispose()
		{
			ackTimer?.Dispose();
			// Cancelling the token source stops a running reconnect loop at its next check.
			reconnectTaskTokenSource?.Cancel();
			reconnectTaskTokenSource?.Dispose();
			reconnectTaskTokenSource = null;
			emptyActionTimer?.Dispose();
		}
	}
}
