using System.IO;
using Mapbox.Unity.Map;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The course map of the map screens: the Mapbox view (MapBoxPan zooms on the wheel and pans on the arrow
    /// keys, MapControl moves the camera pivot on a drag, both only while the pointer is on the map image, and the route
    /// is drawn again), the Online Maps view that app_config's USE_MAP_BOX false picks (its wheel zoom over the map), and
    /// the share-ride map's start point.</summary>
    [Collection("player")]
    public class MapViewTests
    {
        [Fact]
        public void OnTheMapTheWheelZoomsWithinSevenToEighteenTheKeysPanAndADragMovesTheCamera()
        {
            using var server = ServerFixture.Start();
            var player = TrainingTests.AtCourse("rider1@example.com", "password1", 1);
            var map = player.Find("trainingScreen/mapbox/map").GetComponent<AbstractMap>();
            var line = player.Find("trainingScreen/mapbox/LinesOnMap").GetComponent<LineRenderer>();
            var center = map.CenterLatitudeLongitude;
            Assert.Equal(4, line.positionCount);

            // Off the map the keys do nothing.
            player.Execute("key RightArrow");
            Assert.Equal(center, map.CenterLatitudeLongitude);

            var second = line.GetPosition(1);
            player.Execute("scroll mapImage 1");
            Assert.Equal(7f, map.Zoom);
            Assert.NotEqual(second, line.GetPosition(1));
            player.Execute("scroll mapImage 1000");
            Assert.Equal(18f, map.Zoom);
            player.Execute("scroll mapImage -1000");
            Assert.Equal(7f, map.Zoom);

            second = line.GetPosition(1);
            player.Execute("key RightArrow");
            Assert.True(map.CenterLatitudeLongitude.y < center.y);
            Assert.Equal(center.x, map.CenterLatitudeLongitude.x);
            player.Execute("key UpArrow");
            Assert.True(map.CenterLatitudeLongitude.x < center.x);
            Assert.NotEqual(second, line.GetPosition(1));

            var pivot = player.Find("trainingScreen/camPivot").transform;
            player.Execute("drag mapImage 40 -20");
            Assert.True(pivot.localPosition.x < 0 && pivot.localPosition.z > 0, pivot.localPosition.ToString());
        }

        [Fact]
        public void WithoutMapboxTheOnlineMapsViewDrawsTheRouteAndItsAltitudes() => WithoutMapbox(() =>
        {
            using var server = ServerFixture.Start();
            var player = TrainingTests.AtCourse("rider1@example.com", "password1", 1);
            var shown = player.Show();
            Assert.Contains("trainingScreen/onlineMap/container//Population \"905m\"", shown);
            Assert.DoesNotContain("trainingScreen/mapbox/container//Population", shown);
            var line = player.Find("trainingScreen/onlineMap/LinesOnMap").GetComponent<LineRenderer>();
            Assert.Equal(4, line.positionCount);

            // Over the map image the wheel zooms a level a notch, and the route is drawn again.
            var map = Object.FindObjectOfType<OnlineMaps>();
            var zoom = map.floatZoom;
            var second = line.GetPosition(1);
            player.Execute("scroll mapImage 2");
            Assert.Equal(zoom + 2, map.floatZoom);
            Assert.NotEqual(second, line.GetPosition(1));
        });

        [Fact]
        public void WithoutMapboxTheShareRideMapDrawsTheRideAndThenTheCreatePanelsCourse() => WithoutMapbox(() =>
        {
            using var server = ServerFixture.Start();
            server.Store.Rider(1)["isTest"] = 1;
            server.Store.Rider(1)["isHost"] = true;
            var player = ShareRideTests.AtList("rider1@example.com", "password1");
            // The first ride, 週末の峠ライド, on the mountain course; the create panel picks the lake course first.
            Assert.Contains("freerideScreen/onlineMap/container//Population \"940m\"", player.Show());
            player.Execute("click btnCreateSR");
            Assert.True(player.WaitUntil(() => player.Show().Contains("freerideScreen/onlineMap/container//Population \"905m\"")), player.Show());
        });

        /// <summary>Runs the test with app_config's USE_MAP_BOX false: the Online Maps view draws.</summary>
        static void WithoutMapbox(System.Action test)
        {
            var config = Path.Combine(Application.streamingAssetsPath, "app_config.cfg");
            var shipped = File.ReadAllText(config);
            try
            {
                File.WriteAllText(config, shipped.Replace("USE_MAP_BOX:true", "USE_MAP_BOX:false"));
                test();
            }
            finally
            {
                File.WriteAllText(config, shipped);
                AppConfig.USE_MAP_BOX = true;
            }
        }

        [Fact]
        public void TheShareRideMapMakesItsStartPointFromTheCheckpointPrefab()
        {
            using var server = ServerFixture.Start();
            var player = ShareRideTests.AtList("rider2@example.com", "password2");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Checkpoint(Clone)/_image [image start")), player.Show());
        }

        [Fact]
        public void TheShareRideMapHidesTheFinishPointWhenTheNextCourseEndsWhereItStarts()
        {
            using var server = ServerFixture.Start();
            var player = ShareRideTests.AtList("rider2@example.com", "password2");
            // The first ride's mountain course has its own finish; the lake course ends at its start.
            Assert.True(player.WaitUntil(() => player.Show().Contains("Checkpoint(Clone)/_image [image finish]")), player.Show());
            player.Execute($"click ItemListCourse(Clone)#{RideTests.Row(player, "湖畔シェアライド")}");
            Assert.True(player.WaitUntil(() => player.Show().Contains("Checkpoint(Clone)/_image [image startFinish]")), player.Show());
            Assert.DoesNotContain("[image finish]", player.Show());
        }
    }
}
