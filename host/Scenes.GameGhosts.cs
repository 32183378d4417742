using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vimeo.Player;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's ghosts, challenges and landmarks: the video's clock as the places and challenges read it
        /// (a Vimeo player over the ride's VideoPlayer, with its VideoTimeService), the ghost's panel (shown by its
        /// LoadData) and the challenge list with its view
        /// prefab and effects.</summary>
        static void GameGhosts(GameObject canvas, GameObject video)
        {
            var vimeo = Node("VimeoPlayer", null, typeof(VimeoPlayer), typeof(VideoTimeService)).GetComponent<VimeoPlayer>();
            vimeo.controller = Node("controller", vimeo.gameObject, typeof(VideoController)).GetComponent<VideoController>();
            vimeo.controller.videoPlayer = video.GetComponent<VideoPlayer>();
            Set(vimeo.GetComponent<VideoTimeService>(), "_videoPlayer", vimeo);

            Node("ghostInfoMainScreen", canvas, typeof(GhostInfoMainScreen)).SetActive(false);

            // A challenge view's effects by index: success, failure, then the targets 20 to 60 (averaged, or once).
            Node("challengeList", canvas, typeof(ChallengeListViewModel), typeof(ChallengeListView));
            EngineHost.RegisterPrefab("Prefabs/ChallengeView", () =>
            {
                var view = Node("ChallengeView", null, typeof(ChallengeView)).GetComponent<ChallengeView>();
                Set(view, "ChallengeVFXs", new[] { "Success", "Fail", "Average20", "Average30", "Average40", "Average50", "Average60" }.Select(ChallengeEffect).ToArray());
                Set(view, "ChallengeVFXsNotAVG", new[] { "Success", "Fail", "Once20", "Once30", "Once40", "Once50", "Once60" }.Select(ChallengeEffect).ToArray());
                return view.gameObject;
            });
            Set(canvas.GetComponentInChildren<ChallengeListView>(), "_challengeViewPrefab", Resources.Load<GameObject>("Prefabs/ChallengeView").GetComponent<ChallengeView>());
        }

        /// <summary>A challenge effect prefab: its canvas under it.</summary>
        static GameObject ChallengeEffect(string name)
        {
            EngineHost.RegisterPrefab("VFX/Challenge" + name, () =>
            {
                var effect = Node("Challenge" + name, null);
                Node("Canvas", effect, typeof(Canvas));
                return effect;
            });
            return Resources.Load<GameObject>("VFX/Challenge" + name);
        }
    }
}
