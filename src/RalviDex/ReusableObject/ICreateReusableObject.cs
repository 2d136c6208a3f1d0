namespace RalviDex.ReusableObject
{
	/// <summary>
	/// Makes a new object of the given kind when the pool has none idle.
	/// </summary>
	public interface ICreateReusableObject<T>
	{
		IReusableObject<T> Create(T type);
	}
}
