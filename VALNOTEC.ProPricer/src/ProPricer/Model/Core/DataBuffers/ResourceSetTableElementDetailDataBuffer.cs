/*
 * Holds a detail row that points at either a resource, through an identity buffer, or a resource
 * set. It also carries a learning curve definition and a factor. The identity buffer is bound at
 * Initialize, rebound on clone and disposed before the base.
 */
using System;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceSetTableElementDetailDataBuffer : BODataBuffer
	{
		#region Fields

		internal ResourceIdentityBuffer Resource;
		internal LearningCurveDefinitionData LearningCurve;

		private ResourceSet resouceSet;
		internal double Factor;
		#endregion

		#region Constructor

		private ResourceSetTableElementDetailDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal ResourceSet ResourceSet
		{
			get
			{
				return resouceSet;
			}

			set
			{
				SetReferenceField(ref resouceSet, value);
			}
		}

		/// <summary>
		/// A resource takes precedence when both are set; Undefined means neither is set.
		/// </summary>
		internal ResourceSetElementType Type
		{
			get
			{
				if(Resource.Source != null )
				{
					return ResourceSetElementType.Resource;
				}
				else
				{
					return ResourceSet != null ? ResourceSetElementType.ResourceSet : ResourceSetElementType.Undefined;
				}
			}
		}

		/// <summary>
		/// Uses the same precedence as Type, so it returns null exactly when Type is Undefined.
		/// </summary>
		internal General.BusinessEntity Element
		{
			get
			{
				if(Resource.Source != null )
				{
					return Resource.Source;
				}
				else
				{
					return ResourceSet;
				}
			}
		}

		#endregion

		#region Methods

		internal override void Initialize(General.BusinessObject owner)
		{
			base.Initialize(owner);

			Resource.Initialize(this);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Resource.InitializeClone(this);

		}

		internal override void Dispose()
		{
			Resource.Dispose();

			base.Dispose();
		}

		#endregion
	}
}
