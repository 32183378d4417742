using System;

namespace Networking.Attributes
{
	/// <summary>
	/// The request's path under the server's domain, e.g. "api/login".
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited = true)]
	public class PathAttribute : Attribute
	{
		public string Path { get; }

		public PathAttribute (string path)
		{
			Path = path;
		}
	}

	/// <summary>
	/// A full address that replaces domain and path.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited = true)]
	public class UrlAttribute : Attribute
	{
		public string Url { get; }

		public UrlAttribute (string url)
		{
			Url = url;
		}
	}
}
