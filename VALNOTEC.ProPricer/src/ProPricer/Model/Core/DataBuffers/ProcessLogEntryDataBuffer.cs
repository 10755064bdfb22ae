/*
 * Records one process log entry: the time, the process, the acting user, old and new hours, direct
 * cost and price, a currency and comments. The user's name and description are also kept as text,
 * so they stay readable after the user link is cleared.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProcessLogEntryDataBuffer : BODataBuffer
	{
		#region Fields

		internal DateTime Time;
		internal ProposalProcess Process;
		private User user;
		internal string UserName;
		internal string UserDescription;
		internal double OldHours;
		internal double OldDirectCost;
		internal double OldPrice;
		internal double NewHours;
		internal double NewDirectCost;
		internal double NewPrice;
		private Currency currency;
		internal string Comments;

		#endregion

		#region Constructor

		internal ProcessLogEntryDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal User User
		{
			get
			{
				return user;
			}

			set
			{
				SetReferenceField(ref user, value);
			}
		}

		internal Currency Currency
		{
			get
			{
				return currency;
			}

			set
			{
				SetReferenceField(ref currency, value);
			}
		}

		/// <summary>
		/// Prefers the linked user's current name and falls back to the stored text once the link
		/// is null.
		/// </summary>
		internal string ActualUserName
		{
			get
			{
				return User?.Name ?? UserName;
			}
		}

		internal string ActualUserDescription
		{
			get
			{
				return User?.Description ?? UserDescription;
			}
		}

		#endregion

		#region Base Buffer Implementation

		/// <summary>
		/// Allows deleting only the user this entry links to. Clearing that link keeps the stored
		/// name text and notifies the owner while active.
		/// </summary>
		internal override bool AllowDeleteReferenced(General.BusinessObject target)
		{
			return user == target;
		}

		internal override void OnClearTargetReferences(General.BusinessObject target)
		{
			if( user != target )
			{
				return;
			}

			user = null;

			if( IsActive )
			{
				Owner.ContentChanged();
			}
		}

		#endregion
	}
}
