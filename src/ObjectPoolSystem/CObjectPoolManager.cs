/*
 * Pools instances of a Unity component: each pooled copy is a clone of one base object, kept
 * inactive under a parent transform and switched on when handed out. InitPool or InitUIPool must
 * run first, since both create the underlying CObjectPool and the parent; they fill the pool with
 * startSize inactive clones. Allocate and Free keep m_nCurrUseNum as the count of items handed out
 * and not yet returned, while CObjectPool holds the idle ones.
 */
namespace ObjectPoolSystem {
    public class CObjectPoolManager<T> : IPoolManager<T> where T : UnityEngine.Component {
        private IPool<T> m_Pool;
        private UnityEngine.Transform m_traParent;
        private T baseObject;
        private int m_nCurrUseNum;

        public void InitPool(T baseObject, int startSize = 16, int maxSize = 64, UnityEngine.Transform parent = null, string PoolName = "_PoolParent") {
            // A new empty GameObject named PoolName becomes the parent; with a null parent it sits
            // at the scene root.
            UnityEngine.Transform transform = new UnityEngine.GameObject(PoolName).transform;
            transform.parent = parent;
            m_traParent = transform;
            this.baseObject = baseObject;
            m_Pool = new CObjectPool<T>(baseObject, startSize, maxSize);

            for (int i = 0; i < startSize; i++) {
                T Item = m_Pool.CreateItem();
                Item.gameObject.name = baseObject.gameObject.name;
                Item.transform.SetParent(m_traParent);
                Item.gameObject.SetActive(false);
                m_Pool.Free(Item);
            }
        }

        /// <summary>
        /// Unlike InitPool, this reuses the given object's transform as the parent and creates
        /// none, so PoolName is not used and a null parent throws NullReferenceException.
        /// </summary>
        public void InitUIPool(T baseObject, int startSize = 16, int maxSize = 64, UnityEngine.GameObject parent = null, string PoolName = "_PoolParent") {
            m_traParent = parent.transform;
            this.baseObject = baseObject;
            m_Pool = new CObjectPool<T>(baseObject, startSize, maxSize);

            for (int i = 0; i < startSize; i++) {
                T Item = m_Pool.CreateItem();
                Item.gameObject.name = baseObject.gameObject.name;
                // worldPositionStays is true, so each UI clone keeps its world position when moved
                // under the parent.
                Item.GetComponent<UnityEngine.RectTransform>().SetParent(m_traParent, true);
                Item.gameObject.SetActive(false);
                m_Pool.Free(Item);
            }
        }
        public T Allocate() {
            T retItem; ;
            // An empty pool gets a fresh clone, parented and renamed here so it matches the
            // prewarmed ones instead of keeping Instantiate's "(Clone)" name.
            if (m_Pool.PoolItemNum() > 0) {
                retItem = m_Pool.Allocate();
            } else {
                retItem = m_Pool.CreateItem();
                retItem.transform.SetParent(m_traParent);
                retItem.name = baseObject.gameObject.name;

            }
            retItem.gameObject.SetActive(true);
            m_nCurrUseNum++;
            return retItem;
        }
        public void Free(T obj) {
            m_nCurrUseNum--;
            // Once the pool holds maxSize idle items, a returned item is destroyed; with maxSize
            // 64 and 64 already pooled, the next Free destroys its object.
            if (m_Pool.AddPoolItem()) {
                obj.transform.SetParent(m_traParent);
                obj.gameObject.SetActive(false);
                m_Pool.Free(obj);
            } else {
                UnityEngine.Object.DestroyImmediate(obj.gameObject);
            }
        }

        public int PoolItemNum() {
            return m_Pool.PoolItemNum();
        }
        public int CurrUseNum() {
            return m_nCurrUseNum;
        }
    }
}
