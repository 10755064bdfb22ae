/*
 * Carries two authorization flags, AppAuth and LogoAuth, each false when absent.
 */
namespace VALNOTEC.Core.Models
{
    public class AppAuthResponse
    {
        public bool AppAuth { get; set; }

        public bool LogoAuth { get; set; }
    }
}
