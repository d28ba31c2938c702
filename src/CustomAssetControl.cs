/*
 * Keeps a downloaded text asset and its version string cached on disk, with every step run as a
 * coroutine queued on CoroutineTaskManager. CheckVersion downloads the remote version and compares
 * it with the saved version file. Update downloads the data, and also the version when none is
 * given, then saves the data file before the version file. Both run the private OnDownload and
 * OnWrite coroutines inline, forward each of their yields, and report the result through the
 * caller's callback. When the CancellableSignal is cancelled, a coroutine stops at its next check
 * without invoking the callback at all.
 */
using Ext.Async;
using Ext.Unity3D;
using System;
using System.Collections;
using System.IO;
using UnityEngine;


namespace Quaretra {
	
	public static class CustomAssetControl {
		#region Enum
		/// <summary>
		/// Saved means the remote version equals the stored version file and the data file exists.
		/// New covers every other successful version download. Except means the version download
		/// failed.
		/// </summary>
		public enum CHECK_VERSION_RESULT {
			Saved,
			New,
			Except,
		}
		public enum DOWNLOAD_RESULT {
			Ok,
			Except,
		}
		public enum UPDATE_RESULT {
			Ok,
			Except,
		}
		public enum WRITE_RESULT {
			Ok,
			Except,
		}
		#endregion


		#region Static
		/// <summary>
		/// Queues the download and returns at once. The callback receives the response text on Ok,
		/// or an error message on Except.
		/// </summary>
		public static void Download(CancellableSignal signal, string url, Action<DOWNLOAD_RESULT/*readRet*/, string/*rawText or exceptMsg*/> callback) {
			CoroutineTaskManager.AddTask(OnDownload(signal, url, callback));
		}

		/// <summary>
		/// Polls the request once per step. A cancel before start or during loading ends the
		/// coroutine with no callback, so a caller that cancels must not wait on the callback.
		/// </summary>
		private static IEnumerator OnDownload(CancellableSignal signal, string url, Action<DOWNLOAD_RESULT/*readRet*/, string/*rawText or exceptMsg*/> callback) {
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}


			WWW www = null;
			try {

				// Any exception thrown while creating the request is reported as Except, with the
				// URL and the exception text in the message.
				www = new WWW(url);

			} catch(Exception e) {
										
				if(null != callback) {
					
					callback(DOWNLOAD_RESULT.Except, string.Format("URL:{0}, EXCEPT:{1}", url, e));
				}
				yield break;
			}


			//Wait For Loading...
			while(!www.isDone) {
				
				yield return 0;

				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			// A non-empty error string counts as failure even though the request has finished, and
			// the body is not read in that case.
			if(!string.IsNullOrEmpty(www.error)) {
				
				if(null != callback) {
					
					callback(DOWNLOAD_RESULT.Except, string.Format("URL:{0}, ERROR:{1}", url, www.error));
				}
				yield break;
			}

			
			string data = www.text;//UTF8
			if(null != callback) {

				callback(DOWNLOAD_RESULT.Ok, data);
			}			
		}
		
		/// <summary>
		/// Returns true with the file contents. Returns false with rawText null when the file does
		/// not exist, or false with the exception text in rawText when reading throws, so callers
		/// must check the result before treating rawText as data.
		/// </summary>
		public static bool TryReadFile(string filePath, out string rawText)
		{
			rawText = null;
			
			if (File.Exists (filePath)) {
				
				try {
					rawText = File.ReadAllText (filePath);
					
				} catch (Exception e) {
					rawText = e.ToString();

					return false;
				}
				return true;
			} 
			
			return false;
		}

		public static void Write(CancellableSignal signal, string filePath, string rawText, Action<WRITE_RESULT/*writeRet*/, string/*exceptMsg*/> callback) {
			CoroutineTaskManager.AddTask(OnWrite(signal, filePath, rawText, callback));
		}

		/// <summary>
		/// Replaces the file in stages: write the new text to filePath plus ".bak", delete the old
		/// file, then rename the backup onto filePath. Each stage waits one step and checks for
		/// cancellation. Each failure stops with an Except message naming the stage. If the
		/// coroutine is cancelled after the old file is deleted, the new text exists only in the
		/// .bak file.
		/// </summary>
		private static IEnumerator OnWrite(CancellableSignal signal, string filePath, string rawText, Action<WRITE_RESULT/*writeRet*/, string/*exceptMsg*/> callback) {
			
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}

			//path
			string directoryPath = Path.GetDirectoryName(filePath);
			//back
			string backPath = filePath + ".bak";

			//Create Empty Directory
			if(!Directory.Exists(directoryPath)) {
				
				try {
					Directory.CreateDirectory(directoryPath);
	
				} catch(Exception e) {
					
					if(null != callback) {
						callback(WRITE_RESULT.Except, string. Format("CREATE_DIRECTORY_FAILED:FILE:{0}, DIRECTORY:{1}, EXCEPT:{2}", filePath, directoryPath, e));
					}
					yield break;
				}			

				yield return 0;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
	
			//Rempve backup
			if(File.Exists(backPath)) {
				
				try {
					File.Delete(backPath);
	
				} catch(Exception e) {
					
					if(null != callback) {
						callback(WRITE_RESULT.Except, string. Format("REMOVE_BACK_FAILED:FILE:{0}, BACK:{1}, EXCEPT:{2}", filePath, backPath, e));
					}
					yield break;
				}			

				yield return 0;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}

			//Make backup
			try {
				File.WriteAllText(backPath, rawText);

			} catch(Exception e) {
				
				if(null != callback) {
					callback(WRITE_RESULT.Except, string. Format("WRITE_BACK_FAILED:FILE:{0}, BACK:{1}, EXCEPT:{2}", filePath, backPath, e));
				}
				yield break;
			}			

			yield return 0;
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}

			//Rempve source
			if(File.Exists(filePath)) {
				
				try {
					File.Delete(filePath);
	
				} catch(Exception e) {
					
					if(null != callback) {
						callback(WRITE_RESULT.Except, string. Format("REMOVE_OLD_FILE_FAILED:FILE:{0}, BACK:{1}, EXCEPT:{2}", filePath, backPath, e));
					}
					yield break;
				}

				yield return 0;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			//Move source
			try {
				File.Move(backPath, filePath);

			} catch(Exception e) {

				if(null != callback) {
					callback(WRITE_RESULT.Except, string. Format("MOVE_BACK_TO_FILE_FAILED:FILE:{0}, BACK:{1}, EXCEPT:{2}", filePath, backPath, e));
				}
				yield break;
			}			

			yield return 0;
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}
		
			if(null != callback) {
				callback(WRITE_RESULT.Ok, null);
			}
		}

		public static void CheckVersion(CancellableSignal signal, string verUrl, string verFilePath, string dataFilePath, Action<CHECK_VERSION_RESULT, string/*newVersion or exceptMsg*/> callback) {
			CoroutineTaskManager.AddTask(OnCheckVersion(signal, verUrl, verFilePath, dataFilePath, callback));
		}


		/// <summary>
		/// Runs OnDownload inline. The lambda stores the outcome in locals, and because OnDownload
		/// calls it during MoveNext, those locals are set by the time the loop ends.
		/// </summary>
		private static IEnumerator OnCheckVersion (CancellableSignal signal, string verUrl, string verFilePath, string dataFilePath, Action<CHECK_VERSION_RESULT, string/*newVersion or exceptMsg*/> callback) {
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}

			//Get Version
			bool readSucceed = false;
			string readData = null;			
			var e = OnDownload(signal, verUrl, delegate(DOWNLOAD_RESULT readRet, string v) {
				
				readSucceed = (DOWNLOAD_RESULT.Ok == readRet);
				readData = v;
			});

			// Each value the inner coroutine yields is passed out unchanged, so the inner
			// coroutine advances one step for each step of this one.
			while(e.MoveNext()) {

				yield return e.Current;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}
			

			//Check
			if(!readSucceed) {
				if(null != callback) {
					callback(CHECK_VERSION_RESULT.Except, readData);
				}
				yield break;
			}

			string newVersion = readData;

			var ret = CHECK_VERSION_RESULT.New;
			string currentVersion;
			// The comparison is exact string equality, so any whitespace difference counts as a
			// new version. Example: stored "1.2", remote "1.2" and an existing data file give
			// Saved; a missing version file or a missing data file gives New.
			if(TryReadFile(verFilePath, out currentVersion)) {
				if(newVersion == currentVersion) {
					if(File.Exists(dataFilePath)) {
						ret = CHECK_VERSION_RESULT.Saved;
					}
				}
			}
			
			if(null != callback) {
				// newVersion is passed back so the caller can hand it to Update and avoid a second
				// version download.
				callback(ret, newVersion);
			}
		}
		
		public static void Update(CancellableSignal signal, string verUrl, string verFilePath, string dataUrl, string dataFilePath, string newVersion, Action<UPDATE_RESULT, string/*rawText or exceptMsg*/> callback) {
			CoroutineTaskManager.AddTask(OnUpdate(signal, verUrl, verFilePath, dataUrl, dataFilePath, newVersion, callback));
		}


		/// <summary>
		/// Downloads the data, takes the version from newVersion or a second download, then writes
		/// the data file and the version file in that order. The version file is written last, so
		/// if the data write fails the stored version is not updated to the new one.
		/// </summary>
		private static IEnumerator OnUpdate (CancellableSignal signal, string verUrl, string verFilePath, string dataUrl, string dataFilePath, string newVersion, Action<UPDATE_RESULT, string/*rawText or exceptMsg*/> callback) {
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}
			


			//Get Data
			bool readSucceed = false;
			string readData = null;

			IEnumerator e = null;

			e = OnDownload(signal, dataUrl, delegate(DOWNLOAD_RESULT readRet, string d) {
				
				readSucceed = (DOWNLOAD_RESULT.Ok == readRet);
				readData = d;
			});
						
			while(e.MoveNext()) {

				yield return e.Current;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}


			//Check
			if(!readSucceed) {
				if(null != callback) {
					callback(UPDATE_RESULT.Except, readData);
				}
				yield break;
			}
			string rawText = readData;
			

			//Version
			if(null == newVersion)
			{
				e = OnDownload(signal, verUrl, delegate(DOWNLOAD_RESULT readRet, string v) {

					readSucceed = (DOWNLOAD_RESULT.Ok == readRet);
					readData = v;
				});

				while(e.MoveNext()) {

					yield return e.Current;
					if(CancellableSignal.IsCanceled(signal)) {
						yield break;
					}
				}

	 			if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}


				//Check
				if(!readSucceed) {
					if(null != callback) {
						callback(UPDATE_RESULT.Except, readData);
					}
					yield break;
				}
				newVersion = readData;
			}



			//Write Data -> callback
			bool writeSucceed = false;
			string err = null;
			
			e = OnWrite(signal, dataFilePath, rawText, delegate(WRITE_RESULT writeRet, string err_) {
				
				writeSucceed = (WRITE_RESULT.Ok == writeRet);
				err = err_;
			});
			
			while(e.MoveNext()) {

				yield return e.Current;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}
			
			
			//Check
			if(!writeSucceed) {
				if(null != callback) {
					callback(UPDATE_RESULT.Except, err);
				}
				yield break;
			}

				
			
			//Write Version -> callback
			e = OnWrite(signal, verFilePath, newVersion, delegate(WRITE_RESULT writeRet, string err_) {
				
				writeSucceed = (WRITE_RESULT.Ok == writeRet);
				err = err_;
			});
			
			while(e.MoveNext()) {

				yield return e.Current;
				if(CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			}
			
			if(CancellableSignal.IsCanceled(signal)) {
				yield break;
			}
			
			
			//Check
			if(!writeSucceed) {
				if(null != callback) {
					callback(UPDATE_RESULT.Except, err);
				}
				yield break;
			}

			
			if(null != callback) {
				// On success the callback receives the downloaded data text, not the version.
				callback(UPDATE_RESULT.Ok, rawText);
			}
		}
		#endregion
	}
}
