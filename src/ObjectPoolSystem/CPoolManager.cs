/*
 * Pools plain C# objects built with new T(), with no scene objects or parents involved. InitPool
 * must run first; it ignores parent and PoolName and prewarms startSize items. m_nCurrUseNum
 * counts items handed out by Allocate and not yet returned through Free.
 */
namespace ObjectPoolSystem {
    public class CPoolManager<T> : IPoolManager<T> where T : new() {
        private IPool<T> m_Pool;
        private int m_nCurrUseNum;

        public void InitPool(T baseObject, int startSize = 16, int maxSize = 64, UnityEngine.Transform parent = null, string PoolName = "") {
            m_Pool = new CPool<T>(baseObject, startSize, maxSize);

            for (int i = 0; i < startSize; i++) {
                T Item = m_Pool.CreateItem();
                m_Pool.Free(Item);
            }
        }

        public T Allocate() {
            T retItem = m_Pool.Allocate();
            if (retItem == null) {
                retItem = m_Pool.CreateItem();
            }
            m_nCurrUseNum++;
            return retItem;
        }
        public void Free(T obj) {
            m_nCurrUseNum--;
            // When the pool is already full, the returned object is simply not kept.
            if (m_Pool.AddPoolItem()) {
                m_Pool.Free(obj);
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
