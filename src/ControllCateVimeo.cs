/*
 * Builds one category panel under Content for each fixed Vimeo category key. It files each video
 * and its thumbnail into every panel whose key appears in that video's category strings, then
 * gives each panel a display title. listVimeo and listThumbVimeo are read as parallel lists by
 * index. Every panel shares the same livestream controller and the same title and description
 * texts.
 */
using Galvivio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vimeo;
public class ControllCateVimeo : MonoBehaviour
{
    /// <summary>
    /// Paired with listThumbVimeo by index: GenVimeo reads listThumbVimeo[i] for each listVimeo[i],
    /// so the thumbnail list must be at least as long.
    /// </summary>
    public List<VimeoVideo> listVimeo;
    public List<string> listThumbVimeo;
    [SerializeField]
    private GameObject prefabCateVimeo;
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private Text VideoTile;
    [SerializeField]
    private Text VideoDes;
    public List<CateVimeo> listCategory= new List<CateVimeo>();
    [SerializeField]
    LivestreamController live;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void GenVimeo()
    {
        // documentary
        // education
        // event
        // titlesandcredits
        // trailer
        // travel
        // wedding
        var listcate = new string[] { "documentary", "education", "event", "titlesandcredits", "trailer", "travel", "wedding" };
        // Panels are appended to listCategory in this array's order, which is also their order as
        // children of Content.
        foreach(var item in listcate)
        {
            var newCate = Instantiate(prefabCateVimeo, Content).GetComponent<CateVimeo>();
            newCate.cate = item;
            newCate.live = live;
            newCate.VideoTitle = VideoTile;
            newCate.VideoDes = VideoDes;
            listCategory.Add(newCate);
        }
        for(int i=0;i<listVimeo.Count;i++)
        {
           Debug.Log($"Vimeo {i} : {listVimeo[i].categories.Count}");
            if (listVimeo[i].categories.Count > 0)
            {
                foreach (var item in listVimeo[i].categories)
                {
                    foreach(var category in listCategory)
                    {
                        // This is a substring match, so any category string containing the key
                        // counts. One video can land in several panels, and twice in one panel if
                        // two of its strings contain the same key.
                        if(item.Contains(category.cate))
                        {
                            category.cateVimeoVideos.Add(listVimeo[i]);
                            category.listThumbnail.Add(listThumbVimeo[i]);
                            category.pairCateVimeo.Add(new KeyValuePair<VimeoVideo, string>(listVimeo[i], listThumbVimeo[i]));
                        }
                    }
                }
            }
        }
        // Maps each key to the title shown on its panel; for example, "travel" becomes "2021
        // RACE". A key with no mapping hides its panel and ends the method at that point.
        foreach(var item in listCategory)
        {
            string cateName = "";
            if(item.cate == "event")
            {
                cateName = "RACE REPORT";
            }
            else if(item.cate == "documentary")
            {
                cateName = "RIDER/TEAM DOCUMENT";
            }else if(item.cate == "education")
            {
                cateName = "JCL TEAM UKYO";
            }
            else if(item.cate == "titlesandcredits")
            {
                cateName = "2023 RACE";
            }
            else if (item.cate == "trailer")
            {
                cateName = "2022 RACE";
            }
            else if (item.cate == "travel")
            {
                cateName = "2021 RACE";
            }
            else if (item.cate == "wedding")
            {
                cateName = "BANK LEAGUE";
            }
            else
            {
                item.gameObject.SetActive(false);
                return;
            }
            item.SetData(cateName);
        }
    }
}
