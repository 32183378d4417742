namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// The kinds of room RoomManager.QuickConnect joins.
    /// </summary>
    public static class Room
    {
        public const string GAME_ROOM = "GAME_ROOM";
        public const string WORLD_ROOM = "WORLD_ROOM";
        public const string VOICE_ROOM = "VOICE_ROOM";
        public const string LIVE_ROOM = "LIVE_ROOM";
        public const string LOBBY_ROOM = "LOBBY_ROOM";
    }

    /// <summary>
    /// Names sent to the game room; callers send them as ToString().
    /// </summary>
    public static class RoomConfig
    {
        public enum SyncMessage { READY, START, CREATE_ENTITY, UPDATE_ENTITY, UPDATE_POSITION }
        public enum EntityAttribute { AVATAR, GENDER, BICYCLE, BICYCLECOLOR, IS_RUNNING }
        public enum SyncDataType { STRING, BOOL }
        public enum SyncEntity { SYNC_OBJECT }
    }

    /// <summary>
    /// Values of RoomManager.mode.
    /// </summary>
    public static class RoomMode
    {
        public const int MULTIPLY = 1;

        public static class Mode
        {
            public const int NoSelect = 0;
        }
    }

    public enum CourseMode
    {
        Spectator = 5,
    }

    public static class Define
    {
        public static class ROOMTYPE
        {
            // The home scene, where riders nearby are shown on the scene's own model.
            public const int NEARBY = 0;
        }
    }

    /// <summary>
    /// Kinds of rider that are not a person in the room; sent lowercased (ToPlayerString).
    /// </summary>
    public enum PlayerType
    {
        GHOST,
        NPC,
    }
}
