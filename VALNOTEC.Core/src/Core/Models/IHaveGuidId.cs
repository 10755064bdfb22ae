/*
 * Contract for any model whose identity is a Guid that can be read and set.
 */
using System;

namespace VALNOTEC.Core.Models
{
    public interface IHaveGuidId
    {
        Guid Id { get; set; }
    }
}
