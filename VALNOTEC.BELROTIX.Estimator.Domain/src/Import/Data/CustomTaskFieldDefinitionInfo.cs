/*
 * Holds one custom task field definition from an import: a name, a data type and sort order as
 * text, a required flag, and a processed flag that can only be raised. Instances come only from
 * the nested Factory. Unlike the resource field definition class, this class is not sealed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

    public class CustomTaskFieldDefinitionInfo : BaseInfo
    {
        #region Constructor

        /// <summary>
        /// Only the name is validated: a null or empty name throws ArgumentNullException. dataType
        /// and sortOrder may be null and are stored unchanged.
        /// </summary>
        private CustomTaskFieldDefinitionInfo(Guid id, String name, String dataType, String sortOrder, Boolean required)
            : base(id)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.DataType = dataType;
            this.SortOrder = sortOrder;
            this.Required = required;
        }

        #endregion


        #region Public Properties

        public String Name { get; private set; }

        public String DataType { get; private set; }

        public String SortOrder { get; private set; }

        public Boolean Required { get; private set; }

        public Boolean IsProcessed { get; private set; }

        #endregion



        #region Public Methods

        /// <summary>
        /// This is one-way: nothing here resets IsProcessed to false once it is set.
        /// </summary>
        public void MarkAsProcessed()
        {
            this.IsProcessed = true;
        }

        #endregion



        #region Factory

        public static class Factory
        {
            public static CustomTaskFieldDefinitionInfo Create(Guid id, String name, String dataType, String sortOrder, Boolean required)
            {
                return new CustomTaskFieldDefinitionInfo(id, name, dataType, sortOrder, required);
            }
        }

        #endregion
    }
}
