/*
 * Tests for button press feedback, pointer, trigger and click helpers, a dragged carousel, scroll
 * snapping, per-line text spacing and loading a Spine character from an asset bundle. Each test
 * builds bare GameObjects through the SceneTest helpers, sets public fields or calls handlers
 * directly, lets frames pass and asserts on transforms, vertices, callbacks or logs. The button
 * and Spine tests first write an asset bundle under the persistent path for CABManager to read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The button effect, UI event helpers, carousel, scroll snap, text spacing and the Spine character.</summary>
public class WidgetTests : SceneTest
{
    /// <summary>
    /// Built with a null event system and shared by handlers whose result depends only on being
    /// called, not on pointer position or delta.
    /// </summary>
    static readonly PointerEventData Pointer = new PointerEventData(null);

    [Fact]
    public void ButtonsShrinkWhilePressedAndClick()
    {
        Write(Persistent, "AssetBundles/audio.unity3d", File.ReadAllText(Repo("StreamingAssets/AssetBundles/audio.unity3d")));
        var manager = new GameObject("GameManager", typeof(EventManager), typeof(CABManager));
        var audio = manager.AddComponent<CAudioManager>();
        var plain = Add<ButtonEffect>("plain");
        var locked = new GameObject("locked", typeof(Button)).AddComponent<ButtonEffect>();
        locked.GetComponent<Button>().interactable = false;
        var withIcon = Add<ButtonEffect>("withIcon");
        var icon = new GameObject("icon_btn").transform;
        icon.SetParent(withIcon.transform);
        Frames(1);
        // Locked has a non-interactable Button, so it should stay at scale 1. WithIcon has a child
        // named "icon_btn", so the child shrinks instead of the button itself.
        foreach (var b in new[] { plain, locked, withIcon }) b.GetComponent<EventTrigger>().OnPointerDown(Pointer);
        Frames(20);
        Assert.Equal(0.8f, plain.transform.localScale.x, 3);
        Assert.Equal(1f, locked.transform.localScale.x, 3);
        Assert.Equal(0.8f, icon.localScale.x, 3);
        Assert.Equal(1f, withIcon.transform.localScale.x, 3);
        plain.GetComponent<EventTrigger>().OnPointerUp(Pointer);
        // Reads CAudioManager's private "sounds" list and waits until one source is playing the
        // "button" clip after plain is released.
        Until(() => Field<List<AudioSource>>(audio, "sounds").Any(s => s.isPlaying && s.clip.name == "button"));
        Frames(20);
        Assert.Equal(1f, plain.transform.localScale.x, 3);
    }

    [Fact]
    public void PointerTriggerAndClickHelpersReachTheirCallbacks()
    {
        var go = new GameObject("button");
        var listener = EventTriggerListener.Get(go);
        // A second Get on the same object must return the listener already there.
        Assert.Same(listener, EventTriggerListener.Get(go));
        GameObject clicked = null;
        listener.onClick = g => clicked = g;
        listener.OnPointerClick(Pointer);
        Assert.Same(go, clicked);

        var body = Add<EventTriggerManager>("body");
        Collider hit = null;
        Vector3 at = Vector3.zero;
        body.SetTriggerEnterCallback(c => hit = c);
        body.SetTriggerEnterCallback(null);
        body.SetCollisionEnterCallback(p => at = p);
        var wall = new GameObject("wall").AddComponent<BoxCollider>();
        body.SendMessage("OnTriggerEnter", wall);
        // The collision callback receives the point of the contact, here (1, 2, 3).
        body.SendMessage("OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { point = new Vector3(1, 2, 3), normal = Vector3.up } } });
        Assert.Same(wall, hit);
        Assert.Equal(new Vector3(1, 2, 3), at);

        var events = new GameObject("EventSystem").AddComponent<EventSystem>();
        var clicks = Add<UIEventSystem>();
        int taps = 0;
        clicks.SetClickEvent(() => taps++);
        // Button 0 is down on one frame, and the pointer is over a UI object on the next; exactly
        // one tap is expected across both.
        Input.mouseButtonsDown.Add(0);
        Frames(1);
        events.pointerOverGameObject = true;
        Frames(1);
        Assert.Equal(1, taps);
    }

    [Fact]
    public void TheCarouselCreatesItemsMovesWithTheDragAndCentres()
    {
        var prefab = new GameObject("item", typeof(CItem));
        prefab.GetComponent<CItem>().ShowTex = prefab.AddComponent<Text>();
        var slider = new GameObject("slider").AddComponent<CustomSlider>();
        slider.CreateItems = slider.gameObject.AddComponent<CreateItems>();
        slider.CreateItems.ItemPrefab = prefab;
        slider.CreateItems.ItemParent = slider.transform;
        slider.ItemControl = slider.gameObject.AddComponent<ItemControl>();
        Frames(1);
        List<CItem> items = slider.CreateItems.Items;
        Assert.Equal(new[] { "0", "1", "2", "3", "4" }, items.Select(i => i.ShowTex.text));
        // Items are labelled by index and placed 200 apart, starting at 0.
        Assert.Equal(new float[] { 0, 200, 400, 600, 800 }, items.Select(i => i.transform.localPosition.x));

        // The drag delta moves items directly, so item 0 goes from 0 to -250.
        slider.OnDrag(new PointerEventData(null) { delta = new Vector2(-250, 0) });
        Assert.Equal(-250, items[0].transform.localPosition.x);
        // Ending the drag snaps to the nearest multiple of 200. -250 is 50 from -200 and 150 from
        // -400, so every item shifts by +50.
        slider.OnEndDrag(Pointer);
        Assert.Equal(new float[] { -200, 0, 200, 400, 600 }, items.Select(i => i.transform.localPosition.x));
        // Clicking item 3 at 400 centres it, which shifts every item by -400, so item 0 goes from
        // -200 to -600.
        items[3].OnPointerClick(Pointer);
        Assert.Equal(0, items[3].transform.localPosition.x);
        Assert.Equal(-600, items[0].transform.localPosition.x);
    }

    [Fact]
    public void TheScrollSnapsToTheNearestPoint()
    {
        var scroll = Add<ScrollRectCenter>();
        scroll.m_Scrollbar = new GameObject("bar").AddComponent<Scrollbar>();
        scroll.m_GridLayoutGroup = new GameObject("grid", typeof(RectTransform)).GetComponent<RectTransform>();
        scroll.m_RectItems = Enumerable.Range(0, 3).Select(i => new GameObject("cell", typeof(RectTransform)).GetComponent<RectTransform>()).ToList();
        scroll.m_ItemCount = 4;
        Frames(1);
        Assert.Equal(new Vector2(750, 1035), scroll.m_GridLayoutGroup.sizeDelta);
        // The expected values fit snap points at 0, 0.25, 0.5 and 0.75. 0.3 goes to 0.25, and 0.9
        // goes to 0.75 even though it is nearer 1.
        scroll.m_Scrollbar.value = 0.3f;
        scroll.OnEndDrag(Pointer);
        Assert.Equal(0.25f, scroll.m_Scrollbar.value);
        scroll.m_Scrollbar.value = 0.9f;
        scroll.OnEndDrag(Pointer);
        Assert.Equal(0.75f, scroll.m_Scrollbar.value);
    }

    [Fact]
    public void TextSpacingSpreadsTheCharactersOfEachLine()
    {
        var text = Add<Text>("label");
        text.text = "ab\ncd";
        var spacing = text.gameObject.AddComponent<TextSpacing>();
        spacing._textSpacing = 2;
        var vh = new VertexHelper();
        // The five characters of "ab\ncd", the newline included, each get one quad whose vertex x
        // is character index × 10 + vertex index.
        for (int c = 0; c < 5; c++)
            vh.AddUIVertexQuad(Enumerable.Range(0, 4).Select(v => new UIVertex { position = new Vector3(c * 10 + v, 0, 0) }).ToArray());
        spacing.ModifyMesh(vh);
        var stream = new List<UIVertex>();
        vh.GetUIVertexStream(stream);
        // A quad's six stream entries use vertices 0, 1, 2, 2, 3, 0, so Shift subtracts the x each
        // entry had before spacing.
        float Shift(int quad, int vertex) => stream[quad * 6 + vertex].position.x - (quad * 10 + new[] { 0, 1, 2, 2, 3, 0 }[vertex]);
        // The offset is the index within the line × 2 and resets after the newline: a 0, b 2,
        // newline 4, c 0, d 2.
        Assert.Equal(new float[] { 0, 2, 4, 0, 2 }, Enumerable.Range(0, 5).Select(q => Shift(q, 0)));
        // Every vertex of a quad moves by the same amount, so glyphs shift without being
        // stretched.
        Assert.All(Enumerable.Range(0, 6), v => Assert.Equal(2, Shift(4, v)));
    }

    [Fact]
    public void TheSpineCharacterIsBuiltFromItsBundle()
    {
        // The bundle holds a texture, an atlas and skeleton JSON, all found through the resource
        // name "hero".
        Write(Persistent, "AssetBundles/spine.unity3d", "<AssetBundle><Texture2D name=\"hero.png\" width=\"256\" height=\"128\" />" +
            "<TextAsset name=\"hero.atlas\">hero.png</TextAsset><TextAsset name=\"hero.json\">{\"bones\":[]}</TextAsset></AssetBundle>");
        var go = new GameObject("hero", typeof(CABManager), typeof(Spine.Unity.SkeletonAnimation));
        var spine = go.AddComponent<CABSpine>();
        spine.strABName = "spine";
        spine.strResName = "hero";
        var anim = go.GetComponent<Spine.Unity.SkeletonAnimation>();
        // CABSpine fills the existing SkeletonAnimation from strABName and strResName on its own,
        // so the test only waits.
        Until(() => anim.skeletonDataAsset != null);
        Assert.Equal("{\"bones\":[]}", anim.skeletonDataAsset.GetSkeletonData(true).json);
        Assert.Equal(256, ((Spine.Unity.SpineAtlasAsset)anim.skeletonDataAsset.atlasAssets[0]).textures[0].width);

        // CreateCharacter must add a fresh SkeletonAnimation, with loop, tangents and a 0.01
        // scale, when the object has none.
        Object.DestroyImmediate(anim);
        spine.CreateCharacter("spine", "hero");
        anim = go.GetComponent<Spine.Unity.SkeletonAnimation>();
        Assert.True(anim.loop && anim.calculateTangents);
        Assert.Equal("{\"bones\":[]}", anim.skeletonDataAsset.skeletonJSON.text);
        Assert.Equal(0.01f, anim.skeletonDataAsset.scale);
        var atlas = (Spine.Unity.SpineAtlasAsset)anim.skeletonDataAsset.atlasAssets[0];
        Assert.Equal("hero.png", atlas.atlasFile.text);
        Assert.Equal(256, atlas.materials[0].mainTexture.width);
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }
}
