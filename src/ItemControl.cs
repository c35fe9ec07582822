/*
 * Lays the CreateItems list out in one row and moves every item together. Centering shifts the
 * whole row so that one item lands at x = 0. Init must follow CreateItems.Creat and come before
 * any move.
 */
using UnityEngine;

/// <summary>
/// 横向排列 item, 拖动时整体移动, 松手或点击时把 item 移到中心 (x = 0)
/// </summary>
public class ItemControl : MonoBehaviour
{
    public float ItemSpace = 200f;

    private CreateItems _createItems;

    public void Init(CustomSlider customSlider, CreateItems createItems)
    {
        _createItems = createItems;
        for (int i = 0; i < _createItems.Items.Count; i++)
        {
            // With ItemSpace 200, the items sit at x = 0, 200, 400 and so on.
            _createItems.Items[i].transform.localPosition = new Vector3(i * ItemSpace, 0, 0);
        }
    }

    public void OnDrag(Vector2 delta)
    {
        Move(delta.x);
    }

    /// <summary>
    /// 离中心最近的 item 居中
    /// </summary>
    public void AutomaticCenter()
    {
        CItem nearest = null;
        foreach (CItem item in _createItems.Items)
        {
            // The strict < keeps the earlier item on a tie, so with items at -100 and 100 the
            // first one is centred.
            if (nearest == null || Mathf.Abs(item.transform.localPosition.x) < Mathf.Abs(nearest.transform.localPosition.x))
            {
                nearest = item;
            }
        }
        if (nearest != null)
        {
            ItemCenter(nearest);
        }
    }

    public void ItemCenter(CItem item)
    {
        Move(-item.transform.localPosition.x);
    }

    void Move(float x)
    {
        foreach (CItem item in _createItems.Items)
        {
            item.transform.localPosition += new Vector3(x, 0, 0);
        }
    }
}
