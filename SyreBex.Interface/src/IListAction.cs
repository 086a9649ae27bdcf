/*
 * Generic list contract; Remove takes an isSuccess flag besides the item.
 */
namespace SyreBex.Interface
{
    public interface IListAction<T>
    {
        void Add(T item);

        void Insert(int index, T item);

        void Remove(T item, bool isSuccess);
    }
}
