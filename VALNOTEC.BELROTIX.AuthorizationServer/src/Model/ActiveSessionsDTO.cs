/*
 * Groups a token and session id with their session grants. Grants starts as an empty list, not
 * null.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Model
{
    public class ActiveSessionsDTO
    {
        public string Token { get; set; }

        public string SessionId { get; set; }

        public IEnumerable<ActiveSessionDTO> Grants { get; set; } = new List<ActiveSessionDTO>();
    }
}
