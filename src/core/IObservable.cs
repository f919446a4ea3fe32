/*
 * The contract for an observed object to add and remove its observers.
 */
namespace core
{
    public interface IObservable
    {
        void AddObserver(IObserver observer);
        void RemoveObserver(IObserver observer);
    }
}
