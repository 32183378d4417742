/*
 * Shows a countdown digit sprite and, while canAnim is set, grows it each physics step from 0.8
 * toward 1.3 scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountDownUIControl : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> listImageCount;
    [SerializeField]
    Image count;
    Vector3 oldsize;
    public bool canAnim = false;
    // Start is called before the first frame update
    void Start()
    {
        count.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        oldsize = count.transform.localScale;
    }

    public void Show(bool isShow)
    {
        this.gameObject.SetActive(isShow);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        var newsize = new Vector3(1.3f, 1.3f, 1);
        if (!canAnim)
            return;
        // Each step covers 2% of the remaining way toward 1.3, so growth slows and never quite
        // reaches it.
        count.rectTransform.localScale = Vector3.Slerp(oldsize, newsize, 0.02f);
        oldsize = count.rectTransform.localScale;
    }
    public void SetImageCount(float countTime)
    {
        // Truncates, then subtracts one: 3.7 picks the third sprite, and values below 1 throw.
        count.sprite = listImageCount[(int)countTime-1];
        count.rectTransform.localScale = new Vector3(0.8f, 0.8f, 1);
        oldsize = count.rectTransform.localScale;
    }
}
