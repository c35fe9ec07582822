/*
 * Opens UI prefabs from asset bundles under three layer containers. Bottom-layer windows are kept
 * as a pair, current and previous: reopening the previous one swaps the two by toggling active
 * state, and opening a third destroys the older one after running its destroy callback. Mid and
 * top windows are instantiated and handed to the callback but not tracked. A new bottom window is
 * shown behind a mask image that turns opaque, fades out over half a second and is then hidden.
 * Start also wires a button that toggles a panel between two anchored positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
public class CUIManager : MonoBehaviour
{
    // 界面层级
    public enum WindowLayer
    {
        BottomWindow,
        MidWindow,
        TopWindow,
    }
    public Text DebugTips;
    public static CUIManager instance;
    /// <summary>
    /// 界面预设储存容器
    /// </summary>
    private Dictionary<string, GameObject> m_WindowMaps = new Dictionary<string, GameObject>();
    public Canvas m_MainUICanvas;
    public GameObject m_BottomWindow;
    public GameObject m_MidWindow;
    public GameObject m_TopWindow;
    [SerializeField]
    GameObject m_UIMask;
    Color m_TargetColor;
    Color m_FadeColor;


    /// <summary>
    /// The two bottom windows, each paired with its destroy callback. The callbacks move together
    /// with their windows whenever the pair shifts or swaps.
    /// </summary>
    GameObject PreBWindow;
    System.Action m_PreWindowDestroyCallback;
    GameObject CurrBWindow;
    System.Action m_CurrBWindowDestroyCallback;
    EventManager m_EventManager;
    private void Awake()
    {
        if (instance==null)
        {
            instance = this;
        }
    }
    private int tipsnum = 0;
    // Use this for initialization
    void Start()
    {
        if(m_EventManager == null)
        {
            m_EventManager = EventManager.instance;
        }
        if (m_MainUICanvas == null)
        {
            m_MainUICanvas = this.gameObject.GetComponent<Canvas>();
        }
        AddEventListener();
        if (m_UIMask == null)
        {
            m_UIMask =this.transform.Find("UIMask").gameObject;
        }
        if (m_UIMask)
        {
            // Keeps the mask image's colour as configured in the scene.
            m_TargetColor = m_UIMask.GetComponent<Image>().color;
        }
        m_btn.onClick.AddListener(() =>
        {
            if (m_RectTransform != null)
            {
                // Open places the panel at the anchor origin, and closed moves it to y 470.
                isOpen = !isOpen;
                if (isOpen)
                {
                    m_RectTransform.anchoredPosition = Vector2.zero;
                }
                else
                {
                    m_RectTransform.anchoredPosition = new Vector2(0, 470);
                }
            }
        });

    }

    [LuaCallCSharp(XLua.GenFlag.No)]
    public void ShowDebugTips(string tips)
    {

        DebugTips.text = tips;
    }

    /// <summary>
    /// Each read counts. On the 100th read the text and the counter reset and an empty string is
    /// returned. For example, after 99 reads tipsnum is 99, and the next read makes it 100, which
    /// is over 99, so it clears.
    /// </summary>
    public string GetDebugTips
    {
        get
        {
            tipsnum++;
            if (tipsnum > 99)
            {
                tipsnum = 0;
                DebugTips.text = "";
            }
            return DebugTips.text;
        }
    }
    

    void OnDestroy()
    {
        RemoveEventListener();
    }

    #region 界面监听
    public Scrollbar m_Scrollbar;
    public Button m_btn;
    public RectTransform m_RectTransform;
    private bool isOpen;
    private void AddEventListener()
    {

    }
    /// <summary>
    /// 移除监听
    /// </summary>
    private void RemoveEventListener()
    {

    }

    #endregion





    #region 界面操作
    /// <summary>
    /// 创建一个新的界面 （全屏设置）
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callback"></param>
    private void CreateUIWindow(string name, Action<GameObject> callback = null) // 创建UI
    {
        // Bundle and asset are both requested under the lower-cased name.
        name = name.ToLower();
        // The mask is shown and made fully opaque before the load, so the change of window happens
        // behind it.
        m_UIMask.gameObject.SetActive(true);
        m_UIMask.GetComponent<Image>().color = new Color(m_FadeColor.r, m_FadeColor.b, m_FadeColor.g, 1);
        CABManager.instance.GetAssetBundle(name, (ab) =>
        {
            var canvasGroup = CTools.addUIChild((ab.LoadAsset(name) as GameObject), m_BottomWindow, (obj) =>
            {
                CurrBWindow = obj;
            });
            canvasGroup.gameObject.SetActive(true);
            // CurrBWindow is set to the returned object, so later bottom-window logic refers to
            // this new instance.
            CurrBWindow = canvasGroup;
            if (callback != null)
            {
                callback(canvasGroup);
            }
            // The fade and the hide share the 0.5 s delay, so the mask disappears as the fade
            // finishes.
            m_UIMask.GetComponent<Image>().DOColor(new Color(m_FadeColor.r, m_FadeColor.b, m_FadeColor.g, 0), 0.5f);
            Invoke("CloseMask", 0.5f);
        });
    }

    void CloseMask()
    {
        m_UIMask.SetActive(false);
    }

    private void CreateUIWindow(string name, WindowLayer layer)
    {
        OpenUIWindow(name, layer, null);
    }
    /// <summary>
    /// 创建一个新的界面 （全屏设置）
    /// 打开特定界面 在特定层级
    /// </summary>
    /// <param name="name"> 创建界面的 预设名字</param>
    /// <param name="layer">对应层级</param>
    public void OpenUIWindow(string name, WindowLayer layer, Action<GameObject> callback = null, Action DestroyCallback = null)
    {
        name = name.ToLower();
        switch (layer)
        {
            case WindowLayer.BottomWindow:
                OpenBottomWindow(name, callback, DestroyCallback);
                break;
            case WindowLayer.MidWindow:
                CABManager.instance.GetAssetBundle(name, (ab) =>
                {
                    var canvasGroup = CTools.addUIChild((ab.LoadAsset(name) as GameObject), m_MidWindow, (obj) => { });
                    canvasGroup.gameObject.SetActive(true);
                    if (callback != null)
                    {
                        callback(canvasGroup);
                    }
                });
                break;
            case WindowLayer.TopWindow:
                CABManager.instance.GetAssetBundle(name, (ab) =>
                {
                    var canvasGroup = CTools.addUIChild((ab.LoadAsset(name) as GameObject), m_TopWindow, (obj) => { });
                    canvasGroup.gameObject.SetActive(true);
                    if (callback != null)
                    {
                        callback(canvasGroup);
                    }
                });
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 界面交换
    /// 
    /// 打开主界面BottomWindow 用不销毁逻辑（区别其他界面可销毁）
    /// 同一界面创建只读一次 再次打开直接交换
    /// 交换规则 关闭当前界面 然后交换打开前一次界面
    /// </summary>
    public void OpenBottomWindow(string window, System.Action<GameObject> callback = null, System.Action DestroyCallback = null)
    {
        window = window.ToLower();
        if (CurrBWindow == null)
        {
            if (DestroyCallback != null)
            {
                // Only a non-null destroy callback is stored on the first open.
                m_CurrBWindowDestroyCallback = DestroyCallback;
            }
            //第一次打开
            CreateUIWindow(window, callback);
        }
        else
        {
            //与上一个界面相同则不操作

            if (window.CompareTo(CurrBWindow.name) == 0)
            {
                return;
            }
            // Second distinct window: the current one becomes the previous one, taking its destroy
            // callback along, and is hidden.
            if (PreBWindow == null)
            {
                PreBWindow = CurrBWindow;
                m_PreWindowDestroyCallback = m_CurrBWindowDestroyCallback;
                m_CurrBWindowDestroyCallback = DestroyCallback;
                CreateUIWindow(window, callback);
                PreBWindow.gameObject.SetActive(false);
            }
            else //有上一个界面的
            {
                //如果上一个界面window相同
                if (window.ToLower().CompareTo(PreBWindow.name.ToLower()) == 0)
                {
                    m_PreWindowDestroyCallback = m_CurrBWindowDestroyCallback;
                    m_CurrBWindowDestroyCallback = DestroyCallback;
                    ExchangeWindow();        //交换窗口
                    callback?.Invoke(CurrBWindow);
                }
                else
                {
                    //如果不同 销毁上一个界面
                    if (m_PreWindowDestroyCallback != null)
                    {
                        m_PreWindowDestroyCallback();
                    }
                    DestroyImmediate(PreBWindow, true);
                    PreBWindow = CurrBWindow;
                    m_PreWindowDestroyCallback = m_CurrBWindowDestroyCallback;
                    m_CurrBWindowDestroyCallback = DestroyCallback;
                    CreateUIWindow(window,
                        (obj) =>
                        {
                            callback?.Invoke(obj);
                            CurrBWindow = obj;

                            if (PreBWindow != null)
                            {
                                PreBWindow.SetActive(false);
                            }
                            if (CurrBWindow != null)
                            {
                                CurrBWindow.SetActive(true);
                            }
                        });
                }
            }
        }
    }
    /// <summary>
    /// 中层层级界面创建
    /// </summary>
    /// <param name="name"></param>
    public void OpenMidWindow(string name, System.Action<GameObject> callback = null)
    {
        OpenUIWindow(name, WindowLayer.MidWindow, callback);
    }

    /// <summary>
    /// 顶层层级界面创建
    /// </summary>
    /// <param name="name"></param>
    public void OpenTopWindow(string name, System.Action<GameObject> callback = null)
    {
        OpenUIWindow(name, WindowLayer.TopWindow, callback);
    }

    /// <summary>
    /// 界面交换
    /// </summary>
    public void ExchangeWindow()
    {
        // With no previous window there is nothing to swap. Otherwise the two references change
        // places and only the new current window stays active.
        if (PreBWindow == null) return;

        GameObject temp = PreBWindow;
        PreBWindow = CurrBWindow;
        CurrBWindow = temp;

        PreBWindow.SetActive(false);
        CurrBWindow.SetActive(true);
        CDebug.Log("当前界面与上个界面做交换");
    }



    #endregion

}
