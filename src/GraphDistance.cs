/*
 * Draws a horizontal distance bar. CreateChart reads the box size, stores the route length and
 * lays down ruler ticks. After that, SetCurrentDistance and CreateRewardItem place items along the
 * bar in proportion to distance over route length. SetPosition also moves the line's second point
 * to the item's x, so the line ends at whichever item was placed last. CreateChart has to run
 * first, because maxDistance and lengthChart are set there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphDistance : MonoBehaviour
{
    public UILineRenderer lineRenderer;
    public RectTransform rectBox;
    public RectTransform lineRuler;
    public GameObject currentDistance;
    public GameObject rewardItem;

    /// <summary>
    /// These are defaults only; CreateChart replaces both with the box's rect size.
    /// </summary>
    protected float lengthChart = 1100f;
    protected float heightChart = 40f;
    protected float ratioW = 0;

    float maxDistance;
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void CreateChart(float longRoad)
    {
        maxDistance = longRoad;
        heightChart = rectBox.rect.height;
        lengthChart = rectBox.rect.width;
        ratioW = lengthChart / longRoad;
        
        CreateLineRuler(longRoad);
    }

    public void CreateLineRuler(float longRoad)
    {
        float eachRulerInMeter = 200f;
        // One tick per 200 m, rounded up. For example, 2500 m gives 12 full steps plus a 100 m
        // remainder, so 13 ticks at 0, 200, …, 2400 m.
        int quantityRuler = (int)(longRoad / eachRulerInMeter);
        if ((longRoad % eachRulerInMeter) > 0)
        {
            quantityRuler += 1;
        }
        for (int i = 0; i < quantityRuler; ++i)
        {
            var item = Instantiate(lineRuler, lineRenderer.transform);
            var posistion = Vector3.zero;
            posistion.x = i * eachRulerInMeter * ratioW;
            item.localPosition = posistion;

            float height = heightChart * 0.3f;
            float width = 2;
            var text = item.GetComponentInChildren<Text>();

            // Only every fifth tick (one per 1000 m) is kept and labelled; the rest are destroyed,
            // and so is a fifth tick that happens to be the last one. In the 2500 m example, ticks
            // 0, 5 and 10 survive with the labels 0, 1000 and 2000.
            if (i % 5 == 0)
            {
                height = heightChart * 0.5f;
                width = 4;
                if(i != quantityRuler - 1)
                    text.text = (i * eachRulerInMeter).ToString();
                else
                    Destroy(item.gameObject);
            }
            else
            {
                Destroy(item.gameObject);
            }
            Vector2 rect = item.sizeDelta;
            rect.y = height;
            rect.x = width;
            item.sizeDelta = rect;
        }
    }

    public void CreateRewardItem()
    {
        // Places three rewards at 1000, 2000 and 3000 m. Any of these beyond maxDistance lands
        // past the right end of the bar.
        for (int i = 1; i < 4; ++i)
        {
            GameObject reward = Instantiate(rewardItem, transform);
            reward.SetActive(true);
            SetPosition(1000 * i, reward.transform);
        }
    }

    public void SetCurrentDistance(int distance)
    {
        SetPosition(distance, currentDistance.transform);
    }

    void SetPosition(int distance, Transform item)
    {
        // distance is converted to float before the division. For example, 500 m on a 2500 m route
        // with an 1100-wide bar gives a ratio of 0.2 and an x of 220.
        float ratio = distance / maxDistance;
        item.localPosition = new Vector3(ratio * lengthChart, item.localPosition.y, item.localPosition.z);
        // Edits an element of the renderer's Points array in place rather than assigning a new
        // array.
        lineRenderer.Points[1].x = item.localPosition.x;
    }
}
