namespace Networking
{
	/// <summary>
	/// What Api.CreateRequest needs of a request before it is sent.
	/// </summary>
	public interface IRequest
	{
		string Method { get; set; }
		string Url { get; set; }
		string Path { get; set; }
		bool IsAuthorize { get; }
		void InitializeRequest (IRequestConfig config);
		void AddHeader (string name, string value);
		string GetPathAttribute ();
		string GetUrlAttribute ();
	}
}
