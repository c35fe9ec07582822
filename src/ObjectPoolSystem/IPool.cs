/*
 * Declares generic pool operations: create, allocate, free, add items, count.
 */
namespace ObjectPoolSystem {
    public interface IPool<T> {
        T CreateItem();
        T Allocate();
        void Free(T baseObject);
        bool AddPoolItem();
        int PoolItemNum();
    }
}
