/*
 * A slide show that defers both Init and CreateItem straight to SlideShow.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarSlideShow : SlideShow
{
    public override void Init(object[] data)
    {
        base.Init(data);
    }

    public override GameObject CreateItem(int index)
    {
        return base.CreateItem(index);
    }
}
