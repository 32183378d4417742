/*
 * Holds static state shared process-wide: the signed-in user, course, store, social and media
 * data, plus two values derived on read. Reference fields stay null until assigned. Only
 * ghostRankingList, listPlaces and the two archive lists start as empty objects.
 */
using System.Collections.Generic;
using WELVOVEX;
using UnityEngine;

public static class RuntimeData
{
    public static UserData user;
    public static Course[] courses;
    public static Course[] eventInfos;
    public static Course[] raceInfos;
    public static CourseInfo courseInfo;
    public static Course curentFocusCourse;
    public static ShareRideCourse currentFocusShareRide;
    public static Course[] registeredEvents;
    public static Course[] registeredRaces;
    public static ResultGame[] history;
    public static int courseCount;
    public static Mail[] mails;
    public static friend[] friends;
    public static friendInviteInfo[] friendInviteInfos;
    public static friendRequestInfo[] friendRequestInfos;
    public static MissionPlayer[] dailyPlayerMissions;
    public static bool isOauthRegister;
    public static string OauthMail;
    public static Bicycle[] bicycleStores;
    public static Avatar[] avatarStores;
    public static Helmet[] helmetStores;
    public static SpecialItem[] specialItems;
    public static int[] itemSelected;
    public static AppVersionInfo appVersion;
    public static RankingPoint[] rankingPoints;
    public static List<GhostInfo> ghostRankingList = new List<GhostInfo>();
    public static ListPlace listPlaces = new ListPlace();
    public static ResultGame GhostInfo;
    /// <summary>
    /// True only when the user has a subscription whose status is not None. Reading it needs user
    /// and user.info to be set.
    /// </summary>
    public static bool isPremium => user.info.subscription != null && user.info.subscription.status != SubscriptionStatus.None;
    public static bool isProRacing;
    public static ImageHome[] imageHomes;
    public static ListChallenges challenges;
    public static SoundAdmin[] soundAdmins;
    public static Plan[] subscriptionPlans;
    public static int currentSRIndex;
    public static float joinRoomTrackingTime;
    public static ShareRideInfo shareRideInfo;

    /// <summary>
    /// Values of UserData.type.
    /// </summary>
    public static class UserType
    {
        public const int Online = 0;
    }
    /// <summary>
    /// Maps Unity's platform to the Platforms enum, with editor and player builds of the same OS
    /// mapped alike. The checks are separate but the platforms are distinct, so at most one
    /// matches; any platform not listed gives Platforms.None.
    /// </summary>
    public static Platforms RuntimePlatform
    {
        get
        {
            var result = Platforms.None;

            var platform = Application.platform;

            if (platform == UnityEngine.RuntimePlatform.WindowsEditor || platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                result = Platforms.Win;
            }
            if (platform == UnityEngine.RuntimePlatform.OSXEditor || platform == UnityEngine.RuntimePlatform.OSXPlayer)
            {
                result = Platforms.Mac;
            }
            if (platform == UnityEngine.RuntimePlatform.LinuxPlayer || platform == UnityEngine.RuntimePlatform.LinuxEditor)
            {
                result = Platforms.Linux;
            }
            if (platform == UnityEngine.RuntimePlatform.WebGLPlayer)
            {
                result = Platforms.WebGL;
            }
            if (platform == UnityEngine.RuntimePlatform.Android)
            {
                result = Platforms.Android;
            }
            if (platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                result = Platforms.iOS;
            }

            return result;
        }
    }

    /// <summary>
    /// Start empty and non-null, so items can be added without a null check.
    /// </summary>
    public static List<Vimeo.VimeoVideo> ArchiveVideos= new List<Vimeo.VimeoVideo>();
    public static List<string> ArchiveThumbnail= new List<string>();
}
