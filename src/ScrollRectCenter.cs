/*
 * Snaps a scrollbar-driven list to evenly spaced positions when a drag ends. Start builds
 * m_ItemCount snap values and sizes the grid tall enough for all rows. OnEndDrag reads the
 * scrollbar value, and GetCurrTargetItem sets it to the nearest snap value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectCenter : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public Scrollbar m_Scrollbar;
    public Transform m_View;
    public int m_ItemCount;
    public RectTransform m_GridLayoutGroup;
    public List<RectTransform> m_RectItems = new List<RectTransform>();
    public float itemWidth = 750f;
    public float itemHeight = 345f;
    private float m_EndScrV;
    private float allWidth;
    private float allHeight;
    float[] m_ItemsScrV;
    bool isCenter;
    float m_targetvalue;
    void Start()
    {
        if (m_Scrollbar)
        {
            m_Scrollbar.value = 0;
        }
        // Point i is i divided by m_ItemCount, so four items give 0, 0.25, 0.5 and 0.75. Index 0
        // keeps the array default of 0, and 1.0 is never a snap point.
        m_ItemsScrV = new float[m_ItemCount];
        for (int i = 0; i < m_ItemCount; i++)
        {
            if (i != 0)
            {
                m_ItemsScrV[i] = (1.0f / m_ItemCount) * i;
            }
        }
        // Height uses m_RectItems.Count, not m_ItemCount.
        allHeight = m_RectItems.Count * itemHeight;
        m_GridLayoutGroup.sizeDelta = new Vector2(itemWidth, allHeight);
        m_Scrollbar.onValueChanged.AddListener(SliderChange);

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_EndScrV = m_Scrollbar.value;
        GetCurrTargetItem(m_EndScrV);
    }

    /// <summary>
    /// Finds the snap point nearest to value and moves the scrollbar there. temp starts at 1 because
    /// scrollbar values lie in 0..1.
    /// </summary>
    void GetCurrTargetItem(float value)
    {
        float temp = 1f;
        float currV = 0;
        for (int i = 0; i < m_ItemsScrV.Length; i++)
        {
            if (value < m_ItemsScrV[i])
            {
                currV = m_ItemsScrV[i] - value;
            }
            else
            {
                currV = value - m_ItemsScrV[i];
            }
            // The strict comparison keeps the earlier point on a tie. With value 0.6 and four
            // items, the distances are 0.6, 0.35, 0.1 and 0.15, so 0.5 wins.
            if (currV < temp)
            {
                temp = currV;
                m_targetvalue = m_ItemsScrV[i];
            }
        }
        m_Scrollbar.value = m_targetvalue;


    }

    public void SliderChange(float value)
    {

    }
}
