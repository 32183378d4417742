namespace Networking
{
	/// <summary>
	/// The server a request goes to and the value of its Authorization header.
	/// </summary>
	public interface IRequestConfig
	{
		string Domain { get; }
		string Authorization { get; }
	}
}
