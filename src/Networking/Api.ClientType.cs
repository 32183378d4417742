namespace Networking
{
	public static partial class Api
	{
		/// <summary>
		/// Values of UserData.type as the rooms see them: a rider (PLAYER) or a spectator (SERVER).
		/// </summary>
		public static class ClientType
		{
			public const int PLAYER = 0;
			public const int SERVER = 1;
		}
	}
}
