/*
 * Carries the key, process type and activation flag for a challenge-key request.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class CreateChallengeKey
    {
        public string Key { get; set; }
        public string ProcessType { get; set; }
        public bool NeedsToActivate { get; set; }
    }
}
