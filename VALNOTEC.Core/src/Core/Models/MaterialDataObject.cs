/*
 * Marked Serializable and carrying only a Guid Id.
 */
using System;

namespace VALNOTEC.Core.Models
{
    [Serializable]
    public class MaterialDataObject
    {
        public Guid Id { get; set; }
    }
}
