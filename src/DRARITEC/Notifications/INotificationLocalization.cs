/*
 * Contract mapping a key string to a returned string through Localize.
 */
namespace DRARITEC.Notifications
{
    public interface INotificationLocalization
    {
        string Localize(string localizetionKey);
    }
}
