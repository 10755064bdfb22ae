/*
 * Stores and loads the single activation row and single registration row through an Entity
 * Framework database context. Create methods add the data taken from a domain object's snapshot
 * and save. Get methods turn the stored row back into a domain object through its factory, or
 * return null when the table is empty. Update methods find the row by the object's id, map the
 * snapshot onto it and save. Delete methods remove the one row.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using VALNOTEC.BELROTIX.RealTimeData.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Services
{
    public class LicensingRepository : ILicensingRepository
    {
        /// <summary>
        /// Shared by every method, so each SaveChangesAsync call also saves any other pending
        /// changes tracked by this same context.
        /// </summary>
        private readonly EstimatorDatabaseContext context;

        public LicensingRepository(EstimatorDatabaseContext context)
        {
            this.context = context;
        }
        public async Task CreateActivation(Activation activation)
        {
            if (activation == null)
            {
                throw new ArgumentNullException(nameof(activation));
            }

            context.ActivationSet.Add(activation.GetSnapshot().GetData());
            await context.SaveChangesAsync();            
        }
        public async Task CreateRegistration(Registration registration)
        {
            if (registration == null)
            {
                throw new ArgumentNullException(nameof(registration));
            }

            context.RegistrationSet.Add(registration.GetSnapshot().GetData());
            await context.SaveChangesAsync();
        }
        public async Task DeleteActivation()
        {
            // Single throws when the table has no row or more than one, so deleting expects
            // exactly one stored activation.
            var activation = context.ActivationSet.Single();
            context.ActivationSet.Remove(activation);
            await context.SaveChangesAsync();
        }
        public async Task DeleteRegistration()
        {
            // Like the activation delete, this throws unless exactly one registration row exists.
            var registration = context.RegistrationSet.Single();
            context.RegistrationSet.Remove(registration);
            await context.SaveChangesAsync();           
        }
        public async Task<Activation> GetActivationAsync()
        {
            // SingleOrDefaultAsync yields null for an empty table, giving a null result, but still
            // throws if two or more rows exist.
            var activation = await context.ActivationSet.SingleOrDefaultAsync();
            return activation == null ? null : Activation.Factory.CreateFrom(activation.GetSnapshot());
        }
        public async Task<Registration> GetRegistrationAsync()
        {
            var registration = await context.RegistrationSet.SingleOrDefaultAsync();
            return registration == null ? null : Registration.Factory.CreateFrom(registration.GetSnapshot());
        }
        public async Task UpdateActivation(Activation activation)
        {
            if (activation == null)
            {
                throw new ArgumentNullException(nameof(activation));
            }
            // Throws if no row has this id, so an activation must have been created before it can
            // be updated.
            var activationData = context.ActivationSet.Single(a => a.Id == activation.Id.Value);

            // The row is tracked by the context, so the values mapped onto it are written by the
            // following SaveChangesAsync.
            activationData.Map(activation.GetSnapshot());

            await context.SaveChangesAsync();
        }
        public async Task UpdateRegistration(Registration registration)
        {
            if (registration == null)
            {
                throw new ArgumentNullException(nameof(registration));
            }
            var registrationData = context.RegistrationSet.Single(a => a.Id == registration.Id.Value);

            registrationData.Map(registration.GetSnapshot());

            await context.SaveChangesAsync();
        }

        public Model.DBInfo GetDBInfo()
        {
            // Reads only the server and database names from the context's connection.
            var connection = context.Database.GetDbConnection();

            return new Model.DBInfo { ServerName = connection.DataSource, DBName = connection.Database  };
        }
    }
}
