namespace Networking
{
	/// <summary>
	/// A config with a settable domain; the token is the signed-in user's.
	/// </summary>
	public class ApiConfig : IRequestConfig
	{
		public string Domain { get; set; }

		/// <summary>
		/// Null while nobody is signed in.
		/// </summary>
		public string Authorization {
			get {
				if (RuntimeData.user == null || string.IsNullOrEmpty (RuntimeData.user.AccessToken)) {
					return null;
				}
				return "Bearer " + RuntimeData.user.AccessToken;
			}
		}
	}
}
