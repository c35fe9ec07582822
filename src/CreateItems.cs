/*
 * Instantiates ItemCount copies of ItemPrefab under ItemParent, gives each a CItem told its index
 * and the slider, and appends them to Items.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 生成轮播的 item, 每个 item 带 CItem 并记录编号
/// </summary>
public class CreateItems : MonoBehaviour
{
    public GameObject ItemPrefab;
    public Transform ItemParent;
    public int ItemCount = 5;

    public List<CItem> Items = new List<CItem>();

    public void Creat(CustomSlider slider)
    {
        for (int i = 0; i < ItemCount; i++)
        {
            GameObject obj = Instantiate(ItemPrefab, ItemParent);
            // With a prefab named Item and the default count, the copies are Item0 to Item4. Items
            // is never cleared, so a second call adds another set.
            obj.name = ItemPrefab.name + i;
            CItem item = obj.GetComponent<CItem>();
            if (item == null)
            {
                item = obj.AddComponent<CItem>();
            }
            item.SetIndex(i, slider);
            Items.Add(item);
        }
    }
}
