/*
 * Base for presenters. Open stores the parameter, a fresh Result from the overridable
 * AllocResultType and the callback, then runs OnOpen. Close sets isOk and fires the callback once.
 */
namespace Quaretra
{
	public abstract class IPresenter
	{
		public delegate void CompleteCallback(Result result);


		public class Param
		{ }
		public class Result
		{
			public bool isOk = false;
		}


		protected Param paramBuffer = null;
		protected Result resultBuffer = null;
		protected CompleteCallback completeCallback = null;


		public void Open(Param param = null, CompleteCallback callback = null)
		{
			this.paramBuffer = param;
			this.resultBuffer = this.AllocResultType();
			this.completeCallback = callback;
			this.OnOpen();
		}

		public void Close(bool isOk = true)
		{
			if (null != this.resultBuffer)
			{
				this.resultBuffer.isOk = isOk;
			}
			if (null != this.completeCallback)
			{
				this.completeCallback(this.resultBuffer);
				// Clearing the callback means a second Close still sets isOk but calls nothing.
				this.completeCallback = null;
			}
		}

		protected virtual Result AllocResultType()
		{
			return new Result();
		}



		protected virtual void OnOpen()
		{ }
	}
}
