/*
 * An IAPException subtype that only passes its message to the base constructor.
 */
namespace DRARITEC.IAP
{
    public class NotLoggedInGooglePlay : IAPException
    {
        public NotLoggedInGooglePlay(string message)
            : base(message)
        {
        }
    }
}
