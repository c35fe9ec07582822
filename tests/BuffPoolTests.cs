/*
 * Tests BuffManager and the two pool kinds. The first test adds, removes, updates and times out
 * buffs keyed by territory, layer and index, then loads buffs from an XML file in the persistent
 * folder. The second checks how each pool prefills, allocates past its prefill and treats frees
 * once it is full, for plain objects, for scene objects, and for UI items placed under a panel.
 */
using ObjectPoolSystem;
using UnityEngine;
using Xunit;

/// <summary>Buffs, and both pairs of object pools.</summary>
public class BuffPoolTests : SceneTest
{
    [Fact]
    public void BuffsCombineExpireAndLoadFromXml()
    {
        var buffs = Add<BuffManager>();
        Frames(1);
        // Indices 1 and 2 each get two entries here, so the RemoveBuff and UpdateBuff calls below
        // change only one entry of a pair.
        buffs.AddBuff(0, 0, 1, 10);
        buffs.AddBuff(0, 0, 1, 1);
        buffs.AddBuff(0, 0, 2, 1.5f);
        buffs.AddBuff(0, 0, 2, 2);
        buffs.AddBuff(0, 0, 3, 5);
        buffs.AddBuff(0, 0, 4, 100);
        Assert.Equal(185, buffs.CallBuff(49, 0, 0));
        buffs.RemoveBuff(0, 0, 1, 10);
        buffs.UpdateBuff(0, 0, 2, 2, 4);
        Assert.Equal(305, buffs.CallBuff(49, 0, 0));
        // Layer 1 of territory 0 holds no buffs, so the input 7 comes back unchanged.
        Assert.Equal(7, buffs.CallBuff(7, 0, 1));

        // A timestamp already in the past is dropped at the next frame, while the two identical
        // entries below both stay and sum to 20 until they lapse as well.
        buffs.AddBuff(1, 1, 1, 10, BuffManager.GetTimeStamp() - 1);
        buffs.AddBuff(1, 2, 1, 10, 1);
        buffs.AddBuff(1, 2, 1, 10, 1);
        Assert.Equal(10, buffs.CallBuff(0, 1, 1));
        Frames(1);
        Assert.Equal(0, buffs.CallBuff(0, 1, 1));
        Assert.Equal(20, buffs.CallBuff(0, 1, 2));
        Until(() => buffs.CallBuff(0, 1, 2) == 0);

        // The XML uses the same territory, layer, index and value order as AddBuff's arguments.
        Write(Persistent, "BuffXml.xml", "<root><buff><territory>6</territory><layer>9</layer><index>2</index><value>3</value></buff><buff><territory>6</territory><layer>9</layer><index>1</index><value>4</value></buff></root>");
        buffs.CallNativeBuff();
        Assert.Equal(15, buffs.CallBuff(1, 6, 9));
    }

    class Bullet { }

    [Fact]
    public void PoolsPrefillAllocateFreeAndDropWhenFull()
    {
        var plain = new CPoolManager<Bullet>();
        // The pool is prefilled with 2 items and holds at most 3.
        plain.InitPool(null, 2, 3);
        Assert.Equal(2, plain.PoolItemNum());
        Bullet a = plain.Allocate(), b = plain.Allocate(), c = plain.Allocate();
        Assert.Equal(0, plain.PoolItemNum());
        Assert.Equal(3, plain.CurrUseNum());
        // The pool takes back a, b and c, which fill it to 3, and drops the unknown fourth object;
        // c, freed last among those kept, is the next one handed out.
        foreach (var freed in new[] { a, b, c, new Bullet() }) plain.Free(freed);
        Assert.Equal(3, plain.PoolItemNum());
        Assert.Same(c, plain.Allocate());

        var prefab = new GameObject("bullet").transform;
        var objects = new CObjectPoolManager<Transform>();
        // Two objects are prefilled and the pool holds at most two; the third Allocate creates a
        // new object beyond that.
        objects.InitPool(prefab, 2, 2, null, "Bullets");
        Assert.Equal(2, objects.PoolItemNum());
        Transform x = objects.Allocate(), y = objects.Allocate(), z = objects.Allocate();
        Assert.True(z.gameObject.activeSelf);
        // The name matches the prefab, so allocated copies do not carry Unity's clone suffix.
        Assert.Equal("bullet", z.name);
        Assert.Equal("Bullets", z.parent.name);
        objects.Free(x);
        objects.Free(y);
        Assert.False(x.gameObject.activeSelf);
        objects.Free(z);
        // With the pool already full from x and y, z is destroyed, and Unity's overloaded equality
        // makes a destroyed object compare equal to null.
        Assert.True(z == null);
        Assert.Equal(2, objects.PoolItemNum());

        var panel = new GameObject("Panel", typeof(RectTransform));
        var item = new GameObject("cell", typeof(RectTransform)).GetComponent<RectTransform>();
        var ui = new CObjectPoolManager<RectTransform>();
        // The three prefilled items are created as children of the panel, and allocated items keep
        // that parent.
        ui.InitUIPool(item, 3, 4, panel);
        Assert.Equal(3, panel.transform.childCount);
        Assert.Same(panel.transform, ui.Allocate().parent);
    }
}
