/*
 * Contract with a single parameterless, void RemoveNotification method.
 */
namespace DRARITEC.Notifications
{
    public interface IRemoveNotification
    {
        void RemoveNotification();
    }
}
