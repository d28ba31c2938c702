// Stand-in for the maker's framework "Ext.Async": a cancel flag for coroutines, raised by hand or by a predicate.
namespace Ext.Async {
	public class CancellableSignal {
		public delegate bool BooleanFunction();

		readonly BooleanFunction isCanceledFunction;
		readonly CancellableSignal parent;
		readonly int executeIfHolding;
		bool canceled;

		/// <summary>function: polled on each check, true cancels. parent: this signal is cancelled with it.
		/// executeIfHolding: non-zero polls the function only while the signal still holds; zero polls it on every
		/// check, so a predicate that turns false again lifts the cancel it raised.</summary>
		public CancellableSignal(BooleanFunction function = null, CancellableSignal parent = null, int executeIfHolding = 0) {
			isCanceledFunction = function;
			this.parent = parent;
			this.executeIfHolding = executeIfHolding;
		}

		public bool IsCanceled() {
			if (canceled) return true;
			if (parent != null && parent.IsCanceled()) return canceled = true;
			if (isCanceledFunction != null && isCanceledFunction()) {
				if (executeIfHolding != 0) canceled = true;
				return true;
			}
			return false;
		}

		public static bool IsCanceled(CancellableSignal signal) { return signal != null && signal.IsCanceled(); }
		public static void Cancel(CancellableSignal signal) { if (signal != null) signal.canceled = true; }
	}
}
