using System;

namespace Networking
{
	/// <summary>
	/// Base of the response objects whose body the callers do not read, or read only in part.
	/// </summary>
	[Serializable]
	public class ResponceObjectBase
	{
	}
}
