/*
 * Spawns, removes and hides minimap player markers, one child object per player name. The names
 * matter, because each marker's MarkerFollowPlayer finds its player by matching that name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinimapPlayers : MonoBehaviour
{
    //プレイヤーの数分
    List<GameObject> markers = new List<GameObject>();
    public GameObject Marker;

    public void createMaker(string pName)
    {
        GameObject newmarker = Instantiate(Marker);
        newmarker.transform.SetParent(transform);
        newmarker.name = pName;
        markers.Add(newmarker);
    }

    /// <summary>
    /// Destroys markers named pName and drops them from the list.
    /// </summary>
    public void destroyMarker(string pName)
    {
        for (int i = 0; i < markers.Count; i++)
        {
            if (pName == markers[i].name)
            {
                Destroy(markers[i]);
                markers.RemoveAt(i);
            }
        }
    }

    private void Update()
    {
        //選択しているプレイヤーはマーカーを見えなくする
        ActiveMarker();
    }

    //マーカーアクティブ
    private void ActiveMarker()
    {
        foreach (var eachPlayer in markers)
        {
            // Every marker needs a MarkerFollowPlayer with Player set. The selected player's
            // marker has its direct children's MeshRenderers turned off, and all other markers
            // have theirs turned on.
            if (eachPlayer.GetComponent<MarkerFollowPlayer>().Player.IsSelected())
            {
                foreach (Transform eachTr in eachPlayer.transform)
                {
                    eachTr.GetComponent<MeshRenderer>().enabled = false;
                }
            }
            else
            {
                foreach (Transform eachTr in eachPlayer.transform)
                {
                    eachTr.GetComponent<MeshRenderer>().enabled = true;
                }
            }
        }
    }
}
