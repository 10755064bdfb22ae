/*
 * Material carrying a URL list, initialised empty so a new instance can be appended to directly.
 */
using System.Collections.Generic;

namespace VALNOTEC.Core.Models
{
    public class FileMaterial : MaterialDto
    {
        public List<string> Urls { get; set; } = new List<string>();
    }
}
