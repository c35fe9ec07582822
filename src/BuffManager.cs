/*
 * Keeps numeric modifiers grouped by territory and layer, plus a table of expiry timestamps for
 * the timed ones. Start must run first: it builds the empty lists for territories 0 to 6 and
 * layers 0 to 9, and any other pair makes AddBuff, RemoveBuff, UpdateBuff and CallBuff throw
 * KeyNotFoundException. Each frame, Update drops expired timed buffs from both structures.
 * CallBuff folds one layer's buffs into a final value, and CallNativeBuff fills the store from an
 * XML file.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 道具、科技等的buff统计管理,用于计算某个最终属性的值
/// 
/// 例：战斗中最终攻击力的计算方式：49(角色攻击力) x 道具A提供的攻击力加成 x 道具B的攻击力加成
/// buff统计，只需要AddBuff属性道具A和道具B的加成数据，即可
/// </summary>
public class Buff
{
    /// <summary>
    /// 属性枚举值
    /// </summary>
    public int index;
    /// <summary>
    /// 属性值
    /// </summary>
    public float value;
    /// <summary>
    /// 领域枚举值
    /// </summary>
    public int territory;
    /// <summary>
    /// 层级枚举值
    /// </summary>
    public int layer;
}

public class BuffManager : MonoBehaviour
{
    #region init

    /// <summary>
    /// Set in Awake, so if several instances exist, the last one to wake is the one kept here.
    /// </summary>
    public static BuffManager Instance { get; private set; }
    //相关buff存储位置
    /// <summary>
    /// [领域 走统一buff配置表 ]
    ///  [策划buff所在系统层级，走统一buff配置表]
    ///  [buff列表]
    /// </summary>
    private Dictionary<int, Dictionary<int, List<Buff>>> mBuff = new Dictionary<int, Dictionary<int, List<Buff>>>();
    /// <summary>
    /// 带时间的快速失效列表
    /// </summary>
    private Dictionary<Buff, long> indateList = new Dictionary<Buff, long>();


    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Seven territories by ten layers gives the only valid keys: territory 0 to 6 and layer 0
        // to 9.
        for (int i = 0; i < 7; i++)//遍历所有领域
        {
            mBuff[i] = new Dictionary<int, List<Buff>>();
            for (int j = 0; j < 10; j++)//遍历该领域下的每个层级
            {
                mBuff[i][j] = new List<Buff>();
            }
        }
    }

    void Update()
    {
        if (indateList.Count > 0)
        {
            //遍历所有带时间的buff
            long currentTime = GetTimeStamp();
            // Expired buffs are collected first because removing entries from indateList while
            // enumerating it would throw InvalidOperationException.
            List<Buff> mRemove = new List<Buff>();
            foreach (var item in indateList)
            {
                // Expiry is inclusive: a buff added at second 5000 with time 30 is removed on the
                // first frame at or after second 5030.
                if (currentTime >= item.Value)
                {
                    mRemove.Add(item.Key);
                }
            }

            foreach (var item in mRemove)
            {
                // The buff's own territory and layer locate its list, and removal is by reference,
                // so a buff already taken out by RemoveBuff is simply not found.
                mBuff[item.territory][item.layer].Remove(item);
                indateList.Remove(item);
            }
        }
    }
    #endregion
    /// <summary>
    /// 添加一个临时的buff
    /// </summary>
    /// 
    /// 
    /// <param name="territory">领域</param>
    /// <param name="layer">策划buff所在系统</param>
    /// <param name="index">属性枚举</param>
    /// <param name="value">属性值。例1001000090</param>
    /// <param name="time">时长，如果为0不限时</param>
    public void AddBuff(int territory, int layer, int index, float value, long time = 0)
    {

        Buff buff = new Buff();
        buff.index = index;
        buff.value = value;
        buff.territory = territory;
        buff.layer = layer;
        mBuff[territory][layer].Add(buff);

        // A time of 0 means permanent. Values below 99999 are seconds from now (30 at second 5000
        // gives 5030), while larger values are stored as absolute Unix seconds (100000 stays
        // 100000).
        if (time != 0)
        {
            if (time < 99999)
            {
                indateList.Add(buff, GetTimeStamp() + time);
            }
            else
            {
                indateList.Add(buff, time);
            }
        }
    }

    /// <summary>
    /// 移除一个buff
    /// </summary>
    /// <param name="territory">领域</param>
    /// <param name="layer">策划buff所在系统</param>
    /// <param name="index">属性枚举</param>
    /// <param name="value">属性值</param>

    public void RemoveBuff(int territory, int layer, int index, int value)
    {
        // The last matching buff in the list is the one removed, so duplicates go one per call,
        // and any entry in indateList stays until its expiry passes.
        List<Buff> list = mBuff[territory][layer];

        Buff buff = null;
        foreach (var item in list)
        {
            if (item.index == index && item.value == value)
            {
                buff = item;
            }
        }
        if (buff != null)
        {
            mBuff[territory][layer].Remove(buff);
        }
    }
    /// <summary>
    /// 修改指定buff的值
    /// </summary>
    /// <param name="territory">领域</param>
    /// <param name="layer">策划buff所在系统</param>
    /// <param name="index">属性枚举</param>
    /// <param name="oldValue">原属性值</param>
    /// <param name="newValue">新属性值</param>
    public void UpdateBuff(int territory, int layer, int index, int oldValue, int newValue)
    {
        List<Buff> list = mBuff[territory][layer];

        // Every buff that matches is changed, not just the first, and its expiry time is left as
        // it was.
        foreach (var item in list)
        {
            if (item.index == index && item.value == oldValue)
            {
                item.value = newValue;
            }
        }
    }

    /// <summary>
    /// Index 1 buffs are summed onto the base, index 2 buffs multiply that sum, and index 3 buffs
    /// are added last, with other indices ignored. For base 49, adds 10 and 1, multipliers 1.5 and
    /// 2, and extra 5: (49+11)×3+5 = 185. An empty layer returns the base.
    /// </summary>
    public float CallBuff(int mbase, int territory, int layer)
    {
        List<Buff> list = mBuff[territory][layer];

        List<Buff> add = new List<Buff>();
        List<Buff> mult = new List<Buff>();
        List<Buff> other = new List<Buff>();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].index == 1)
            {
                add.Add(list[i]);
            }

            if (list[i].index == 2)
            {
                mult.Add(list[i]);
            }

            if (list[i].index == 3)
            {
                other.Add(list[i]);
            }
        }

        float currentAddValue = 0;
        foreach (var item in add)
        {
            currentAddValue += item.value;
        }

        float currentMultiplyValue = 1;
        foreach (var item in mult)
        {
            currentMultiplyValue *= item.value;
        }

        float currentOtherValue = 0;
        foreach (var item in other)
        {
            currentOtherValue += item.value;
        }

        return (mbase + currentAddValue) * currentMultiplyValue + currentOtherValue;
    }

    /// <summary>
    /// 获取UTC时间戳
    /// </summary>
    /// <returns></returns>
    public static long GetTimeStamp()
    {
        // Gives whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional
        // seconds to the nearest value instead of truncating.
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
    }
    /// <summary>
    /// 读取外部xml信息，并调用添加到buff里面来
    /// </summary>
    public void CallNativeBuff()
    {
        XmlDocument xml = new XmlDocument();
        // XmlDocument.Load throws if the file is missing or is not well-formed XML.
        xml.Load(Application.persistentDataPath + "/BuffXml.xml");

        XmlNode node = xml.SelectSingleNode("root");
        // Each child of root is one buff. A missing territory, layer, index or value element
        // leaves that field at 0, and the value text must parse as a whole number.
        foreach (XmlElement ele in node.ChildNodes)
        {
            int territory = 0;
            int layer = 0;
            int index = 0;
            float value = 0;
            foreach (XmlElement childEle in ele)
            {
                if (childEle.Name == "territory")
                {
                    territory = Convert.ToInt32(childEle.InnerText);
                }
                else if (childEle.Name == "layer")
                {
                    layer = Convert.ToInt32(childEle.InnerText);
                }
                else if(childEle.Name=="index")
                {
                    index = Convert.ToInt32(childEle.InnerText);
                }
                else if (childEle.Name == "value")
                {
                    value = Convert.ToInt64(childEle.InnerText);
                }

            }
            // No time is passed, so buffs loaded from the file never expire.
            AddBuff(territory, layer, index, value);
        }

    }
}
