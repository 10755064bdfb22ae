/*
 * Maps entity types to change log targets and formats the location text that log entries show for
 * an entity or a folder. LogLocation stores that text together with its source, and the entity
 * takes priority over the folder.
 */
using System;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class NoEntityChangeLogAttribute : System.Attribute
    {
    }

    internal static class EntityChangeLogDescriptor
    {
        /// <summary>
        /// The map is built once from every ChangeLogTarget except Undefined, folder targets and
        /// values marked with NoEntityChangeLog, so the types of those targets are absent from it.
        /// </summary>
        private static readonly Map<Type, ChangeLogTarget> modelTypeMap = General.CoreComponentDescriptor.CreateTypeMap(EnumDescriptor.GetValues<ChangeLogTarget>().Where(item => item != ChangeLogTarget.Undefined && !item.IsFolder(out _) && EnumDescriptor.GetAttribute<NoEntityChangeLogAttribute>(item) == null));

        /// <summary>
        /// A type missing from the map yields Undefined instead of throwing.
        /// </summary>
        internal static ChangeLogTarget FindTarget(Type entityType)
        {
            ChangeLogTarget type;

            if (!modelTypeMap.TryGetValue(entityType, out type))
                return ChangeLogTarget.Undefined;

            return type;
        }

        internal static string AsLogLocation(this General.BusinessEntity source)
        {
            // An entity appears as its log name in parentheses, for example "(Pump)" for the name
            // Pump, while a folder uses its full path.
            return '(' + source.GetLogName() + ')';
        }

        internal static string AsLogLocation(this Folder source)
        {
            return source.GetFullPath();
        }
    }

    /// <summary>
    ///             Описание места хранения источника сообщения журнала.
    /// </summary>
    internal struct LogLocation
    {
        public readonly BusinessEntity Source;
        public readonly string Text;

        /// <summary>
        /// This is the default value: Source and Text are both null, so converting it to string
        /// gives null.
        /// </summary>
        public static readonly LogLocation None = new LogLocation();

        public LogLocation(BusinessEntity source, Folder folder)
        {
            this.Source = source ?? folder;
            this.Text = source != null ? source.AsLogLocation() : folder.AsLogLocation();
        }

        public override string ToString()
        {
            return this.Text;
        }

        public static implicit operator string(LogLocation x)
        {
            return x.Text;
        }
    }
}
