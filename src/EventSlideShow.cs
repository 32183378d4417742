/*
 * Shows a slide show of courses that, with more than one entry, advances every DelayTime seconds
 * and wraps to the first slide after the last; the placeholder shows only when there is no data.
 */
using System.Collections;
using UnityEngine;

public class EventSlideShow : SlideShow
{

    [SerializeField]
    GameObject PlaceHolder;
    public override void Init(object[] data)
    {
        PlaceHolder.SetActive(data.Length == 0);
        HideChange(data.Length > 1);
        base.Init(data);
        StartCoroutine(SlideRun(data.Length > 1));
    }
    public override GameObject CreateItem(int index)
    {
        GameObject item = base.CreateItem(index);
        // Each created slide also becomes the current focus course, so allItems must hold Course
        // objects for this cast to succeed.
        RuntimeData.curentFocusCourse = (Course)allItems[index];
        item.GetComponent<UIItemEventSlide>().SetupEvent();
        return item;
    }

    [SerializeField]
    private float DelayTime = 5f;
    IEnumerator SlideRun(bool isRun)
    {
        if (isRun)
        {
            while (true)
            {
                yield return new WaitForSeconds(DelayTime);

                if (currentIndex == totalItem - 1)
                    currentIndex = 0;
                else currentIndex++;

                ShowByIndex(currentIndex);
            }
        }
        yield return null;
    }
}
