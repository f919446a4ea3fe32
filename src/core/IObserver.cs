/*
 * Observers get Alert with the observed object and extra text.
 */
namespace core
{
    public interface IObserver
    {
        void Alert(IObservable observee, string additionalInfo);
    }
}
