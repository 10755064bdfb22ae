/*
 * Models a patient directory tree: each node nests subdirectories and its cases, each case reduced
 * to id and name, and ParentDirectoryId may be null.
 */
using System;

namespace VALNOTEC.Core.Models.Dto
{
    public class PatientDirDto
    {
        public Guid DirectoryId { get; set; }

        public Guid? ParentDirectoryId { get; set; }

        public string Name { get; set; }

        public PatientDirDto[] SubDirectorys { get; set; }

        public PatientDirPatientcase[] Patientcases { get; set; }
    }

    public class PatientDirPatientcase
    {
        public Guid CaseId { get; set; }

        public string CaseName { get; set; }
    }
}
