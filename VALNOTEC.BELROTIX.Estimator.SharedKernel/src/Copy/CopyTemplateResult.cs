/*
 * Pairs a source template id with the id and name of its copy.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy
{
    public class CopyTemplateResult
    {
        public Guid SourceTemplateId { get; set; }

        public Guid NewTemplateId { get; set; }

        public string NewTemplateName { get; set; }
    }
}
