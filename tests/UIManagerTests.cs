/*
 * Opens windows from bundles written under the persistent AssetBundles folder and checks
 * CUIManager's layers. It covers bottom windows swapping, with at most two kept, the mask fading
 * out, debug tips and the panel toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>UI windows through CUIManager in the main scene.</summary>
public class UIManagerTests : SceneTest
{
    readonly CUIManager m_UI;

    public UIManagerTests()
    {
        MainScene.Build("http://127.0.0.1:9/");
        foreach (string name in new[] { "wina", "winb", "winc" })
            Write(Persistent, "AssetBundles/" + name + ".unity3d", "<AssetBundle><GameObject name=\"" + name + "\"><Component type=\"RectTransform\" /></GameObject></AssetBundle>");
        m_UI = CUIManager.instance;
        Frames(1);
    }

    Transform Under(GameObject layer, string name) => layer.transform.Find(name);
    bool Shown(string name) => Under(m_UI.m_BottomWindow, name).gameObject.activeSelf;
    void Open(string name, System.Action destroyed = null)
    {
        m_UI.OpenBottomWindow(name, null, destroyed);
        // Windows appear under lower-cased names, so "WinA" is found as "wina".
        Until(() => Under(m_UI.m_BottomWindow, name.ToLower()) != null);
    }

    [Fact]
    public void BottomWindowsOpenSwapAndTheThirdDestroysTheOldest()
    {
        bool aDestroyed = false;
        Open("WinA", () => aDestroyed = true);
        GameObject mask = m_UI.transform.Find("UIMask").gameObject;
        Assert.True(mask.activeSelf);
        // After 40 frames the mask is expected to be hidden, with alpha 0.
        Frames(40);
        Assert.False(mask.activeSelf);
        Assert.Equal(0, mask.GetComponent<Image>().color.a, 3);

        Open("winb");
        Assert.False(Shown("wina"));
        Assert.True(Shown("winb"));
        // Opening a third window destroys wina and runs its destroyed callback.
        Open("winc");
        Assert.True(aDestroyed);
        Assert.Null(Under(m_UI.m_BottomWindow, "wina"));
        Assert.False(Shown("winb"));

        // ExchangeWindow swaps which of the two kept windows is shown.
        m_UI.ExchangeWindow();
        Assert.True(Shown("winb"));
        Assert.False(Shown("winc"));
        // winc is already loaded, so reopening it shows it without waiting.
        m_UI.OpenBottomWindow("winc");
        Assert.True(Shown("winc"));
        Assert.False(Shown("winb"));
    }

    [Fact]
    public void MidAndTopLayersTipsAndThePanelToggle()
    {
        m_UI.OpenMidWindow("wina");
        m_UI.OpenTopWindow("winb");
        Until(() => Under(m_UI.m_MidWindow, "wina") != null && Under(m_UI.m_TopWindow, "winb") != null);

        m_UI.ShowDebugTips("hello");
        // The tip is returned 99 times, then the empty string.
        for (int i = 0; i < 99; i++) Assert.Equal("hello", m_UI.GetDebugTips);
        Assert.Equal("", m_UI.GetDebugTips);

        // The first click sets the anchored position to zero and the second to (0,470).
        m_UI.m_btn.onClick.Invoke();
        Assert.Equal(Vector2.zero, m_UI.m_RectTransform.anchoredPosition);
        m_UI.m_btn.onClick.Invoke();
        Assert.Equal(new Vector2(0, 470), m_UI.m_RectTransform.anchoredPosition);
    }
}
