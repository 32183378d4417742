namespace Networking
{
	/// <summary>
	/// Makes the request objects that Api.CreateRequest fills in.
	/// </summary>
	public static class HttpClient
	{
		public static T CreateRequest<T> () where T : IRequest, new()
		{
			return new T ();
		}
	}
}
