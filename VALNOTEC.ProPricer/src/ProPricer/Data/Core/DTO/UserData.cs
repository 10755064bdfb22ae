/*
 * Stores a user account: identity and settings under Master, password data under Master or
 * Master2, and login counters under Master1. Each group is checked on its own, so a caller can
 * move just the password part or just the login statistics. The nested Descriptor names LoginId as
 * the name column for this entity.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    [DataDescriptorType(typeof(Descriptor))]
    public sealed class UserData : StandardEntityData
    {
        [DataColumnName("Name")]
        internal NText PersonName;
        internal EntityId RoleId;
        internal LoginType LoginType;
        /// <summary>
        /// Password fields carry both Master and Master2, matching the either-flag check in the
        /// read and write methods.
        /// </summary>
        [DataFlags(CoreDataFlags.Master | CoreDataFlags.Master2)]
        internal NText Password;
        [DataFlags(CoreDataFlags.Master | CoreDataFlags.Master2)]
        internal PasswordType PasswordType;
        internal string Email;
        internal int? AutoShutdownTimeout;
        internal bool EnablePasswordEnforcement;
        [DataFlags(CoreDataFlags.Master | CoreDataFlags.Master2)]
        internal DateTime? LastChangePassword;
        /// <summary>
        /// Login count and last login belong to Master1 alone and are never sent with Master only.
        /// </summary>
        [DataFlags(CoreDataFlags.Master1)]
        internal int Logins;
        [DataFlags(CoreDataFlags.Master1)]
        internal DateTime? LastLogin;
        [DataColumnName("OwnedAccessTagSetId")]
        [DataFlags(CoreDataFlags.Master)]
        internal AccessTagDataContainer AllowedAccessTags;

        internal UserData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // AllowedAccessTags is the last Master value written, after the settings fields, and
            // is mapped to the OwnedAccessTagSetId column.
            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.PersonName);
                writer.Write(this.RoleId);
                DataUnitSerializer.Write(writer, LoginType);
                writer.Write(this.Email);
                writer.Write(this.AutoShutdownTimeout);
                writer.Write(this.EnablePasswordEnforcement);
                writer.Write(this.AllowedAccessTags);
            }

            // Example: with Master2 only, the Master block is skipped and just Password,
            // PasswordType and LastChangePassword are written; with Master alone, both blocks are
            // written.
            if (dataFlags[CoreDataFlags.Master2] || dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Password);
                DataUnitSerializer.Write(writer, PasswordType);
                writer.Write(this.LastChangePassword);
            }

            // With Master|Master1, the login counters follow the password block, so the three
            // groups always appear in this order.
            if (dataFlags[CoreDataFlags.Master1])
            {
                writer.Write(this.Logins);
                writer.Write(this.LastLogin);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.PersonName);
                reader.Read(out this.RoleId);
                DataUnitSerializer.Read(reader, out this.LoginType);
                reader.Read(out this.Email);
                reader.Read(out this.AutoShutdownTimeout);
                reader.Read(out this.EnablePasswordEnforcement);
                reader.Read(out this.AllowedAccessTags);
            }

            // Mirrors the write check exactly; if either flag differs from the writer's, the three
            // password values would be misread.
            if (dataFlags[CoreDataFlags.Master2] || dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out Password);
                DataUnitSerializer.Read(reader, out PasswordType);
                reader.Read(out this.LastChangePassword);
            }

            if (dataFlags[CoreDataFlags.Master1])
            {
                reader.Read(out this.Logins);
                reader.Read(out this.LastLogin);
            }
        }

        /// <summary>
        /// Sets LoginId as the name column for UserData, while PersonName is stored under the Name
        /// column.
        /// </summary>
        internal sealed class Descriptor : StandardEntityData.Descriptor
        {
            public Descriptor()
            {
                this.NameColumn = "LoginId";
            }
        }
    }
}
