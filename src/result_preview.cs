/*
 * Shows one ranking entry at a time. Start hides all of this object's children. Each lank method
 * stores an index and calls showhide. showhide hides every child of _parentTransform and
 * _parentTransformTR, then enables the child at that index under this object and under
 * _parentTransformTR.
 */
using UnityEngine;

public class result_preview : MonoBehaviour
{
    [SerializeField]
    Transform _parentTransform;
    GameObject ChildObject;
    public int thisNum;
    [SerializeField]
    Transform _parentTransformTR;
    // Start is called before the first frame update

    void Start()
    {
        int _kids = transform.childCount;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
   
    }
    public void OnEnable()
    {
      
    }


        // Update is called once per frame
    void Update()
    {
    }

    public void lank0()
    {
        thisNum = 0;
        showhide();
    }

    public void lank1()
    {
        thisNum = 1;
        showhide();
    }

    public void lank2()
    {
        thisNum = 2;
        showhide();
    }

    public void lank3()
    {
        thisNum = 3;
        showhide();
    }

    public void showhide()
    {
        foreach (Transform child in _parentTransform)
        {
            child.gameObject.SetActive(false);
        }

        foreach (Transform child in _parentTransformTR)
        {
            child.gameObject.SetActive(false);
        }
        // GetChild throws if thisNum is not below the child count, so lank3 needs at least four
        // children under both this object and _parentTransformTR.
        gameObject.transform.GetChild(thisNum).gameObject.SetActive(true);
       _parentTransformTR.transform.GetChild(thisNum).gameObject.SetActive(true);
    }
}
