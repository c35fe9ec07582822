/*
 * Declares an empty generic interface; implementers need no members.
 */
namespace ObjectPoolSystem {
    public interface IPoolManager<T> {
    }
}
