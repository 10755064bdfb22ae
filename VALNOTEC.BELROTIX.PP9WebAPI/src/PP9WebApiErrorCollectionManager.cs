using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI
{
    using PP9WebAPI.PP9Services.Exceptions;

    /// <summary>
    /// Manager for PP9 web API error collections
    /// </summary>
    public class PP9WebApiErrorCollectionManager
    {
        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>The errors.</value>
        public Contract.Errors.PP9WebApiErrorCollection Errors { get; set; }

        /// <summary>
        /// Gets the safe area.
        /// </summary>
        public string SafeArea { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PP9WebApiErrorCollectionManager"/> class.
        /// </summary>
        public PP9WebApiErrorCollectionManager()
        {
            Errors = new Contract.Errors.PP9WebApiErrorCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PP9WebApiErrorCollectionManager"/> class.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="message">The message.</param>
        public PP9WebApiErrorCollectionManager(string area, string message) : this()
        {
            Add(area, message);
        }

        /// <summary>
        /// Adds the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Add(string message)
        {
            // Messages added outside any area go under an empty area name, not null.
            Add(SafeArea.ToStringSafe(), message);
        }

        /// <summary>
        /// Adds the specified area.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="message">The message.</param>
        public void Add(string area, string message)
        {
            Errors.Add(area, message);
        }

        /// <summary>
        /// Safes the action.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="action">The action.</param>
        public void SafeAction(string area, Action action)
        {
            // The previous area is saved and restored in finally, so nested calls each report
            // under their own area and the outer area comes back afterwards, even when an
            // exception passes through.
            var prevArea = SafeArea;
            SafeArea = area;
            try
            {
                SafeAction(action);
            }
            finally
            {
                SafeArea = prevArea;
            }
        }

        /// <summary>
        /// Safes the action.
        /// </summary>
        /// <param name="action">The action.</param>
        public void SafeAction(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (PP9ErrorsContainerException)
            {
                throw;
            }
            catch (ProPricer.Model.General.BOPropertyException propertyException)
            {
                HandlePropertyException(propertyException);
            }
            catch (ProPricer.Model.General.BOBrokenRulesException brokenRulesException)
            {
                HandleBrokenRulesException(brokenRulesException);
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
        }

        private string GetPropertyArea(string propertyName)
        {
            // For example, area "Pools" and property "Rate" give "Pools (Rate property)". With no
            // area this gives " (Rate property)".
            return $"{SafeArea.ToStringSafe()} ({propertyName} property)";
        }

        private void HandlePropertyException(ProPricer.Model.General.BOPropertyException e)
        {
            var propertyName = e.Property.Id.Name;
            Add(GetPropertyArea(propertyName), e.Message);
        }

        private void HandleBrokenRulesException(ProPricer.Model.General.BOBrokenRulesException e)
        {
            // Each broken rule becomes a separate entry under the current area.
            foreach (var rule in e.BrokenRules)
            {
                Add(rule.ErrorMessage);
            }
        }

        private void HandleException(Exception e)
        {
            Add(e.Message);
        }

        /// <summary>
        /// Ensures the no errors.
        /// </summary>
        /// <exception cref="PP9ErrorsContainerException"></exception>
        public void EnsureNoErrors()
        {
            // Throws the collection itself, not a copy, so entries added to Errors afterwards are
            // visible through the exception.
            if (Errors.Count > 0)
            {
                throw new PP9ErrorsContainerException(Errors);
            }
        }
    }
}
