using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping.MySql
{
	/// <summary>
	/// The default mapping with the spots MariaDB/MySQL handle otherwise: no filtered indexes,
	/// identifiers of at most 64 characters, and the keys within a proposal's cascade.
	/// </summary>
	public sealed class MySqlMappingStrategy : DefaultMappingStrategy, IMappingStrategy
	{
		/// <summary>
		/// MariaDB/MySQL limit on table, column, index and constraint names.
		/// </summary>
		public const int MaxIdentifierLength = 64;

		/// <summary>
		/// Shadow column that holds IsTemplate for rows without a Version and null for versioned rows.
		/// </summary>
		public const string UnversionedIsTemplateColumn = "UnversionedIsTemplate";

		void IMappingStrategy.Configure(ModelBuilder modelBuilder)
		{
			Configure(modelBuilder);

			CascadeWithinProposal(modelBuilder);
			ShortenNames(modelBuilder);
		}

		/// <summary>
		/// The default mapping declares Restrict on the keys between two tables that deleting a
		/// proposal already cascades to (an estimate's curve, an alias's resource, the taggable
		/// containers, an element's parent), as SQL Server forbids a second cascade path. MariaDB/MySQL
		/// allow it and check a Restrict key row by row while the cascade runs, so these keys cascade
		/// here and deleting a proposal or template removes all it holds.
		/// </summary>
		private static void CascadeWithinProposal(ModelBuilder modelBuilder)
		{
			var keys = modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetDeclaredForeignKeys()).ToList();
			var owned = new HashSet<IMutableEntityType> { modelBuilder.Model.FindEntityType(typeof(ProposalData)) };

			int count;
			do
			{
				count = owned.Count;
				owned.UnionWith(keys.Where(k => k.DeleteBehavior == DeleteBehavior.Cascade && owned.Contains(k.PrincipalEntityType))
					.Select(k => k.DeclaringEntityType).ToList());
			}
			while (owned.Count > count);

			foreach (var key in keys.Where(k => owned.Contains(k.DeclaringEntityType) && owned.Contains(k.PrincipalEntityType)))
			{
				key.DeleteBehavior = DeleteBehavior.Cascade;
			}
		}

		/// <summary>
		/// A unique index already ignores rows holding a null, so IX_ProposalNameVersion needs no filter.
		/// IX_ProposalNameIsTemplate covers only rows whose Version is null: it is built over a stored
		/// generated column that is null on versioned rows.
		/// </summary>
		public override void Configure(EntityTypeBuilder<ProposalData> builder)
		{
			base.Configure(builder);

			var name = builder.Metadata.FindProperty(nameof(ProposalData.Name));
			var version = builder.Metadata.FindProperty(nameof(ProposalData.Version));
			var isTemplate = builder.Metadata.FindProperty(nameof(ProposalData.IsTemplate));

			builder.Metadata.FindIndex(new[] { name, version }).SetFilter(null);
			builder.Metadata.RemoveIndex(new[] { name, isTemplate });

			builder.Property<bool?>(UnversionedIsTemplateColumn)
				.HasComputedColumnSql("CASE WHEN `Version` IS NULL THEN `IsTemplate` END", stored: true);

			builder.HasIndex(nameof(ProposalData.Name), UnversionedIsTemplateColumn)
				.HasDatabaseName("IX_ProposalNameIsTemplate").IsUnique();
		}

		/// <summary>
		/// Names longer than the limit keep their first 55 characters, then "_" and 8 hex digits of a
		/// hash of the full name, so the same model always gives the same names.
		/// </summary>
		private static void ShortenNames(ModelBuilder modelBuilder)
		{
			foreach (var entity in modelBuilder.Model.GetEntityTypes())
			{
				foreach (var key in entity.GetDeclaredKeys())
				{
					var keyName = key.GetName();
					if (keyName != null && keyName.Length > MaxIdentifierLength)
						key.SetName(Shorten(keyName));
				}

				foreach (var foreignKey in entity.GetDeclaredForeignKeys())
				{
					var constraintName = foreignKey.GetConstraintName();
					if (constraintName != null && constraintName.Length > MaxIdentifierLength)
						foreignKey.SetConstraintName(Shorten(constraintName));
				}

				foreach (var index in entity.GetDeclaredIndexes())
				{
					var indexName = index.GetDatabaseName();
					if (indexName != null && indexName.Length > MaxIdentifierLength)
						index.SetDatabaseName(Shorten(indexName));
				}
			}
		}

		public static string Shorten(string name)
		{
			using (var sha = SHA1.Create())
			{
				var hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(name)).Take(4).Select(b => b.ToString("X2")));

				return name.Substring(0, MaxIdentifierLength - hash.Length - 1) + "_" + hash;
			}
		}
	}
}
