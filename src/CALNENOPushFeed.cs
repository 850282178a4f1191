/*
 * Runs a background thread that reads blocks from a push connection, decodes each block into
 * message objects and queues them in _messageQueue, from which a consumer pulls them with
 * GetNextPushFeedMessage. ConnectFeed starts the thread and DisconnectFeed stops it by clearing
 * _run, completing the queue and closing the request. When a read loop ends, the thread reconnects
 * on its own, either by switching server or by testing the endpoint, logging in again and waiting
 * the intervals a Reconnect block supplied. The symbol set is kept locally and sent again after
 * every new connection. Consumers can hand quote and market depth messages back for reuse, and the
 * connection state is mirrored into the server connection's OnlineStatus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace GarteTia {
	/// <summary>
	/// The caller's threads and the feed thread share _messageQueue, _SubscribedSymbols, the two
	/// return pools and _run.
	/// </summary>
	public class CALNENOPushFeed {
		private const string MESSAGE_SOURCE_NAME = "CALNENO-Pushdienst";
		/// <summary>
		/// Reconnect waits are given in seconds, because they are passed to DateTime.AddSeconds.
		/// </summary>
		private const int ReConnectSecondIntervallDefault = 15;
		private const int ReConnectFirstIntervallDefault = 15;
		/// <summary>
		/// If a Reconnect block leaves the first interval at the default and sets the second
		/// interval to this value, the next pass of the feed loop switches server instead of
		/// waiting and retrying.
		/// </summary>
		private const int ReConnectSecondIntervallSwitch = 42;

		/// <summary>
		/// The current push connection. It is replaced after a new login and set to null by
		/// DisconnectFeed, which stops the feed thread's read loops.
		/// </summary>
		private CALNENOPushRequest _request;
		/// <summary>
		/// Passed by ref to TestConnectionAndSetServEndPoint, so it can change to another server.
		/// IsServEndPointOnBackup then decides between the Online and OnBackup status.
		/// </summary>
		private IPEndPoint _servEndPoint;
		private CALNENOSessionInfo _sessionInfo;
		/// <summary>
		/// Updated by each Ping block and passed to every tick and correction reader.
		/// </summary>
		private DateTime _serverDate;
		private int _pushFeedNodeNr;
		/// <summary>
		/// Volatile because DisconnectFeed writes it on the caller's thread while the feed thread
		/// polls it.
		/// </summary>
		private volatile bool _run;
		/// <summary>
		/// Held weakly so the feed does not keep the server connection alive. Every access checks
		/// IsAlive and is wrapped in a try block.
		/// </summary>
		private WeakReference _serverConnection;
		/// <summary>
		/// Set from a Reconnect block and restored to the defaults by ResetReconnetIntervall.
		/// </summary>
		private int _ReConnectFirstIntervall;
		private int _ReConnectSecondIntervall;
		private string _ReConnectText;
		private Thread _feedThread;
		/// <summary>
		/// Replaced in ConnectFeed, because a BlockingCollection cannot accept items again after
		/// CompleteAdding.
		/// </summary>
		private BlockingCollection<CALNENOPushFeedMessage> _messageQueue = new BlockingCollection<CALNENOPushFeedMessage>(new ConcurrentQueue<CALNENOPushFeedMessage>());
		/// <summary>
		/// Pool of quote messages returned by consumers, which the reader fills again.
		/// ReturnFeedMessage caps it at 10000.
		/// </summary>
		private readonly BlockingCollection<CALNENOQuoteTickMessage> _returnedQuoteMessages = new BlockingCollection<CALNENOQuoteTickMessage>(new ConcurrentQueue<CALNENOQuoteTickMessage>());
		private readonly BlockingCollection<CALNENOMarketDepthMessage> _returnedMarketDepthMessages = new BlockingCollection<CALNENOMarketDepthMessage>(new ConcurrentQueue<CALNENOMarketDepthMessage>());
		/// <summary>
		/// Used only as a set of symbol numbers; every value is 1. It is locked on its own
		/// instance.
		/// </summary>
		private Dictionary<int, int> _SubscribedSymbols;
		/// <summary>
		/// Cancelled by DisconnectFeed to wake a consumer blocked in GetNextPushFeedMessage.
		/// </summary>
		private CancellationTokenSource _MessageQueueCTS = new CancellationTokenSource();

		/// <summary>
		/// Does not start the thread; ConnectFeed has to be called afterwards.
		/// </summary>
		internal CALNENOPushFeed(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint, DateTime serverDate, CALNENOServerConnection serverConnection) {
			_sessionInfo = sessionInfo;
			_servEndPoint = servEndPoint;
			_serverDate = serverDate;
			_pushFeedNodeNr = 0;
			_serverConnection = new WeakReference(serverConnection);
			_run = true;
			this.Connected = false;
			this.ResetReconnetIntervall();
			_SubscribedSymbols = new Dictionary<int, int>();
		}

		/// <summary>
		/// Restores the default intervals, so the values from a Reconnect block are used for one
		/// wait only.
		/// </summary>
		private void ResetReconnetIntervall() {
			_ReConnectFirstIntervall = ReConnectFirstIntervallDefault;
			_ReConnectSecondIntervall = ReConnectSecondIntervallDefault;
			_ReConnectText = "";
		}

		public bool Connected { get; private set; }

		/// <summary>
		/// Starts only when no feed thread exists. FeedProc clears _feedThread once the loop ends,
		/// so ConnectFeed after DisconnectFeed works only once the old thread has finished. A fresh
		/// token source and queue are needed because DisconnectFeed cancelled and completed the old
		/// ones.
		/// </summary>
		public void ConnectFeed() {
			if (_feedThread == null) {
				_feedThread = new Thread(new ParameterizedThreadStart(FeedProc));
				_feedThread.Name = "PushFeedLoader";
				_MessageQueueCTS = new CancellationTokenSource();
				_run = true;
				_messageQueue = new BlockingCollection<CALNENOPushFeedMessage>(new ConcurrentQueue<CALNENOPushFeedMessage>());
				_feedThread.Start(this);
			}
		}

		/// <summary>
		/// The order of steps matters. _run is cleared first so the loops exit. Offline is queued
		/// before CompleteAdding, since Add throws InvalidOperationException after it. The request
		/// is closed so a blocking read returns. If the feed thread still adds to the completed
		/// queue, the exception reaches the outer catch in DoFeedWork and ends the thread. This
		/// method always returns true.
		/// </summary>
		public Boolean DisconnectFeed() {
			_run = false;

			if (!_messageQueue.IsAddingCompleted) {
				_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, CALNENOPushFeedOnlineStatusTypes.Offline));
			}

			if (_request != null) {
				_request.CloseRequest();
			}
			_request = null;

			_messageQueue.CompleteAdding();
			_MessageQueueCTS.Cancel();
			try {
				if (_serverConnection.IsAlive) {
					(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline;
				}
			} catch (Exception) {
				// can happen when OnlineStatus is already deleted
			}

			return true;
		}

		/// <summary>
		/// Waits in 10 second slices until a message arrives. Returns null once the token is
		/// cancelled, or once the queue is completed and empty.
		/// </summary>
		public CALNENOPushFeedMessage GetNextPushFeedMessage() {
			CALNENOPushFeedMessage m = null;
			bool loop = true;
			while ((loop) && (m == null) && (!_messageQueue.IsCompleted)) {
				try {
					_messageQueue.TryTake(out m, 10000, _MessageQueueCTS.Token);
				} catch (System.OperationCanceledException) {
					loop = false;
				}
			}
			return m;
		}

		/// <summary>
		/// LongCount is the LINQ extension, so it enumerates a snapshot of the queue instead of
		/// reading Count.
		/// </summary>
		public long GetMessageQueueLen() {
			if (_messageQueue == null) {
				return 0;
			}
			return _messageQueue.LongCount();
		}

		/// <summary>
		/// The symbol is recorded locally before the request is sent, so it is sent again after a
		/// reconnect even if this request fails. Duplicates are ignored. Each call builds a new
		/// user request from the current session and endpoint.
		/// </summary>
		public bool SubscribeSymbol(int symbolNo) {
			CALNENOUserRequest userRequest = new CALNENOUserRequest(_sessionInfo, _servEndPoint);
			Monitor.Enter(_SubscribedSymbols);
			if (!_SubscribedSymbols.ContainsKey(symbolNo)) {
				_SubscribedSymbols.Add(symbolNo, 1);
			}
			Monitor.Exit(_SubscribedSymbols);
			return userRequest.SubscribeSymbol(symbolNo);
		}

		/// <summary>
		/// Adds every symbol in the list to the local set under a single lock, then sends the whole
		/// list in one request.
		/// </summary>
		public bool SubscribeSymbol(List<int> listSymbolNo) {
			CALNENOUserRequest userRequest = new CALNENOUserRequest(_sessionInfo, _servEndPoint);
			Monitor.Enter(_SubscribedSymbols);
			foreach (int symbolNo in listSymbolNo) {
				if (!_SubscribedSymbols.ContainsKey(symbolNo)) {
					_SubscribedSymbols.Add(symbolNo, 1);
				}
			}
			Monitor.Exit(_SubscribedSymbols);
			return userRequest.SubscribeSymbol(listSymbolNo);
		}

		/// <summary>
		/// Removing a symbol that was never subscribed leaves the set unchanged, and the request is
		/// still sent.
		/// </summary>
		public bool UnsubscribeSymbol(int symbolNo) {
			CALNENOUserRequest userRequest = new CALNENOUserRequest(_sessionInfo, _servEndPoint);
			Monitor.Enter(_SubscribedSymbols);
			_SubscribedSymbols.Remove(symbolNo);
			Monitor.Exit(_SubscribedSymbols);
			return userRequest.UnsubscribeSymbol(symbolNo);
		}

		public bool UnsubscribeSymbol(List<int> listSymbolNo) {
			CALNENOUserRequest userRequest = new CALNENOUserRequest(_sessionInfo, _servEndPoint);
			Monitor.Enter(_SubscribedSymbols);
			foreach (int symbolNo in listSymbolNo) {
				_SubscribedSymbols.Remove(symbolNo);
			}
			Monitor.Exit(_SubscribedSymbols);
			return userRequest.UnsubscribeSymbol(listSymbolNo);
		}

		/// <summary>
		/// Clears the local set, so no symbols are sent again after the next reconnect.
		/// </summary>
		public bool UnsubscribeAllSymbols() {
			CALNENOUserRequest userRequest = new CALNENOUserRequest(_sessionInfo, _servEndPoint);
			Monitor.Enter(_SubscribedSymbols);
			_SubscribedSymbols.Clear();
			Monitor.Exit(_SubscribedSymbols);
			return userRequest.UnsubscribeAllSymbols();
		}

		/// <summary>
		/// Static entry point for the thread. It clears _feedThread when the work ends, which lets
		/// ConnectFeed start a new thread.
		/// </summary>
		private static void FeedProc(object context) {
			CALNENOPushFeed pushFeed = (CALNENOPushFeed)context;
			pushFeed.DoFeedWork();
			pushFeed._feedThread = null;
		}

		/// <summary>
		/// Consumers hand back processed messages here. The feed thread passes them as the ref
		/// argument to the read methods so they can be filled again. Indikativ quotes are not kept.
		/// Once a pool holds 10000 items, further returns are dropped, and other message types are
		/// ignored.
		/// </summary>
		public void ReturnFeedMessage(CALNENOPushFeedMessage qtm) {
			switch (qtm.MessageType) {
				case CALNENOPushFeedMessageTypes.Quote: {
						if (_returnedQuoteMessages.Count < 10000) {
							CALNENOQuoteTickMessage tm = qtm as CALNENOQuoteTickMessage;
							if (tm != null && tm.QuoteType != CALNENOQuoteTypes.Indikativ) {
								_returnedQuoteMessages.Add(tm);
							}
						}
					}
					break;

				case CALNENOPushFeedMessageTypes.MarketDepth: {
						if (_returnedMarketDepthMessages.Count < 10000) {
							_returnedMarketDepthMessages.Add(qtm as CALNENOMarketDepthMessage);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Returns the live server connection, or null if it is gone or access throws.
		/// </summary>
		private CALNENOServerConnection GetConnection() {
			try {
				if (_serverConnection.Target == null) {
					System.Diagnostics.Debugger.Launch();
				}
				return _serverConnection.Target as CALNENOServerConnection;

			} catch {}
			return null;
		}

		/// <summary>
		/// Each pass of the outer loop first connects. The first pass uses the current request;
		/// later passes either switch server or test the endpoint, log in again and wait. The inner
		/// loop then reads blocks until ReadBlock fails or _run is cleared, after which the status
		/// goes to Offline and the next pass begins. Any exception ends the thread with status
		/// Offline.
		/// </summary>
		private void DoFeedWork() {
			// Only a starting value; ReadBlock sets the real block type.
			CALNENOPushBlockType blockType = CALNENOPushBlockType.Last;

			this.Connected = true;
			try {
				if (_serverConnection.IsAlive) {
					(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Online;
				}
			} catch { }
			bool firstConnection = true;
			// False means the next block read successfully publishes the online status and sends
			// the subscriptions again.
			bool firstOnlineStatusMessage = false;
			CALNENOPushFeedOnlineStatusTypes onlineStatus = CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online;
			try {
				while (_run) {
					if (firstConnection) {
						try {
							if (_serverConnection.IsAlive) {
								(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Connecting;
							}
						} catch { }
						_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, CALNENOPushFeedOnlineStatusTypes.Connecting));
						// On the first pass an existing request, if any, is closed before
						// ConnectFeed is called on it again.
						if (_request == null) {
							_request = new CALNENOPushRequest(_sessionInfo, _servEndPoint);
						} else {
							_request.CloseRequest();
						}
						this.Connected = _request.ConnectFeed();
						firstConnection = false;

						onlineStatus = CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online;
						try {
							if (_serverConnection.IsAlive) {
								(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = onlineStatus;
							}
						} catch { }
						firstOnlineStatusMessage = false;
					} else {
						firstOnlineStatusMessage = false;
						// Only a Reconnect block can make this true, and ResetReconnetIntervall
						// clears it right away, so the switch happens once per such block.
						if ((_ReConnectFirstIntervall == ReConnectFirstIntervallDefault) && (_ReConnectSecondIntervall == ReConnectSecondIntervallSwitch)) {
							#region SwitchServer Connection
							ResetReconnetIntervall();

							try {
								if (_serverConnection.IsAlive) {
									(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Connecting;
								}
							} catch { }
							_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, CALNENOPushFeedOnlineStatusTypes.Connecting));

							// The existing request and session are reused here without a new
							// login.
							if ((CALNENOConnectionHelper.TestConnectionAndSetServEndPoint(ref _servEndPoint) == CALNENOConnectionHelper.ServerEndPointResult.OK) && (_run) && (_request != null)) {
								_request.CloseRequest();

								if (_request != null) {
									this.Connected = _request.ConnectFeed();

									onlineStatus = CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online;
									try {
										if (_serverConnection.IsAlive) {
											(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = onlineStatus;
										}
									} catch { }
								}
							}
							#endregion
						} else {
							#region ReConnect
							// True while no Reconnect block has changed the first interval since
							// the last reset.
							bool isFirstPing = _ReConnectFirstIntervall == ReConnectFirstIntervallDefault;

							try {
								if (_serverConnection.IsAlive) {
									(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Connecting;
								}
							} catch { }
							_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, CALNENOPushFeedOnlineStatusTypes.Connecting));

							// Ping Priamry Server of Backup Connection one time. 
							if ((isFirstPing) && (CALNENOConnectionHelper.TestConnectionAndSetServEndPoint(ref _servEndPoint) == CALNENOConnectionHelper.ServerEndPointResult.OK) && (_run) && (_request != null)) {
								CALNENOServerConnection sc;
								CALNENOUserInfo ui;
								bool bLogin;

								_request.CloseRequest();

								bLogin = false;
								if (_request != null) {
									try {
										if (_serverConnection.IsAlive) {
											sc = _serverConnection.Target as CALNENOServerConnection;
											ui = sc.GetUserInfo();
											// Logs in again with the stored credentials. The new
											// session replaces _sessionInfo, so the new request
											// and later subscription calls use it.
											bLogin = sc.Login(ui.Username, ui.Password);
											if (bLogin) {
												_sessionInfo = sc.SessionInfo;
											}
										}
									} catch {
										bLogin = false;
									}
									if (bLogin) {
										// A new request is built with the new session instead of
										// reusing the closed one.
										_request = new CALNENOPushRequest(_sessionInfo, _servEndPoint);
										this.Connected = _request.ConnectFeed();

										onlineStatus = CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online;
										try {
											if (_serverConnection.IsAlive) {
												(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = onlineStatus;
											}
										} catch { }
									}
								}
							}

							if (!this.Connected && _run) {
								try {
									if (_serverConnection.IsAlive) {
										(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline_AutoReconnect_Pending;
									}
								} catch (Exception) {
								}
								DateTime start = DateTime.Now;
								// The stop time is computed before the reset, so a server-given
								// first interval applies once. For example, first=60 and second=30
								// gives a 60 s wait, but each later failed endpoint test waits the
								// default 15 s, because the reset already ran.
								DateTime stop = start.AddSeconds(_ReConnectFirstIntervall);
								ResetReconnetIntervall();
								do {
									onlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline_AutoReconnect_Pending;
									// The stop time is carried in the message so a consumer can
									// show when the next attempt happens.
									_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, onlineStatus, stop));

									// Wait _ReConnectFirstIntervall / _ReConnectSecondIntervall secunds
									while (_run && DateTime.Now < stop) {
										Thread.Sleep(100);
									}

									if (_run) {
										try {
											if (_serverConnection.IsAlive) {
												(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Connecting;
											}
										} catch { }
										_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, CALNENOPushFeedOnlineStatusTypes.Connecting));

										if (CALNENOConnectionHelper.TestConnectionAndSetServEndPoint(ref _servEndPoint) == CALNENOConnectionHelper.ServerEndPointResult.OK) {
											if ((_run) && (_request != null)) {
												CALNENOServerConnection sc;
												CALNENOUserInfo ui;
												bool bLogin;
												_request.CloseRequest();

												bLogin = false;
												if (_request != null) {
													try {
														if (_serverConnection.IsAlive) {
															sc = _serverConnection.Target as CALNENOServerConnection;
															ui = sc.GetUserInfo();
															bLogin = sc.Login(ui.Username, ui.Password);
															if (bLogin) {
																_sessionInfo = sc.SessionInfo;
															}
														}
													} catch {
														bLogin = false;
													}

													if (bLogin) {
														_request = new CALNENOPushRequest(_sessionInfo, _servEndPoint);
														this.Connected = _request.ConnectFeed();

														onlineStatus = CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online;
														try {
															if (_serverConnection.IsAlive) {
																(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = onlineStatus;
															}
														} catch { }
													}
												}
											}
										} else {
											// The endpoint test failed, so a new wait of
											// _ReConnectSecondIntervall seconds starts from now.
											start = DateTime.Now;
											stop = start.AddSeconds(_ReConnectSecondIntervall);
										}
									}

									// A successful reconnect leaves the wait loop; otherwise it
									// repeats with a new pending message while _run is set.
									if (this.Connected) {
										break;
									}
								} while (_run);
							}
							#endregion
						}
					}

					// ReadBlock sets blockType and returns false when the connection ends or
					// fails, which ends this pass.
					while (_run && (_request != null) && (_request.ReadBlock(ref blockType))) {
						// The first block after a connection confirms it works. The status is
						// published and the stored subscriptions are sent over the new session.
						if (!firstOnlineStatusMessage) {
							try {
								if (_serverConnection.IsAlive) {
									(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = onlineStatus;
								}
							} catch { }
							if (_messageQueue != null) {
								_messageQueue.Add(new CALNENOPushFeedConnectionMessage(MESSAGE_SOURCE_NAME, onlineStatus));
							}
							firstOnlineStatusMessage = true;

							// The keys are copied under the lock so Subscribe and Unsubscribe
							// calls from other threads cannot change the set while it is
							// enumerated.
							Monitor.Enter(_SubscribedSymbols);
							List<int> subscribedSymbols = _SubscribedSymbols.Keys.ToList();
							Monitor.Exit(_SubscribedSymbols);
							SubscribeSymbol(subscribedSymbols);
						}

						// MinValue serves as the previous timestamp for the first tick in each
						// block.
						DateTime returnTime = DateTime.MinValue;

						switch (blockType) {
							case CALNENOPushBlockType.Last:
							case CALNENOPushBlockType.Ask:
							case CALNENOPushBlockType.Bid:
							case CALNENOPushBlockType.OpenInterest:
							case CALNENOPushBlockType.OFF_MARKET:
							case CALNENOPushBlockType.Retail: {
									CALNENOQuoteTickMessage quoteTickMessage = null;
									// Takes a recycled message if one exists; otherwise
									// quoteTickMessage stays null.
									_returnedQuoteMessages.TryTake(out quoteTickMessage);
									DateTime lastEmittedTimestamp = returnTime;
									CALNENOQuoteTypes qt = CALNENOQuoteTypes.Bezahlt;
									switch (blockType) {
										case CALNENOPushBlockType.Last: qt = CALNENOQuoteTypes.Bezahlt; break;
										case CALNENOPushBlockType.Ask: qt = CALNENOQuoteTypes.Brief; break;
										case CALNENOPushBlockType.Bid: qt = CALNENOQuoteTypes.Geld; break;
										case CALNENOPushBlockType.OpenInterest: qt = CALNENOQuoteTypes.OpenInterest; break;
										case CALNENOPushBlockType.OFF_MARKET: qt = CALNENOQuoteTypes.OFF_MARKET; break;
										case CALNENOPushBlockType.Retail: qt = CALNENOQuoteTypes.Retail; break;
									}
									// Each call reads one tick into the ref message and receives
									// the previous tick's time. After enqueuing, the message
									// belongs to the consumer, so the variable is cleared and
									// another recycled message is taken.
									while (_request.ReadQuoteTickMessage(_serverDate, qt, ref quoteTickMessage, lastEmittedTimestamp)) {
										_messageQueue.Add(quoteTickMessage);
										lastEmittedTimestamp = quoteTickMessage.QuoteTick.Time;
										quoteTickMessage = null;
										_returnedQuoteMessages.TryTake(out quoteTickMessage);
									}
									// A recycled message that was not filled goes back into the
									// pool.
									if (quoteTickMessage != null) {
										_returnedQuoteMessages.Add(quoteTickMessage);
									}
								}
								break;

							case CALNENOPushBlockType.Auktion: {
									CALNENOAuctionTickMessage auctionTickMessage = null;
									DateTime lastEmittedTimestamp = returnTime;
									// Auction ticks are not pooled; a new message is read each
									// time.
									while (_request.ReadAuctionTickMessage(_serverDate, ref auctionTickMessage, lastEmittedTimestamp)) {
										_messageQueue.Add(auctionTickMessage);
										lastEmittedTimestamp = auctionTickMessage.QuoteTick.Time;
										auctionTickMessage = null;
									}
								}
								break;

							case CALNENOPushBlockType.BestAsk:
							case CALNENOPushBlockType.BestBid: {
									CALNENOMarketDepthMessage marketDepthMessage = null;
									_returnedMarketDepthMessages.TryTake(out marketDepthMessage);
									DateTime lastEmittedTimestamp = returnTime;
									// Brief is the default, so only BestBid needs a case.
									CALNENOQuoteTypes qt = CALNENOQuoteTypes.Brief;
									switch (blockType) {
										case CALNENOPushBlockType.BestBid: qt = CALNENOQuoteTypes.Geld; break;
									}
									while (_request.ReadMarketDepthMessage(_serverDate, qt, ref marketDepthMessage, lastEmittedTimestamp)) {
										_messageQueue.Add(marketDepthMessage);
										lastEmittedTimestamp = marketDepthMessage.QuoteTick.Time;
										// TryTake sets marketDepthMessage to null when the pool is
										// empty, so the next read starts from nothing.
										_returnedMarketDepthMessages.TryTake(out marketDepthMessage);
									}
									if (marketDepthMessage != null) {
										_returnedMarketDepthMessages.Add(marketDepthMessage);
									}
								}
								break;

							case CALNENOPushBlockType.Messages: {
									CALNENOInfoMessage infoMessage = null;
									if (_request.ReadMessage(out infoMessage)) {
										_messageQueue.Add(infoMessage);
									}
								}
								break;

							case CALNENOPushBlockType.News: {
									CALNENONewsMessage newsMessage = null;
									// Reads every news item in the block, and only queues those
									// that IsAllowedNews accepts.
									while (_request.ReadNewsMessage(out newsMessage)) {
										if (CALNENONewsLoader.IsAllowedNews(newsMessage.NewsMsg)) {
											_messageQueue.Add(newsMessage);
										}
									}
								}
								break;

							case CALNENOPushBlockType.LimitUpdate: {
									CALNENOAlertUpdateMessage alertMessage = null;
									if (_request.ReadAlertUpdateMessage(out alertMessage)) {
										_messageQueue.Add(alertMessage);
									}
								}
								break;

							case CALNENOPushBlockType.LimitTrigger: {
									CALNENOAlertTriggerMessage alertTriggerMessage = null;
									if (_request.ReadLimitTriggerMessage(out alertTriggerMessage)) {
										_messageQueue.Add(alertTriggerMessage);
									}
								}
								break;

							// A Ping block carries the server date and the push feed node number
							// as two Int32 values.
							case CALNENOPushBlockType.Ping: {
									try {
										CALNENOPingMessage pm = new CALNENOPingMessage();
										_serverDate = TPRLPDateTimeConverter.LPDate2DateTime(_request.DataIn.ReadInt32());
										pm.ServerDate = _serverDate;
										_pushFeedNodeNr = _request.DataIn.ReadInt32();
										pm.PushFeedNodeNr = _pushFeedNodeNr;
										_messageQueue.Add(pm);
									} catch (Exception) {
										CALNENOPingMessage pm = new CALNENOPingMessage();
										_serverDate = DateTime.Now;
										pm.ServerDate = _serverDate;
										_messageQueue.Add(pm);
									}
								}
								break;

							case CALNENOPushBlockType.HandelsPhase: {
									CALNENOTradePhaseMessage message;
									if (_request.ReadPhaseMessage(out message)) {
										_messageQueue.Add(message);
									}
								}
								break;

							case CALNENOPushBlockType.Korrektur: {
									CALNENOPushCorrectionType ct;
									int newSymbolNo;
									// The signature gives the correction kind and a new symbol
									// number. The number is used only for the Symbol kind, and any
									// other kind reads nothing further.
									if (_request.ReadCorrectionSignature(out ct, out newSymbolNo)) {
										switch (ct) {
											case CALNENOPushCorrectionType.Open: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.Open, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.High: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.High, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.Low: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.Low, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.Volume: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.Volume, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.UpdateNotification_Open: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.UpdateNotificationOpen, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.UpdateNotification_High: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.UpdateNotificationHigh, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.UpdateNotification_Low: {
													CALNENOCorrectionMessage correctionMessage = null;
													if (_request.ReadCorrectionMessage(_serverDate, CALNENOQuoteCorrectionTypes.UpdateNotificationLow, out correctionMessage)) {
														_messageQueue.Add(correctionMessage);
													}
												}
												break;

											case CALNENOPushCorrectionType.Symbol:
												CALNENOSymbolUpdateMessage updateMessage = null;
												if (_request.ReadSymbolCorrection(out updateMessage)) {
													// The symbol read from the block gets the number
													// from the signature before it is queued.
													updateMessage.Symbol.SymbolNo = newSymbolNo;
													_messageQueue.Add(updateMessage);
												}
												break;
										}
									}
								}
								break;

							case CALNENOPushBlockType.Reconnect: {
									CALNENOReconnectMessage reconnectMessage = null;
									// The stored intervals take effect only when this read loop
									// ends and the outer loop chooses between switching server and
									// waiting.
									if (_request.ReadReconnect(out reconnectMessage)) {
										_ReConnectFirstIntervall = reconnectMessage.FirstIntervall;
										_ReConnectSecondIntervall = reconnectMessage.SecondIntervall;
										_ReConnectText = reconnectMessage.OptionalText;
									}
								}
								break;
						}
					}

					// The read loop ended, so the status goes to Offline; the outer loop then
					// reconnects if _run is still set.
					this.Connected = false;
					try {
						if (_serverConnection.IsAlive) {
							(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline;
						}
					} catch (Exception) {
						// can happen when OnlineStatus is already deleted
					}
				}
			} catch  (Exception) {
				// Any exception from the loop, including an Add to a queue already completed by
				// DisconnectFeed, lands here and ends the thread.
				try {
					this.Connected = false;
					if (_serverConnection.IsAlive) {
						(_serverConnection.Target as CALNENOServerConnection).OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline;
					}
				} catch { }
			}
		}
	}
}
