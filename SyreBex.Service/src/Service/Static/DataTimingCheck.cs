/*
 * Runs two background polling loops, each ending when ShareData.TaskCancelToken is cancelled and
 * each logging and swallowing exceptions so it keeps going. One loop refreshes the access token
 * once it is old enough and derives the offline flag from token state plus push-channel status.
 * The other refreshes the user's storage space at an interval that depends on how much space is
 * left. Last refresh times are kept in ValidData under "AT" and "UserSpace". The state properties
 * raise their events only on a change, and the space loop blocks on an AutoResetEvent whenever a
 * query returns null, until a later successful QuerySpace sets it.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Common.Enum;
using SyreBex.Service.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SyreBex.Service.SyncCommunicate;



namespace SyreBex.Service.Static
{
	/// <summary>
	/// Timed storage space detection, AT check
	/// </summary>
	public class DataTimingCheck
	{
		/// <summary>
		/// Backing field of ATLost, read directly by the AT loop when it computes IsOffLine.
		/// </summary>
		private static bool atIsLost = false;
		/// <summary>
		/// Result of the most recent CheckNet in the AT loop, kept only to compute IsOffLine.
		/// </summary>
		private static bool networkIsOff = false;
		/// <summary>
		/// Store data such as AT and UserSpace
		/// </summary>
		public static Dictionary<string, DateTime> ValidData = new Dictionary<string, DateTime>();

		#region Network status

		private static bool _isOffLine = false;
		/// <summary>
		/// Is offline
		/// </summary>
        public static bool IsOffLine
		{
			get { return _isOffLine; }
			// Acts only on a real change, so the loop assigning the same value every second raises
			// no events and writes no logs. Going offline raises OffLine; coming online refreshes
			// the local IPv4 address, raises OnLine and starts a CheckServer sync. Both directions
			// push the new status over IPC.
			private set
			{
				if (_isOffLine != value)
				{
					_isOffLine = value;

					if (_isOffLine)
					{
						BiLogManager.Instance.OperateLog(UpLogType.NetworkDisconected);

						OffLine?.Invoke();
						LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.NetworkDisconected,
							"DataTimingCheck", "IsOffLine",
							Pairing.PairedWith("IsOffLine", _isOffLine));
					}
					else
					{
						// The address is refreshed before OnLine runs, so handlers see the current
						// address.
						ShareData.ILocalIPv4 = NetHelper.GetLocalIPv4();
						BiLogManager.Instance.OperateLog(UpLogType.NetworkConected);
						OnLine?.Invoke();

						LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.NetworkDisconected, "DataTimingCheck", "IsOffLine",
							Pairing.PairedWith("IsOffLine", _isOffLine));
						LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.NetworkDisconected, "DataTimingCheck", "IsOffLine", "offine=>online，Begin Sync and Upload");
						SyncHelper.Sync(SyncType.CheckServer);
					}
					//E-next and PC client status linkage
					IPCClient.GetInstance().PushStatusCommand((int)LinkageParm.NetworkStatus, _isOffLine);
				}
			}
		}


		/// <summary>
		/// Access credentials whether they are expired
		/// </summary>
		public static bool ATLost
		{
			get { return atIsLost; }
			// LostAt is raised only on a false-to-true transition; clearing the flag raises
			// nothing.
			private set
			{
				if (atIsLost != value)
				{
					atIsLost = value;
					if (value)
					{
						LostAt?.Invoke();
					}
				}
			}
		}

		/// <summary>
		/// E-avoid Dangerous operations
		/// </summary>
		private static bool _isNeedRestart = false;

		/// <summary>
		/// Shared by IsNeedRestart and ATCheckAndUpdate, so a token refresh and a restart-flag
		/// change never run at the same time.
		/// </summary>
		private static object locker = new object();

		/// <summary>
		/// E-avoid Dangerous operations
		/// </summary>
		public static bool IsNeedRestart
		{
			get
			{
				lock (locker)
				{
					return _isNeedRestart;
				}
			}

			set
			{
				lock (locker)
				{
					if (_isNeedRestart != value)
					{
						_isNeedRestart = value;
						if (value)
						{
							// NeedReStart handlers run on the setting thread while locker is still
							// held.
							NeedReStart?.Invoke();
						}
					}
				}
			}
		}

		#endregion

		#region AT

		/// <summary>
		/// Timed check AT
		/// </summary>
		public static void CheckATAndUpdate()
		{
			// Each pass sleeps one second, refreshes the token if due, then sets IsOffLine from
			// token loss or a failed network check.
			Task.Run(() =>
			{
				while (!ShareData.TaskCancelToken.IsCancellationRequested)
				{

					try
					{
						Thread.Sleep(TimeSpan.FromSeconds(1));

						// The first pass seeds the timestamp with the current time, so with a
						// non-empty token the first refresh waits a full RefreshATTime.
						if (!ValidData.ContainsKey("AT"))
						{
							ValidData.Add("AT", DateTime.Now);
						}

						ATCheckAndUpdate(ValidData["AT"]);

						networkIsOff = !CheckNet();

                        // Example: the token is valid but the push channel reports offline, so
                        // networkIsOff is true and IsOffLine becomes true.
                        IsOffLine = (atIsLost || networkIsOff);

					}
					catch (Exception e)
					{
						LogHelper.WriteErrorLog(e);
					}
					}
			});
		}

		 
		/// <summary>
		/// activate line test
		/// </summary>
		/// <returns></returns>
		static bool CanConnection(string Url)
		{
			// No request is made while the token is lost or a restart is pending.
			if (!CheckAllowHttpRequest())
			{
				return false;
			}

			bool flg = false;  //Default Unlink
			HttpWebRequest connectionHttp;
			connectionHttp = (HttpWebRequest)WebRequest.Create(Url);  //Create an HttpWebRequest object  
			try
			{
				// Only a 200 response counts as connected; any thrown exception, including
				// WebException for error statuses, yields false.
				flg = (((HttpWebResponse)connectionHttp.GetResponse()).StatusCode == HttpStatusCode.OK);
			}
			catch
			{
				flg = false;   //The request fails and returns false if it does not connect the network
			}
			return flg;
		}

		//Is the connection ok
		static bool CanConnectionBaidu()
		{
			string netUrl = ShareData.PcclientProperties.CheckNetUrl;
			if (!string.IsNullOrEmpty(ShareData.PcclientProperties?.CheckNetUrl))
			{
				netUrl = ShareData.PcclientProperties?.CheckNetUrl;
			}
			if (CanConnection(netUrl))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// network status check
		/// </summary>
		/// <returns></returns>
		public static bool CheckNet()
		{
			// Feeds the push channel's online status to CheckNetHelper and returns its resulting
			// OnlineStatus; no HTTP probe is made here.
			CheckNetHelper.Instance.SetPushStatus(AppManager.Instance.Push.GetOnLineStatus());
			return CheckNetHelper.Instance.OnlineStatus;

		}

        /// <summary>
        /// Access credentials verification method http request network status inspection method 
        /// </summary>
        /// <returns></returns>
        public static bool CheckAllowHttpRequest()
		{
			// Also marks the HTTP status as down in CheckNetHelper before refusing.
			if (ATLost || IsNeedRestart)
			{
				CheckNetHelper.Instance.SetHttpStatus(false);
				return false;
			}
			return true;
		}


        /// <summary>
        /// Periodic spatial detection
        /// </summary>
        public static void CheckSpaceAndUpdate()
		{
			// Space loop: with a stored timestamp it checks whether a refresh is due; without one
			// it runs a full query. Between passes it sleeps one second.
			Task.Run(() =>
			{
				while (!ShareData.TaskCancelToken.IsCancellationRequested)
				{
					try
					{
						if (ValidData.ContainsKey("UserSpace"))
						{
							SpaceCheckAndUpdate(ValidData["UserSpace"]);
						}
						else
						{
							if (QuerySpace(true) == null)
							{
								LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.ControlException, "DataTimingCheck", "CheckSpaceAndUpdate", "_queueWaitHandle WaitOne");
								// Blocks this loop, with no timeout, until some QuerySpace call
								// succeeds and sets the handle.
								_queueWaitHandle.WaitOne();
							}
						}
						Thread.Sleep(TimeSpan.FromSeconds(1));
					}
					catch (Exception e)
					{
						LogHelper.WriteErrorLog(e);
					}
				}
			});

		}


		/// <summary>
		/// Update AT
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="isCheckTime"></param>
		public static bool ATCheckAndUpdate(DateTime startTime, bool isCheckTime = true)
		{
			lock (locker)
			{
				// ATLost is set only in this method, so once it is true it stays true, and every
				// later call returns false without contacting the server.
				if (ATLost)
				{
					return !ATLost;
				}

				// Passing isCheckTime false forces a refresh. The logout path in LoginBySDK uses
				// this to confirm the login is still valid.
				if (isCheckTime)
				{
					if (!string.IsNullOrEmpty(ShareData.UserInfo.AT))
					{
						//Obtain AT after expiration

						//Determine if you have reached the update AT time
						TimeSpan diffFireTime = DateTime.Now - startTime;

						// Example: with RefreshATTime 30 and a token refreshed 10 minutes ago, the
						// method returns early; after 31 minutes it refreshes. An empty token
						// skips this wait.
						if (diffFireTime.TotalMinutes < ShareData.PcclientProperties.RefreshATTime)
						{
							return !ATLost;
						}
					}
				}

				// A null result leaves both the token and ATLost untouched. A result with an empty
				// token marks the token lost.
				ResultAT atResult = RTChangeAT.GetAT(ShareData.UserInfo.RT);
				if (atResult != null && !string.IsNullOrEmpty(atResult.token))
				{
					ShareData.UserInfo.AT = atResult.token;
					// Resets the refresh clock that the AT loop passes back in as startTime.
					ValidData["AT"] = DateTime.Now;

					ATLost = false;
				}
				else if (atResult != null && string.IsNullOrEmpty(atResult.token))
				{
					ATLost = true;
				}

                //E-sync email checked or the sync start is based on AT
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen && atResult != null && !string.IsNullOrEmpty(atResult.token))
                {
					// The new token is pushed over IPC only when the sync switch is open and a
					// token was actually obtained.
					LogHelper.WriteDebugLog("ATCheckAndUpdate Start :" + ShareData.IsSyreBexConnectToDrive);
					IPCClient.GetInstance().PushMessageCommand((int)LinkageParm.AccessToken, atResult.token);
					LogHelper.WriteDebugLog("ATCheckAndUpdate :" + ShareData.IsSyreBexConnectToDrive);

                }
				LogHelper.WriteTraceLog("Updated AT has been pushedIsSyncSwitchOpen:" + ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen + "atResult=null?:" + (atResult == null) + "token is null:" + string.IsNullOrEmpty(atResult?.token));
			}
			return !ATLost;
		}

		#endregion

		#region Storage space

		/// <summary>
		/// Query storage space update
		/// </summary>
		static void SpaceCheckAndUpdate(DateTime startTime)
		{
			// SpaceQueryInfo is read as "k:v" pairs separated by ';', with k in MiB of free space
			// and v in seconds between refreshes. A parse error or duplicate key throws inside the
			// try, which leaves spaceOutcome null and falls back to the built-in tiers.
			Dictionary<int, int> spaceRes = new Dictionary<int, int>();
			IOrderedEnumerable<KeyValuePair<int, int>> spaceOutcome = null;
			//Initialize the correspondence of different space sizes and polling times
			if (ShareData.PcclientProperties != null && ShareData.PcclientProperties.SpaceQueryInfo != null)
			{
				string sqInfo = ShareData.PcclientProperties.SpaceQueryInfo;
				try
				{
					foreach (string info in sqInfo.Split(';'))
					{
						string[] item = info.Split(':');
						if (item.Length > 1)
						{
							int k = int.Parse(item[0]);
							int v = int.Parse(item[1]);
							spaceRes.Add(k, v);
						}
					}
					spaceOutcome = spaceRes.OrderByDescending(x => x.Key);
				}
				catch (Exception e)
				{
					LogHelper.WriteErrorLog(e);
				}
			}
			double leaveSpace = TaskManager<UploadTask>.Instance.GetLeaveSpace(null);

			// At 5 MiB or less, no query is made and the timestamp stays as it is.
			if (leaveSpace <= 5 * 1024 * 1024)//space shortage
			{
				return;
			}
			double maxWaitTimeForRestUserSpace = 1;
			// Keys are sorted descending, so the first threshold not above the free space wins.
			// Example: with "300:300;100:60" and 150 MiB free, 300 is skipped and 100 gives 60 s.
			// Below every key, the wait stays at 1 s.
			if (spaceOutcome != null && spaceOutcome.Count() > 0)
			{
				foreach (var item in spaceOutcome)
				{
					if (leaveSpace >= item.Key * 1024d * 1024)
					{
						maxWaitTimeForRestUserSpace = item.Value;
						break;
					}
				}
				if (leaveSpace <= 5 * 1024 * 1024)
				{
					return;
				}
			}
			else
			{
				// Built-in tiers: at least 300 MiB waits 300 s, at least 100 MiB waits 60 s, and
				// above 5 MiB waits 5 s.
				if (leaveSpace >= 300 * 1024 * 1024)//300MSpace
				{
					maxWaitTimeForRestUserSpace = TimeSpan.FromMinutes(5).TotalSeconds;
				}
				else if (leaveSpace >= 100 * 1024 * 1024)//> 100MSpace
				{
					maxWaitTimeForRestUserSpace = TimeSpan.FromMinutes(1).TotalSeconds;
				}
				else if (leaveSpace > 5 * 1024 * 1024)//> 5MSpace
				{
					maxWaitTimeForRestUserSpace = TimeSpan.FromSeconds(5).TotalSeconds;
				}
				else//space shortage
				{
					return;
				}
			}

			// Seconds since the last successful space query, compared with the chosen wait.
			TimeSpan diffFireTime = DateTime.Now - startTime;
			if (diffFireTime.TotalSeconds > maxWaitTimeForRestUserSpace)
			{
				if (QuerySpace() == null)
				{
					LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.ControlException,
						"DataTimingCheck", "SpaceCheckAndUpdate",
						Pairing.PairedWith("_queueWaitHandle", "WaitOne"),
						Pairing.PairedWith("startTime", startTime));
					_queueWaitHandle.WaitOne();
				}
			}
		}


		/// <summary>
		/// Starts unsignalled. Each Set releases one waiter; a Set with no waiter stays signalled,
		/// so the next WaitOne returns at once.
		/// </summary>
		private static readonly AutoResetEvent _queueWaitHandle = new AutoResetEvent(false);
		/// <summary>
		/// Query space and Update
		/// </summary>
		public static DateTime? QuerySpace(bool isQuerySpace = false, bool isPlayAnimation = true)
		{
			// With isQuerySpace true, ReInitCloudDataCommand is always notified, but the capacity
			// animation runs only on success when isPlayAnimation is set.
			DateTime? resultTime = UserSpaceManager.QuerySpace(isQuerySpace);
			if (isQuerySpace)
			{
				Messenger.Instance().Notify("ReInitCloudDataCommand", false);
				if (resultTime != null && isPlayAnimation)
				{
					AppManager.Instance.PanCapacity.LoadingCapacityCompleted();
				}
			}

			// On success the refresh time is recorded and a space loop blocked on the handle is
			// released.
			if (resultTime != null)
			{
				if (ValidData.ContainsKey("UserSpace"))
				{
					ValidData["UserSpace"] = resultTime.Value;
				}
				else
				{
					ValidData.Add("UserSpace", resultTime.Value);
				}
				LogHelper.WriteTraceLog(ModuleType.Common, UpLogType.ControlException,
					"DataTimingCheck", "QuerySpace",
					Pairing.PairedWith("_queueWaitHandle", "Set"));

				_queueWaitHandle.Set();
			}
			return resultTime;
		}


		/// <summary>
		/// Runs QuerySpace on the thread pool so callers can await it; its DateTime result is
		/// discarded.
		/// </summary>
		public static async Task QuerySpaceAsync(bool isQuerySpace = false, bool isPlayAnimation = true)
		{
			await Task.Run(() =>
			{
				QuerySpace(isQuerySpace, isPlayAnimation);
			});
		}


		#endregion


		#region Event

		/// <summary>
		/// E-avoid Dangerous operations
		/// </summary>
		public static event Action NeedReStart;

		/// <summary>
		/// Access credentials time-out event
		/// </summary>
		public static event Action LostAt;


		/// <summary>
		/// Offline event
		/// </summary>
		public static event Action OffLine;

		/// <summary>
		/// Online event
		/// </summary>
		public static event Action OnLine;
		#endregion
	}
}
