using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The world room's notices (NotificationDetection: the popup its animator slides in and its timer
        /// out; the event and race map screens it opens to join; InitData, which a course notice has count the
        /// courses again), the join buttons (JoinButtonCheck) hidden until a registered event or race is about to
        /// start, and the maintenance poll.</summary>
        static void HomeNotices(GameObject canvas)
        {
            var popup = Node("notificationPopup", canvas, typeof(Animator), typeof(Timer), typeof(NotificationDetection));
            var notices = popup.GetComponent<NotificationDetection>();
            Set(notices, "eventScreen", canvas.transform.Find("eventScreen").gameObject);
            Set(notices, "raceScreen", canvas.transform.Find("raceScreen").gameObject);
            var loading = Node("loading", canvas);
            loading.SetActive(false);
            Set(notices, "loading", loading);

            // The join and demo buttons, which both the notice and JoinButtonCheck show and wire.
            var join = Node("joinButtons", canvas, typeof(JoinButtonCheck));
            foreach (var name in new[] { "btnJoinEvent", "btnDemo" })
            {
                var button = Node(name, join, typeof(Button));
                button.SetActive(false);
                Set(join.GetComponent<JoinButtonCheck>(), name, button.GetComponent<Button>());
                Set(notices, name, button.GetComponent<Button>());
            }
            Node("InitData", null, typeof(InitData));

            Node("MaintenanceTracking", null, typeof(MaintenanceTracking));
        }
    }
}
