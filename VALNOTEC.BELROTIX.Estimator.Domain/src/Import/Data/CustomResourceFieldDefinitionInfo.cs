/*
 * Holds one custom resource field definition read during an import. It carries a required name, a
 * sort order kept as text, and a processed flag that starts false and can only be switched on.
 * Instances are made only through the nested Factory, because the constructor is private.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

    /// <summary>
    /// Represents custom resource field definition information.
    /// </summary>
    public sealed class CustomResourceFieldDefinitionInfo : BaseInfo
    {
        #region Constructor

        /// <summary>
        /// Only the name is checked: a null or empty name throws ArgumentNullException, while
        /// sortOrder is stored as given, even when null.
        /// </summary>
        private CustomResourceFieldDefinitionInfo(Guid id, String name, String sortOrder)
            : base(id)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.SortOrder = sortOrder;
        }

        #endregion



        #region Public Properties

        public String Name { get; private set; }

        public String SortOrder { get; private set; }

        public Boolean IsProcessed { get; private set; }

        #endregion



        #region Public Methods

        public void MarkAsProcessed()
        {
            this.IsProcessed = true;
        }

        #endregion



        #region Factory

        public static class Factory
        {
            public static CustomResourceFieldDefinitionInfo Create(Guid id, String name, String sortOrder)
            {
                return new CustomResourceFieldDefinitionInfo(id, name, sortOrder);
            }
        }

        #endregion
    }
}
