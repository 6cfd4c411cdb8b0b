// Stand-in for the phone's Microsoft.Phone.Shell (idle detection): a desktop has no screen lock
// to hold off, so the setting is only kept.
namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Disabled
    }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}
