using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ObjectPoolSystem
{
    /// <summary>
    /// 오브젝트를 담는 C# Pool 클래스
    /// </summary>
    public class CPool<T> : IPool<T> where T :new()
    {
        // stack 자료구조에 오브젝트 Item 담기 
        protected Stack<T> itemPool;
        protected int m_nMAXNum;
        protected T itemObject;

        /// <summary>
        /// Pool 생성자
        /// </summary>
        /// <param name="baseObject">오브젝트 타입</param>
        /// <param name="startSize">처음 생성할 오브젝트 수</param>
        /// <param name="maxSize">최대 오브젝트 수</param>
        public CPool(T baseObject, int startSize = 16, int maxSize = 64)
        {
            itemObject = baseObject;
            m_nMAXNum = maxSize;
            // startSize only sets the stack's capacity. Prefilling is done by CPoolManager.
            itemPool = new Stack<T>(startSize);
        }
        public T CreateItem()
        {
            // Always a brand-new T. The stored baseObject is replaced, not copied.
            itemObject = new T();
            return itemObject;
        }
        /// <summary>
        /// Item Pool 에서 Item꺼내 할당
        /// </summary>
        /// <returns>할당된 Item</returns>
        public T Allocate()
        {
            // An empty pool creates a fresh item instead of failing.
            if (itemPool.Count <= 0)
            {
                return CreateItem();
            }
            return itemPool.Pop();
        }
        /// <summary>
        /// 반환된 Item Pool에 담기
        /// </summary>
        /// <param name="baseObject">Pool에 담을 Item</param>
        public void Free(T baseObject)
        {
            // With maxSize 64 and 64 items held, the next freed item is simply not kept.
            if (m_nMAXNum > itemPool.Count)
            {
                itemPool.Push(baseObject);
            }
        }
        /// <summary>
        /// Pool에 담긴 Item 개수 확인
        /// </summary>
        public bool AddPoolItem()
        {
            // True while the pool has room for at least one more item.
            return itemPool.Count < m_nMAXNum;
        }
        public int PoolItemNum() {
            return itemPool.Count;
        }
    }
}
