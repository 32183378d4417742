/*
 * On Start, sizes the grid cells so that four columns fit rectTransform's width, taking 20 off
 * each cell's width, with the height fixed at yCellDef. A width of 1000 gives cells of 230 × 280.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaculateCell : MonoBehaviour
{
    // xCellDef and yCellDef default is 400 and 280
    float xCellDef = 400;
    float yCellDef = 280;
    
    [SerializeField]private GridLayoutGroup gridLayout;
    [SerializeField]private RectTransform rectTransform;
    
    void Start()
    {
        ResizeCell();
    }

    void Update()
    {
        
    }

    void ResizeCell()
    {
        // minus 20 for padding
        float xCell = 0;
        xCell = rectTransform.rect.width/4 - 20;
        gridLayout.cellSize = new Vector2(xCell, yCellDef);
    }
}
