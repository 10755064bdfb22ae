/*
 * Stores one grant as a string Key and Type with text Data, owned by the user given by UserId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PersistedGrantData
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public Guid UserId { get; set; }
        public string Data { get; set; }
        public UserData User { get; set; }
    }
}
