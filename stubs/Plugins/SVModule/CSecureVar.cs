// Stand-in for the maker's SVModule secure variable (memory-protected value): it holds the value
// plainly and gives it back.
namespace SVModule
{
	public class CSecureVar<T>
	{
		T value;

		public CSecureVar(T value)
		{
			this.value = value;
		}

		public T Get()
		{
			return value;
		}

		public bool Set(T value)
		{
			this.value = value;
			return true;
		}
	}
}
