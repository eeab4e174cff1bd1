/*
 * Usage event named Login that records whether the user is licensed.
 */
namespace Workpapers.Next.Utilities.Reporting
{
    public class LoginEvent : ReportEventBase
    {
        public bool IsLicensed { get; }

        public LoginEvent(bool isLicensed) : base("Login")
        {
            IsLicensed = isLicensed;
        }
    }
}
