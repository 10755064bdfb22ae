/*
 * Models an asset-library directory tree: each node nests its subdirectory nodes and resource
 * files, and ParentDirectoryId is nullable.
 */
using System;

namespace VALNOTEC.Core.Models.Dto
{
    public class AssetLibraryDirDto
    {

        public Guid DirectoryId { get; set; }

        public string Name { get; set; }

        public Guid? ParentDirectoryId { get; set; }

        public AssetLibraryDirDto[] SubDirectorys { get; set; }

        public AssetFileInfo[] Resources { get; set; }
    }
}
