namespace RalviDex.ReusableObject
{
	/// <summary>
	/// An object the pool hands out: Activate puts it in play, Deactivate gives it back.
	/// </summary>
	public interface IReusableObject<T>
	{
		T Type { get; }
		void Activate();
		void Deactivate();
	}
}
