using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ObjectPoolSystem {
    public class CObjectPool<T> : IPool<T> where T : UnityEngine.Object {
        private Transform poolParent;
        // stack 자료구조에 오브젝트 Item 담기 
        private Stack<T> itemPool;
        private int m_nMAXNum;
        private T itemObject;

        public CObjectPool(T baseObject, int startSize = 16, int maxSize = 64) {
            itemObject = baseObject;
            m_nMAXNum = maxSize;
            itemObject = baseObject;
            itemPool = new Stack<T>(startSize);
        }
        public T CreateItem() {
            // The clone is not renamed, parented or deactivated here. CObjectPoolManager does
            // that.
            return UnityEngine.Object.Instantiate(itemObject);
        }
        /// <summary>
        /// Item Pool 에서 Item꺼내 할당
        /// </summary>
        /// <returns>할당된 Item</returns>
        public T Allocate() {
            T retItem;
            // Items come back as they were stored. Activation is left to the caller.
            if (itemPool.Count <= 0) {
                retItem = CreateItem();
            } else {
                retItem = itemPool.Pop();
            }
            return retItem;
        }
        /// <summary>
        /// 반환된 Item Pool에 담기
        /// </summary>
        /// <param name="baseObject">Pool에 담을 Item</param>
        public void Free(T baseObject) {
            // A full pool ignores the object, which stays in the scene. CObjectPoolManager checks
            // AddPoolItem first and destroys it instead.
            if (m_nMAXNum > itemPool.Count) {
                itemPool.Push(baseObject);
            }
        }
        /// <summary>
        /// Pool에 담긴 Item 개수 확인
        /// </summary>
        public bool AddPoolItem() {
            return itemPool.Count < m_nMAXNum;
        }
        public int PoolItemNum() {
            return itemPool.Count;
        }
    }
}
