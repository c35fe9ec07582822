/*
 * Creates the main scene from code: a GameManager object holding the manager components, a Canvas
 * whose children form the UI layers, and an EventSystem. Each AddComponent runs that component's
 * Awake at once, so the managers wake in the order added, and ResourcesManager and CUIManager get
 * their settings only after their AddComponent returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the main Unity scene holds: the GameManager with the managers, and the Canvas with the window layers.
/// </summary>
public static class MainScene
{
    /// <summary>Builds the scene; server is the resource server's address, such as http://127.0.0.1:8000/.</summary>
    public static void Build(string server)
    {
        var gm = new GameObject("GameManager", typeof(Renderer));
        gm.AddComponent<CGameManager>();
        gm.AddComponent<EventManager>();
        gm.AddComponent<CXMLInfoManager>();
        var resources = gm.AddComponent<ResourcesManager>();
        // Plain concatenation, so server must end in a slash; without one, the file name would run
        // into the last path segment.
        resources.GetHttpGameVersion = server + "version.txt";
        resources.DownLoadServerVersionFileURL = server + "Android/";
        gm.AddComponent<CABManager>();
        gm.AddComponent<CAudioManager>();
        gm.AddComponent<CHttpManager>();
        gm.AddComponent<CLuaLoader>().injections = new Injection[0];
        gm.AddComponent<CLuaManager>();

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // The added RectTransform replaces the plain Transform. Parenting with worldPositionStays
        // false keeps the zero local position, so every layer starts at the canvas origin.
        GameObject Child(string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(canvas.transform, false);
            return go;
        }
        Child("UIMask", typeof(Image));
        var tips = Child("DebugTips", typeof(Text));
        var toggle = Child("btnPanel", typeof(Image), typeof(Button));
        var panel = Child("Panel");
        var bottom = Child("BottomWindow");
        var mid = Child("MidWindow");
        var top = Child("TopWindow");
        // Any Awake of CUIManager runs inside AddComponent, before the six assignments below, so
        // only Start or later code can rely on these fields.
        var ui = canvas.AddComponent<CUIManager>();
        ui.DebugTips = tips.GetComponent<Text>();
        ui.m_btn = toggle.GetComponent<Button>();
        ui.m_RectTransform = (RectTransform)panel.transform;
        ui.m_BottomWindow = bottom;
        ui.m_MidWindow = mid;
        ui.m_TopWindow = top;
        new GameObject("EventSystem", typeof(EventSystem));
    }
}
