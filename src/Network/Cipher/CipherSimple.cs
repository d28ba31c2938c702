/*
 * Turns UTF-8 strings into Base64 ciphertext and back using Rijndael in CBC mode with PKCS7
 * padding and 128-bit blocks. A shared algorithm instance is keyed from SystemBridge in open().
 * Any entry point that finds it null creates it lazily, and close() drops it. The custom-key
 * overloads build a fresh instance per call instead. The async variants take a transform from the
 * shared instance on the calling thread. They then run the stream work on a new highest-priority
 * thread, which writes coarse Progress steps into the returned Async object and invokes the
 * callback on that worker thread.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using UnityEngine;
using Ext.Async;
using Sysb;

namespace Quaretra.Network.Cipher
{
	public static class CipherSimple
	{
		/// <summary>
		/// Bundle handed to the worker thread as its single start argument, since Thread.Start
		/// passes one object; the worker casts it back and reads its inputs and the shared Async
		/// from it.
		/// </summary>
		private sealed class Param
		{
			public string data;
			public ICryptoTransform transform;
			public Action<string, Exception> callback;
			public CipherSimple.Async a;
		}

		/// <summary>
		/// Shared between caller and worker thread: the worker writes Progress, Result and Except
		/// while the caller reads them. Progress reaches 1.0 both on completion and on
		/// cancellation, so Progress alone does not tell the two apart; Result stays null when
		/// cancellation is seen before it is set.
		/// </summary>
		public sealed class Async
		{
			/// <summary>
			/// Checked between steps; once it reports cancelled, the worker stops and the callback
			/// is not called.
			/// </summary>
			public CancellableSignal Signal;
			public float Progress;
			public Thread Thread;
			public string Result;
			public Exception Except;
    	}

    	// 기본 암호화 설정
		private static Rijndael cryptoAlg = null;

		/// <summary>
		/// Replaces the shared instance. Rijndael.Create supplies a random IV, so transforms made
		/// afterwards use that IV. Assigning Key fixes the key size from the array length, so the
		/// UTF-8 bytes must form a valid key length or the setter throws.
		/// </summary>
		public static void open()
		{
			cryptoAlg = Rijndael.Create();
			cryptoAlg.Mode = CipherMode.CBC;
			cryptoAlg.Padding = PaddingMode.PKCS7;		// padding은 그러려니 하고 넘어감.....
			cryptoAlg.BlockSize = 128;
			cryptoAlg.KeySize = 256;
			cryptoAlg.Key = System.Text.Encoding.UTF8.GetBytes(SystemBridge.CopyStringManaged(7145493, 64));
		}

		/// <summary>
		/// Builds an independent instance with the same settings but the given key; each call gets
		/// its own random IV, and the caller owns the returned object.
		/// </summary>
		public static Rijndael Ceate(byte[] key)
		{
			var cryptoAlg = Rijndael.Create();
			cryptoAlg.Mode = CipherMode.CBC;
			cryptoAlg.Padding = PaddingMode.PKCS7;		// padding은 그러려니 하고 넘어감.....
			cryptoAlg.BlockSize = 128;
			cryptoAlg.KeySize = 256;
			cryptoAlg.Key = key;
			return cryptoAlg;
		}

		/// <summary>
		/// Only drops the reference; the next method that checks for null reopens it, with a new
		/// IV.
		/// </summary>
		public static void close()
		{
			cryptoAlg = null;
		}

		/// <summary>
		/// With no transform, a new encryptor is made from the shared instance on each call. The
		/// CryptoStream must be disposed before ToArray, because disposal flushes the final padded
		/// block; e.g. 5 input bytes become one 16-byte block, which Base64 encodes as 24
		/// characters.
		/// </summary>
		public static string encrypt(string data, ICryptoTransform transform = null)
		{
			if (cryptoAlg == null)
			{
				open();
			}
			byte[] encoded;
			using (var stream = new MemoryStream())
			{
				if (transform == null)
				{
					transform = createEncryptor();
				}
				using (var out_stream = new CryptoStream(stream, transform, CryptoStreamMode.Write))
				{
					var bytes = System.Text.Encoding.UTF8.GetBytes(data);
					out_stream.Write(bytes, 0, bytes.Length);
				}
				encoded = stream.ToArray();
			}
			return Convert.ToBase64String(encoded);
		}

		/// <summary>
		/// Base64 decoding happens outside the try, so malformed Base64 throws to the caller, while
		/// failures during decryption, such as bad padding, are logged and yield null.
		/// </summary>
		public static string decrypt(string data, ICryptoTransform transform = null)
		{
			if (cryptoAlg == null)
			{
				open();
			}
			var byte_data = Convert.FromBase64String(data);
			byte[] decoded = null;
			try
			{
				using (var stream = new MemoryStream())
				{
					if (transform == null)
					{
						transform = createDecryptor();
					}
					// Disposing this stream on leaving the block processes the last block and
					// strips the PKCS7 padding before ToArray reads the result.
					using (var out_stream = new CryptoStream(stream, transform, CryptoStreamMode.Write))
					{
						out_stream.Write(byte_data, 0, byte_data.Length);
					}
					decoded = stream.ToArray();
				}
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
			return (null != decoded) ? System.Text.Encoding.UTF8.GetString(decoded) : null;
		}

		/// <summary>
		/// Same pipeline as the transform-based encrypt, but with a throwaway instance keyed by
		/// customKey, so the shared instance is neither opened nor used.
		/// </summary>
		public static string encrypt(string data, byte[] customKey)
		{
			byte[] encoded;
			using (var stream = new MemoryStream())
			{
				var encryptor = Ceate(customKey).CreateEncryptor();
				using (var out_stream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
				{
					var bytes = System.Text.Encoding.UTF8.GetBytes(data);
					out_stream.Write(bytes, 0, bytes.Length);
				}
				encoded = stream.ToArray();
			}
			return Convert.ToBase64String(encoded);
		}
		/// <summary>
		/// Takes raw ciphertext bytes, not Base64. Any exception in the try, including a null data
		/// array or an invalid key length, is logged and produces null.
		/// </summary>
		public static string decrypt(byte[] data, byte[] customKey)
		{
			var byte_data = data;
			byte[] decoded = null;
			try
			{
				using (var stream = new MemoryStream())
				{
					var decryptor = Ceate(customKey).CreateDecryptor();
					using (var out_stream = new CryptoStream(stream, decryptor, CryptoStreamMode.Write))
					{
						out_stream.Write(byte_data, 0, byte_data.Length);
					}
					decoded = stream.ToArray();
				}
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
			return (null != decoded) ? System.Text.Encoding.UTF8.GetString(decoded) : null;
		}
		/// <summary>
		/// Decodes Base64 first and outside any try, so malformed input throws here rather than
		/// being logged.
		/// </summary>
		public static string decryptForBase64(string base64Str, byte[] customKey)
		{
			return decrypt(Convert.FromBase64String(base64Str), customKey);
		}

		/// <summary>
		/// The encryptor is created on the caller's thread before the worker starts. No exception
		/// is caught inside the worker, so Except stays null, and a failure ends the thread without
		/// calling back.
		/// </summary>
		public static CipherSimple.Async encryptAsync(CancellableSignal signal, string data_, Action<string, Exception> callback = null)
		{
			if (cryptoAlg == null)
			{
				open();
			}
			var param = new CipherSimple.Param();
			param.data = data_;
			param.transform = createEncryptor();
			param.callback = callback;
			param.a = new CipherSimple.Async();
			param.a.Signal = signal;
			param.a.Thread = new Thread(delegate(object p)
				{
					CipherSimple.Param pp = (CipherSimple.Param)p;
					byte[] encoded;
					using (var stream = new System.IO.MemoryStream())
					{
						pp.a.Progress = 0.1f;
						if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
						using (var out_stream = new CryptoStream(stream, pp.transform, CryptoStreamMode.Write))
						{
							pp.a.Progress = 0.2f;
							if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
							var bytes = System.Text.Encoding.UTF8.GetBytes(pp.data);
							pp.a.Progress = 0.4f;
							if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
							out_stream.Write(bytes, 0, bytes.Length);
							pp.a.Progress = 0.6f;
							if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
						}
						encoded = stream.ToArray();
						pp.a.Progress = 0.8f;
						if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
					}
					// Result is assigned before the final cancellation check, so a cancellation
					// seen at that check leaves Result filled but skips the callback.
					pp.a.Result = Convert.ToBase64String(encoded);
					pp.a.Progress = 1.0f;
					if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
					if (pp.callback != null)
					{
						pp.callback(pp.a.Result, pp.a.Except);
					}
				});
			// Each call creates and starts its own thread rather than using a pool.
			param.a.Thread.Priority = System.Threading.ThreadPriority.Highest;
			param.a.Thread.Start(param);
			return param.a;
		}

		/// <summary>
		/// Unlike encryptAsync, decoding and decryption sit inside a try. On failure, Except is
		/// stored, Progress goes to 1.0, and the callback gets a null Result with the exception,
		/// unless cancellation is seen first.
		/// </summary>
		public static CipherSimple.Async decryptAsync(CancellableSignal signal, string data_, Action<string, Exception> callback = null)
		{
			if (cryptoAlg == null)
			{
				open();
			}
			var param = new CipherSimple.Param();
			param.data = data_;
			param.transform = createDecryptor();
			param.callback = callback;
			param.a = new CipherSimple.Async();
			param.a.Signal = signal;
			param.a.Thread = new Thread(delegate(object p)
				{
					CipherSimple.Param pp = (CipherSimple.Param)p;
					pp.a.Progress = 0.2f;
					if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
					byte[] decoded = null;
					try
					{
						// Base64 decoding is inside the try here, so malformed input reaches the
						// callback as Except instead of escaping the thread.
						var byte_data = Convert.FromBase64String(pp.data);
						using (var stream = new MemoryStream())
						{
							pp.a.Progress = 0.3f;
							if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
							using (var out_stream = new CryptoStream(stream, pp.transform, CryptoStreamMode.Write))
							{
								pp.a.Progress = 0.4f;
								if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
								out_stream.Write(byte_data, 0, byte_data.Length);
								pp.a.Progress = 0.6f;
								if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
							}
							decoded = stream.ToArray();
							pp.a.Progress = 0.8f;
							if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
						}
					}
					catch (Exception ex)
					{
						pp.a.Except = ex;
						pp.a.Progress = 1.0f;
						if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
						if (pp.callback != null) { pp.callback(pp.a.Result, pp.a.Except); }
						return;
					}
					pp.a.Result = (decoded != null) ? System.Text.Encoding.UTF8.GetString(decoded) : null;
					pp.a.Progress = 1.0f;
					if (CancellableSignal.IsCanceled(pp.a.Signal)) { pp.a.Progress = 1.0f; return; }
					if (pp.callback != null)
					{
						pp.callback(pp.a.Result, pp.a.Except);
					}
				});
			param.a.Thread.Priority = System.Threading.ThreadPriority.Highest;
			param.a.Thread.Start(param);
			return param.a;
		}

		/// <summary>
		/// Lazily opens the shared instance; each call returns a new transform bound to its current
		/// key and IV.
		/// </summary>
		public static ICryptoTransform createEncryptor()
		{
			if (null == cryptoAlg)
			{
				open();
			}
			return cryptoAlg.CreateEncryptor();
		}

		public static ICryptoTransform createDecryptor()
		{
			if (null == cryptoAlg)
			{
				open();
			}
			return cryptoAlg.CreateDecryptor();
		}
	}

}
