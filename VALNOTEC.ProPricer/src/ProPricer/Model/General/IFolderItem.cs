using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents the interface for an object whose parent folder may be represented by a type other than <see cref="Folder"/>.</summary>
    /// <seealso cref="Folder"/>
    /// <seealso cref="FolderCategory"/>
    public interface IFolderItem : IBusinessObject {
        /// <summary>The parent folder type that this object uses.</summary>
        FolderCategory ParentFolderType { get; }

        /// <summary>The parent folder that contains this object within an associated collection.</summary>
        Folder ParentFolder { get; set; }
    }
}
