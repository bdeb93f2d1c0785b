namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Daily reward service; NotificationsDormeNo only holds it.
    /// </summary>
    public class DailyRewardController
    {
    }
}
