/*
 * Carries a template id together with the id and name of a new item.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Create
{
    public class CreateResult
    {
        public Guid TemplateId { get; set; }

        public Guid NewId { get; set; }

        public string NewName { get; set; }
    }
}
