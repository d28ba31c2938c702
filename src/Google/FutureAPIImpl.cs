/*
 * Read-only view of a deferred operation's pending flag, status code and typed result.
 */
namespace Google
{
	using Google.Impl;
	using System.Linq.Expressions;

	internal interface FutureAPIImpl<T> {
		bool Pending { get; }
		GoogleSignInStatusCode Status { get; }
		T Result { get; }
	}
}
