/*
 * Runs a request queue for a JSON-over-HTTP API on Unity coroutines. Callers enqueue
 * NetworkHandlers at the back or front. One coroutine, started on demand, takes them one at a
 * time, posts each as an encrypted JSON packet with version and token headers through WWW, and
 * waits for completion or timeout. A finished handler first forwards the response's invoke entries
 * to listeners registered by name. It then calls its own callback on success, or the registered
 * exception handlers on failure. Finalizers pass undisposed WWW objects to a locked list for
 * updateDispose.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Quaretra.Network.Cipher;
using Ext.Unity3D;

namespace Quaretra.Network
{
	public sealed class Client
	{
		/// <summary>
		/// volatile so the unlocked null check in instance never sees a partly constructed object.
		/// </summary>
		private static volatile Client uniqueInstance = null;
		public static string endpoint = string.Empty;
		/// <summary>
		/// When true, response bodies are decrypted in onComplete; request bodies are encrypted
		/// regardless of this flag.
		/// </summary>
		public static bool isCryption = false;
		public static int apiVersion = 8;
		public static long? userObjectId;
		public static string accessToken;
		public static long sessionId;

		public bool isWork { get; private set; }
		public bool isPaused { get; private set; }

		/// <summary>
		/// Stored in PlayerPrefs, so it survives restarts; read fresh for every request header,
		/// defaulting to 0.
		/// </summary>
		public static int assetVersion
		{
			get
			{
				return PlayerPrefs.GetInt("assetVersion", 0);
			}
			set
			{
				PlayerPrefs.SetInt("assetVersion", value);
			}
		}

		/// <summary>
		/// Pending handlers in send order; the front is taken next. Unlike disposeList, it has no
		/// lock.
		/// </summary>
		private LinkedList<NetworkHandler> handlerQueue = new LinkedList<NetworkHandler>();
		
		private static object syncRoot = new object();
		private static ClientObserver<string, object[]> invokeListener = new ClientObserver<string, object[]>();
		private static ClientObserverSimple<NetworkHandler> exceptionHandler = new ClientObserverSimple<NetworkHandler>();

		/// <summary>
		/// Double-checked: the lock is taken only while no instance exists, and the second check
		/// inside stops two threads that both saw null from creating two instances.
		/// </summary>
		public static Client instance
		{
			get
			{
				if (null == uniqueInstance)
				{
					lock (syncRoot)
					{
						if (null == uniqueInstance) { uniqueInstance = new Client(); }
					}
				}
				return uniqueInstance;
			}
		}

		public static void registInvokeListener(string invokeName, System.Action<object[]> listener)
		{
			invokeListener.regist(invokeName, listener);
		}
		public static void unregistInvokeListener(string invokeName, System.Action<object[]> listener)
		{
			invokeListener.unregist(invokeName, listener);
		}
		public static void unregistInvokeListenerAllByName(string invokeName)
		{
			invokeListener.unregistAllByKey(invokeName);
		}
		public static void unregistInvokeListenerAll()
		{
			invokeListener.unregistAll();
		}

		/// <summary>
		/// Called by dispatch for each invoke entry in a response; being public, other code can
		/// trigger the same listeners directly.
		/// </summary>
		public static void notifyInvoke(string invokeName, params object[] paramz)
		{
			invokeListener.notify(invokeName, paramz);
		}

		public static void registExceptionHandler(System.Action<NetworkHandler> listener)
		{
			exceptionHandler.regist(listener);
		}
		public static void unregistExceptionHandler(System.Action<NetworkHandler> listener)
		{
			exceptionHandler.unregist(listener);
		}
		public static void unregistExceptionHandlerAll()
		{
			exceptionHandler.unregistAll();
		}

		private static void notifyException(NetworkHandler handle)
		{
			exceptionHandler.notifyAll(handle);
		}

		public NetworkHandler request(System.Action<NetworkHandler> callback, bool ignoreAsset, string clazz, string method, params object[] paramz)
		{
			return this.request(callback, null, ignoreAsset, clazz, method, paramz);
		}
		/// <summary>
		/// Appends to the back and starts the polling coroutine if it is not running; the handler
		/// is returned so callers can cancel it or read its outcome.
		/// </summary>
		public NetworkHandler request(System.Action<NetworkHandler> callback, string clazzVersion, bool ignoreAsset, string clazz, string method, params object[] paramz)
		{
			NetworkHandler handler = new NetworkHandler(callback, clazzVersion, ignoreAsset, clazz, method, paramz);
			handlerQueue.AddLast(handler);
			startTask();
			return handler;
		}
		public NetworkHandler requestFront(System.Action<NetworkHandler> callback, bool ignoreAsset, string clazz, string method, params object[] paramz)
		{
			return this.requestFront(callback, null, ignoreAsset, clazz, method, paramz);
		}
		/// <summary>
		/// Puts the handler ahead of all pending ones, so a later requestFront runs before an
		/// earlier one.
		/// </summary>
		public NetworkHandler requestFront(System.Action<NetworkHandler> callback, string clazzVersion, bool ignoreAsset, string clazz, string method, params object[] paramz)
		{
			NetworkHandler handler = new NetworkHandler(callback, clazzVersion, ignoreAsset, clazz, method, paramz);
			handlerQueue.AddFirst(handler);
			startTask();
			return handler;
		}
		public NetworkHandler requestRetry(NetworkHandler handleOld)
		{
			NetworkHandler handle = null;
			if (handleOld.isRetry)
			{
				handle = handleOld;
			}
			else
			{
				handle = new NetworkHandler(handleOld.request.callback, handleOld.request.clazzVersion, handleOld.request.ignoreAsset, handleOld.request.clazz, handleOld.request.method, handleOld.request.paramz);
				handleOld.cancel();
			}
			handlerQueue.AddFirst(handle);
			startTask();
			return handle;
		}
		/// <summary>
		/// Never queued or sent: a synthetic response with code 1000 is dispatched at once, which
		/// counts as success because the code is non-negative, so the callback runs before this
		/// returns.
		/// </summary>
		public NetworkHandler requestFake(System.Action<NetworkHandler> callback, bool ignoreAsset, string clazz, string method, params object[] paramz)
		{
			NetworkHandler handler = new NetworkHandler(callback, null, ignoreAsset, clazz, method, paramz);
			Protocol.Response response = new Quaretra.Network.Protocol.Response();
			response.code = 1000;
			response.result = null;
			response.invoke = null;
			handler.doFake(response);
			return handler;
		}

		/// <summary>
		/// Prevents a second coroutine; isWork stays true until transactionPoll exits.
		/// </summary>
		private void startTask()
		{
			if (!isWork)
			{
				isWork = true;
				CoroutineTaskManager.AddTask(transactionPoll());
			}
		}
		/// <summary>
		/// Cancels and drops everything still queued. The handler the coroutine is already running
		/// was removed from the queue and is not cancelled here, but the loop exits after it
		/// because isWork is now false.
		/// </summary>
		public void stopAll()
		{
			isWork = false;
			foreach (NetworkHandler handle in handlerQueue)
			{
				if (null != handle) { handle.cancel(); }
			}
			handlerQueue.Clear();
		}
		/// <summary>
		/// Holds the queue between handlers only; a handler already in progress keeps running, and
		/// its own timeout clock is paused separately through NetworkHandler.setSuspended.
		/// </summary>
		public void pause(bool paused)
		{
			isPaused = paused;
		}


		/// <summary>
		/// Steps each handler's enumerator inline, so handlers never overlap. Cancelled handlers
		/// are skipped. A handler that already has a WWW, such as a reused retry, goes straight to
		/// wait; others send first. Clearing isWork at the end lets the next request start a new
		/// coroutine.
		/// </summary>
		private IEnumerator transactionPoll()
		{
			WaitForEndOfFrame wfef = new WaitForEndOfFrame();
			while (0 < handlerQueue.Count && isWork)
			{
				if (isPaused)
				{
					yield return wfef;
				}
				else
				{
					NetworkHandler handle = handlerQueue.First.Value;
					handlerQueue.RemoveFirst();
					if (false == handle.isCanceled)
					{
						IEnumerator req = null;
						if (null != handle.www) { req = handle.wait(this); }
						else { req = handle.startRequest(this); }
						while (req.MoveNext()) { yield return req.Current; }
					}
				}
			}
			isWork = false;
		}

		/// <summary>
		/// Maps each cryptographic random byte to a capital letter by modulo 26; e.g. byte 200
		/// gives 200 % 26 = 18, which is 'S'. A size of zero or less yields an empty string.
		/// </summary>
		public string randomString(int size)
		{
			StringBuilder builder = new StringBuilder();
			char ch;
			using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] buffer = new byte[(0 < size) ? size : 0];
				random.GetBytes(buffer);
				for (int i = 0; i < size; i++)
				{
					ch = (char)('A' + buffer[i] % 26);
					builder.Append(ch);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The letters are ASCII, so a 16-character string gives 16 bytes, matching one 128-bit
		/// block.
		/// </summary>
		public byte[] toIV(string randStr)
		{
			return System.Text.Encoding.UTF8.GetBytes(randStr);
		}

		public class NetworkHandler
		{
			/// <summary>
			/// Serialized with Json.NET for ToString; the callback is excluded from the output.
			/// </summary>
			public class Request
			{
				[JsonIgnore]
				public System.Action<NetworkHandler> callback = null;
				public string clazzVersion = null;
				public bool ignoreAsset = false;
				public string clazz = string.Empty;
				public string method = string.Empty;
				public object[] paramz = null;

				public Request(System.Action<NetworkHandler> callback, string clazzVersion, bool ignoreAsset, string clazz, string method, params object[] paramz)
				{
					this.callback = callback;
					this.clazzVersion = clazzVersion;
					this.ignoreAsset = ignoreAsset;
					this.clazz = clazz;
					this.method = method;
					this.paramz = paramz;
				}

				public override string ToString()
				{
					return JsonConvert.SerializeObject(this, Formatting.Indented).ToString();
				}
			}

			/// <summary>
			/// None means still pending; every other value marks the handler done, and all but
			/// Succeed count as failed, Canceled included.
			/// </summary>
			public enum STATUS : int
			{
				None = 0,
				Succeed,
				FailedApi,
				FailedHttp,
				FailedTimeout,
				FailedTimeoutAndDispose,
				Canceled,
			}

			/// <summary>
			/// Defaults applied by the constructor: 20 s of unpaused waiting before timeout, and 60
			/// s of total request age during which a timed-out handler can still be reused by
			/// requestRetry.
			/// </summary>
			public const float timeoutDefaultSec = 20.0f;
			public const float disposeDefaultSec = 60.0f;

			public static int lastErrorCode { get; private set; }
			public static NetworkHandler lastCall { get; private set; }
			[JsonIgnore]
			public WWW www = null;
			private byte[] requestIv = null;
			/// <summary>
			/// Filled by finalizers, which run on the finalizer thread, and drained by
			/// updateDispose, so every access takes the lock.
			/// </summary>
			private static LinkedList<WWW> disposeList = new LinkedList<WWW>();
			public static bool updateDisposeEnabled = true;
			/// <summary>
			/// Lets updateDispose return without taking the lock when no finalizer has queued
			/// anything.
			/// </summary>
			private static bool isDisposed = false;


			public NetworkHandler(System.Action<NetworkHandler> callback, string clazzVersion, bool ignoreAsset, string clazz, string method, params object[] paramz)
			{
				request = new Request(callback, clazzVersion, ignoreAsset, clazz, method, paramz);
				status = STATUS.None;
				setTimer(timeoutDefaultSec, disposeDefaultSec);
			}

			/// <summary>
			/// Queues the WWW only if the handler still holds one when collected; dispose() nulls
			/// www, so completed handlers add nothing. Disposal itself is left to updateDispose.
			/// </summary>
			~NetworkHandler()
			{
				if (null != www)
				{
					lock (disposeList)
					{
						disposeList.AddLast(www);
						isDisposed = true;
					}
				}
			}

			/// <summary>
			/// Disposes and removes every queued WWW, then clears the flag; while
			/// updateDisposeEnabled is false it returns early and entries wait for a later call.
			/// </summary>
			public static void updateDispose()
			{
				if (!isDisposed)
				{
					return;
				}
				if (!updateDisposeEnabled)
				{
					return;
				}
				lock (disposeList)
				{
					LinkedListNode<WWW> iter = disposeList.First;
					if (null != iter)
					{
						while (null != iter)
						{
							WWW item = iter.Value;
							if (null != item)
							{
								item.Dispose();
							}
							LinkedListNode<WWW> current = iter;
							iter = iter.Next;
							disposeList.Remove(current);
						}
						isDisposed = false;
					}
				}
			}

			/// <summary>
			/// Records this handler as lastCall so setSuspended targets it. A fresh 16-letter IV is
			/// both sent in a header and kept in requestIv, so onComplete can decrypt the response.
			/// The encrypted JSON is posted, and wait is stepped inline.
			/// </summary>
			public IEnumerator startRequest(Client client)
			{
				lastCall = this;
				if (isCanceled) { yield break; }
				Request req = request;
				var packet = new Protocol.Request();
				packet.clazz = req.clazz;
				packet.method = req.method;
				packet.paramz = req.paramz;

				string iv = client.randomString(16);

				string jsonString = JsonConvert.SerializeObject(packet);

				byte[] data = UTF8Encoding.UTF8.GetBytes(Quaretra.Network.Cipher.Cipher.encrypt(requestIv = client.toIV(iv), jsonString));
				var headers = new Dictionary<string, string>();
				headers.Add("X-SuperStar-AES-IV", iv);
				headers.Add("X-SuperStar-API-Version", apiVersion.ToString());
				if (!string.IsNullOrEmpty(req.clazzVersion))
				{
					headers.Add("X-SuperStar-Class-Version", req.clazzVersion);
				}
				headers.Add("X-SuperStar-Asset-Version", System.Convert.ToString(assetVersion));
				// The bool is lower-cased, so the header value is true or false.
				headers.Add("X-SuperStar-Asset-Ignore", System.Convert.ToString(req.ignoreAsset).ToLower());
				if (!string.IsNullOrEmpty(accessToken))
				{
					headers.Add("X-SuperStar-AccessToken", accessToken);
				}
				// Supplying a body makes WWW send a POST; the request clock starts just after
				// creation.
				www = new WWW(endpoint, data, headers);
				requestStartTimeSec = Time.realtimeSinceStartup;

				IEnumerator ienum = wait(client);
				while (ienum.MoveNext())
				{
					yield return ienum.Current;
					if (isCanceled) { yield break; }
				}
			}

			/// <summary>
			/// Restarts the wait clock and the paused total on each call, while the request clock
			/// from startRequest keeps running. So a reused retry gets a full new timeout window,
			/// but its request age keeps growing. Completion needs the WWW done and the request age
			/// above testLatencyTimeSec; with 2 s, a reply at 0.5 s is held until 2 s. A
			/// waitTimeSec of 0 disables the timeout.
			/// </summary>
			public IEnumerator wait(Client client)
			{ 
				pausedTimeSec = 0.0f;
				waitStartTimeSec = Time.realtimeSinceStartup;
				float delta = getRequestRealDeltaTimeSec();
				while (delta <= testLatencyTimeSec || !www.isDone)
				{
					yield return 0;
					if (isCanceled)
					{
						yield break;
					}
					if (!isPaused)
					{
						float waitDelta = getWaitDeltaTimeSec();
						// Only unpaused time counts: 25 s of waiting with 6 s paused gives 19 s,
						// still under the default 20 s.
						if (0 != waitTimeSec && waitTimeSec < waitDelta)
						{
							// 여기서 타임아웃 처리~!!!
							onTimeout(waitDelta);
							yield break;
						}
					}
					delta = getRequestRealDeltaTimeSec();
				}
				// 여기서 완료처리!!!
				onComplete(requestIv, delta);
			}
			/// <summary>
			/// True while the WWW is finished or the request is younger than disposeTimeSec; a
			/// handler without a WWW is never reused by requestRetry.
			/// </summary>
			[JsonIgnore]
			public bool isRetry
			{
				get
				{
					if (null != www)
					{
						if (www.isDone) { return true; }
						float requestDelta = getRequestRealDeltaTimeSec();
						if (requestDelta < disposeTimeSec) { return true; }
					}
					return false;
				}
			}
			/// <summary>
			/// A finished WWW is disposed; an unfinished one only has its reference dropped.
			/// </summary>
			private void dispose()
			{
				if (null != www)
				{
					if (www.isDone) { www.Dispose(); }
					www = null;
				}
			}

			/// <summary>
			/// Succeed and FailedApi report the server's code, the fixed negative values mark
			/// client-side failures, and None or Canceled give 0.
			/// </summary>
			public int code
			{
				get
				{
					switch (status)
					{
					case STATUS.Succeed: return response.code;
					case STATUS.FailedApi: return response.code;
					case STATUS.FailedHttp: return -32002;
					case STATUS.FailedTimeout: return -32003;
					case STATUS.FailedTimeoutAndDispose: return -32004;
					}
					return 0;
				}
			}

			public STATUS status { get; private set; }
			public Quaretra.Network.Protocol.Response response { get; private set; }
			public string httpError { get; private set; }
			public string httpErrorStatus { get; private set; }
			public Request request { get; private set; }
			public bool isDone
			{
				get { return (STATUS.None != status); }
			}
			public bool isSucceed
			{
				get { return (STATUS.Succeed == status); }
			}
			public bool isFailed
			{
				get { return (isDone && STATUS.Succeed != status); }
			}
			public bool isCanceled
			{
				get { return (STATUS.Canceled == status); }
			}
			public bool isDoneWWW
			{
				get
				{
					return (null != www) ? www.isDone : true;
				}
			}

			/// <summary>
			/// Set when the WWW is created; isRetry and onTimeout measure request age from here.
			/// </summary>
			public float requestStartTimeSec { get; private set; }
			public float disposeTimeSec { get; private set; }
			public float latencyTimeSec { get; private set; }
			public float testLatencyTimeSec { get; private set; }

			/// <summary>
			/// Reset by each call to wait; pausedTimeSec is subtracted from it so suspended time
			/// does not count toward the timeout.
			/// </summary>
			public float waitStartTimeSec { get; private set; }
			public float waitTimeSec { get; private set; }
			public bool isPaused { get; private set; }
			public float startPauseTimeSec { get; private set; }
			public float pausedTimeSec { get; private set; }

			private float getRequestRealDeltaTimeSec()
			{
				return Time.realtimeSinceStartup - requestStartTimeSec;
			}
			private float getWaitDeltaTimeSec()
			{
				return Time.realtimeSinceStartup - waitStartTimeSec - pausedTimeSec;
			}

			public int externalOptionFlag { get; private set; }

			public void cancel()
			{
				status = STATUS.Canceled;
				dispose();
			}

			/// <summary>
			/// A negative wait means the default, and dispose never ends below wait; e.g.
			/// setTimer(10, 5) stores 10 and 10, and setTimer(-1) stores 20 and 20.
			/// </summary>
			public NetworkHandler setTimer(float waitSec, float disposeSec = -1)
			{
				if (0 > waitSec) { waitSec = timeoutDefaultSec; }
				if (0 > disposeSec) { disposeSec = waitSec; }
				else if (waitSec > disposeSec) { disposeSec = waitSec; }
				waitTimeSec = waitSec;
				disposeTimeSec = disposeSec;
				return this;
			}

			public NetworkHandler setTestLatency(float testLatencyTimeSec)
			{
				this.testLatencyTimeSec = testLatencyTimeSec;
				return this;
			}

			public NetworkHandler setExternalOption(int externalOptionFlag)
			{
				this.externalOptionFlag = externalOptionFlag;
				return this;
			}

			/// <summary>
			/// Affects only the most recently started handler, and only while it is still pending.
			/// </summary>
			public static void setSuspended(bool isSuspened)
			{
				NetworkHandler lastCall = NetworkHandler.lastCall;
				if (null == lastCall) { return; }
				if (lastCall.isDone) { return; }
				if (isSuspened) { lastCall.pauseTimer(); }
				else { lastCall.resumeTimer(); }
			}

			private void pauseTimer()
			{
				if (isPaused) { return; }
				isPaused = true;
				startPauseTimeSec = Time.realtimeSinceStartup;
			}
			/// <summary>
			/// Adds the length of the pause just ended; e.g. pausing at 5.0 s and resuming at 8.0 s
			/// adds 3.0 s. The isPaused guards make repeated pause or resume calls no-ops.
			/// </summary>
			private void resumeTimer()
			{
				if (!isPaused) { return; }
				isPaused = false;
				pausedTimeSec += Time.realtimeSinceStartup - startPauseTimeSec;
			}

			/// <summary>
			/// Picks the status by total request age. With defaults, a timeout at about 20 s is
			/// FailedTimeout and can still be reused by requestRetry, while one past 60 s is
			/// FailedTimeoutAndDispose. The WWW is kept here, not released.
			/// </summary>
			private void onTimeout(float deltaTime)
			{
				latencyTimeSec = deltaTime;
				try
				{
					if (disposeTimeSec < getRequestRealDeltaTimeSec())
					{
						status = STATUS.FailedTimeoutAndDispose;
					}
					else
					{
						status = STATUS.FailedTimeout;
					}
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.LogError(ex);
				}
				dispatch();
			}

			/// <summary>
			/// An empty error means HTTP success; the body is decrypted with the request IV only
			/// when isCryption is set. If no JSON results, a logged exception included, a synthetic
			/// response with code -2003 is used, which setResponse marks FailedApi. An HTTP error
			/// stores the message and status instead. The WWW is released in every case before
			/// dispatch.
			/// </summary>
			public void onComplete(byte[] ivBytes, float deltaTime)
			{
				latencyTimeSec = deltaTime;
				try
				{
					if (string.IsNullOrEmpty(www.error))
					{
						string json = null;
						try
						{
							if (isCryption)
							{
								string jsonString = UTF8Encoding.UTF8.GetString(www.bytes);

								json = Quaretra.Network.Cipher.Cipher.decrypt(ivBytes, jsonString);
							}
							else
							{
								json = UTF8Encoding.UTF8.GetString(www.bytes);
							}
						}
						catch (System.Exception ex)
						{
							UnityEngine.Debug.LogWarning(ex);
						}
						if (null != json)
						{
							setResponse(JsonConvert.DeserializeObject<Quaretra.Network.Protocol.Response>(json));
						}
						else
						{
							var protocol = new Quaretra.Network.Protocol.Response();
							protocol.code = -2003;
							protocol.result = null;
							protocol.invoke = null;
							setResponse(protocol);
						}
					}
					else
					{
						httpError = www.error;
						httpErrorStatus = UnityExtension.GetHttpStatus(www);
						status = STATUS.FailedHttp;
					}
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.LogError(ex);
				}
				finally
				{
					dispose();
				}
				dispatch();
			}

			/// <summary>
			/// Non-negative codes count as success and negative ones as API failure.
			/// </summary>
			private void setResponse(Quaretra.Network.Protocol.Response response)
			{
				this.response = response;
				if (this.response.code >= 0)
				{
					status = STATUS.Succeed;
				}
				else
				{
					status = STATUS.FailedApi;
				}
			}

			// 통신에 대한 결과를 리턴
			// 돌아왔을때 어떤 커맨드가 들어있으면 조건에 따라 리스너를 보내준다.
			// ex) 결혼했어 => 10만원을 받았어.
			private void dispatch()
			{
				// Invoke entries are forwarded before the outcome and whether or not the call
				// succeeded, so listeners run even for a FailedApi response. On failure,
				// lastErrorCode is recorded and the exception handlers run; the request callback
				// runs only on success.
				if (null != response
					&& null != response.invoke)
				{
					foreach (Protocol.Invoke pttcl in response.invoke)
					{
						notifyInvoke(pttcl.method, pttcl.paramz);
					}
				}

				if (isSucceed)
				{
					if (null != request.callback)
					{
						request.callback(this);
					}
				}
				else
				{
					lastErrorCode = code;
					notifyException(this);
				}
			}

			public override string ToString()
			{
				return JsonConvert.SerializeObject(this, Formatting.Indented).ToString();
			}

			/// <summary>
			/// Applies the given response directly, without any WWW, timers or queue.
			/// </summary>
			public void doFake(Protocol.Response response)
			{
				setResponse(response);
				dispatch();
			}
		}
	}
}
