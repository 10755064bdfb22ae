using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;

/// <summary>
/// Data helper.
/// </summary>
public static partial class DataHelper
{
    /// <summary>
    /// Brings the stored follower list in line with the snapshot by follower id: existing followers
    /// are left untouched, new ones are added and missing ones removed. Followers carry no other
    /// state to compare, so a match needs no remap.
    /// </summary>
    private static void MergePBSFollowers(ProposalBreakdownStructureActivityFeedData dto, ProposalBreakdownStructureActivitySnapshot snapshot)
    {
        // When nothing is stored and nothing is wanted there is no work to do; this also avoids
        // creating an empty list that would mark the entity as changed.
        if (dto.Followers == null && snapshot.Followers.Length == 0)
        {
            return;
        }

        if (dto.Followers == null)
        {
            dto.Followers = new List<ProposalBreakdownStructureFollowerData>(snapshot.Followers.Length);
        }

        var list = dto.Followers;
        var array = snapshot.Followers;
        // Follower ids must be unique in the stored list, or ToDictionary throws. The key is
        // FollowerId, which is compared with the snapshot entry's Id.
        var dictionary = list.ToDictionary(v => v.FollowerId);
        foreach (var entry in array)
        {
            if (dictionary.TryGetValue(entry.Id, out var item))
            {
                // Removing a matched id from the dictionary marks it as kept; whatever remains
                // after the loop is no longer in the snapshot and is deleted below. A duplicate id
                // in the snapshot array finds nothing the second time and is added as a new item.
                dictionary.Remove(entry.Id);
                continue;
            }

            item = GetData(snapshot, entry);
            list.Add(item);
        }

        // Only entries absent from the snapshot are still in the dictionary here. Removing them
        // from the tracked list is what lets the persistence layer drop the rows, so this loop
        // must run after the add loop, not before.
        foreach (var pair in dictionary)
        {
            list.Remove(pair.Value);
        }
    }

    /// <summary>
    /// Same add, keep or remove merge as the followers, keyed by reply id, except that a kept reply
    /// is remapped when its content or author differs from the snapshot.
    /// </summary>
    private static void MergePBSReplies(ProposalBreakdownStructureCommentData dto, CommentSnapshot snapshot)
    {
        if (dto.Replies == null && snapshot.Replies.Length == 0)
        {
            return;
        }

        if (dto.Replies == null)
        {
            dto.Replies = new List<ProposalBreakdownStructureReplyData>(snapshot.Replies.Length);
        }

        var list = dto.Replies;
        var array = snapshot.Replies;
        // Reply ids must be unique in the stored list: ToDictionary throws ArgumentException on a
        // duplicate key, before any merge work is done.
        var dictionary = list.ToDictionary(v => v.Id);
        foreach (var entry in array)
        {
            if (dictionary.TryGetValue(entry.Id, out var item))
            {
                // The remap runs only on a real difference, so unchanged replies leave their
                // tracked properties untouched and produce no update.
                if (item.Content != entry.Content || item.CollaboratorId != entry.Collaborator.Id)
                {
                    Map(item, snapshot, entry);
                }

                dictionary.Remove(entry.Id);
                continue;
            }

            item = GetPBSReplyData(snapshot, entry);
            list.Add(item);
        }

        foreach (var pair in dictionary)
        {
            list.Remove(pair.Value);
        }
    }

    /// <summary>
    /// Task counterpart of MergePBSFollowers, with the same rules for null, duplicates and
    /// removals.
    /// </summary>
    private static void MergeTaskFollowers(TaskActivityFeedData dto, TaskActivitySnapshot snapshot)
    {
        if (dto.Followers == null && snapshot.Followers.Length == 0)
        {
            return;
        }

        if (dto.Followers == null)
        {
            dto.Followers = new List<TaskFollowerData>(snapshot.Followers.Length);
        }

        var list = dto.Followers;
        var array = snapshot.Followers;
        var dictionary = list.ToDictionary(v => v.FollowerId);
        foreach (var entry in array)
        {
            if (dictionary.TryGetValue(entry.Id, out var item))
            {
                dictionary.Remove(entry.Id);
                continue;
            }

            item = GetData(snapshot, entry);
            list.Add(item);
        }

        foreach (var pair in dictionary)
        {
            list.Remove(pair.Value);
        }
    }

    /// <summary>
    /// Task counterpart of MergePBSReplies, with the same rules for null, duplicates, remapping and
    /// removals.
    /// </summary>
    private static void MergeTaskReplies(TaskCommentData dto, CommentSnapshot snapshot)
    {
        if (dto.Replies == null && snapshot.Replies.Length == 0)
        {
            return;
        }

        if (dto.Replies == null)
        {
            dto.Replies = new List<TaskReplyData>(snapshot.Replies.Length);
        }

        var list = dto.Replies;
        var array = snapshot.Replies;
        var dictionary = list.ToDictionary(v => v.Id);
        foreach (var entry in array)
        {
            if (dictionary.TryGetValue(entry.Id, out var item))
            {
                if (item.Content != entry.Content || item.CollaboratorId != entry.Collaborator.Id)
                {
                    Map(item, snapshot, entry);
                }

                dictionary.Remove(entry.Id);
                continue;
            }

            item = GetTaskReplyData(snapshot, entry);
            list.Add(item);
        }

        foreach (var pair in dictionary)
        {
            list.Remove(pair.Value);
        }
    }

    /// <summary>
    /// Maps from snapshot to data transfer object.
    /// </summary>
    /// <param name="target">The data transfer object.</param>
    /// <param name="source">The snapshot.</param>
    public static void Map(ImportReportData target, Domain.Import.Model.ImportReportSnapshot source)
    {
        target.Id = source.Id;
        target.ProposalDataId = source.Proposal;
        target.Data = SerializeDataToJSON(source.Data);
    }

    /// <summary>
    /// Maps from snapshot to data transfer object.
    /// </summary>
    /// <param name="target">The data transfer object.</param>
    /// <param name="source">The snapshot.</param>
    public static void Map(WhatIfReportData target, Domain.WhatIfs.Model.WhatIfReportSnapshot source)
    {
        target.Id = source.Id;
        target.ProposalDataId = source.Proposal;
        target.Type = source.Type;
        target.Version = source.Version;
        target.Data = SerializeDataToJSON(source.Data);
    }

    /// <summary>
    /// Maps from snapshot to data transfer object.
    /// </summary>
    /// <param name="target">The data transfer object.</param>
    /// <param name="source">The snapshot.</param>
    public static void Map(this RegistrationData target, Data.Licensing.RegistrationSnapshot source)
    {
        target.Id = source.Id;

        var json = SerializeDataToJSON(source.Info);

        // Registration info is serialized to JSON first and then encrypted as a whole, so the
        // stored content is unreadable without the matching decryption for the Registration
        // content type.
        target.Content = Licensing.Core.Helpers.EncryptionSecurity.EncryptData(json, Licensing.Core.Data.LicenseContentType.Registration);
    }

    /// <summary>
    /// Maps from snapshot to data transfer object.
    /// </summary>
    /// <param name="target">The data transfer object.</param>
    /// <param name="source">The snapshot.</param>
    public static void Map(this ActivationData target, Data.Licensing.ActivationSnapshot source)
    {
        target.Id = source.Id;

        // Only the algorithm is encrypted here; source.Content is put into the JSON wrapper as
        // given. The wrapper itself is stored as ASCII bytes, so any non-ASCII character in the
        // JSON becomes '?' and cannot be recovered.
        var algorithm = Licensing.Core.Helpers.EncryptionSecurity.EncryptData(source.Algorithm, Licensing.Core.Data.LicenseContentType.Algorithm);
        var json = SerializeDataToJSON(new Licensing.Core.Model.ActivationDataInfo(source.Content, algorithm));

        target.Content = System.Text.Encoding.ASCII.GetBytes(json);
    }

    private static string SerializeEventDataToJSON(Data.Collaboration.EventInfoSnapshot source)
    {
        return SerializeDataToJSON(source.Data);
    }

    #region Merger

    /// <summary>
    /// Merges role permissions by feature. Permissions whose set is None are filtered out before
    /// the merge, so a feature switched to None has no matching entry and its stored row is removed
    /// below rather than kept with an empty set.
    /// </summary>
    private static void MergeSecurityPermissionsData(SecurityRoleData dto, Domain.Authorization.Model.SecurityRoleSnapshot snapshot)
    {
        if (dto.Permissions == null && snapshot.PermissionsInfo.Length == 0)
        {
            return;
        }

        if (dto.Permissions == null)
        {
            // Capacity is sized from the unfiltered permission count, so it can exceed the number
            // of rows added; it is only a starting capacity.
            dto.Permissions = new List<SecurityRolePermissionData>(snapshot.PermissionsInfo.Length);
        }

        var list = dto.Permissions;
        // This query is lazy and is evaluated once, by the foreach below.
        var array = from p in snapshot.PermissionsInfo
                    where p.PermissionSet != Domain.Authorization.Data.PermissionSet.Empty
                    select p;
        var dictionary = list.ToDictionary(v => v.Feature);
        foreach (var entry in array)
        {
            if (dictionary.TryGetValue(entry.Feature, out var item))
            {
                // Matched permissions are always remapped here, unlike replies, which are remapped
                // only when they differ.
                Map(item, snapshot, entry);
                dictionary.Remove(entry.Feature);
                continue;
            }

            item = GetData(snapshot, entry);
            // New permission rows are linked to the role explicitly; items from GetData are not
            // relied on to carry the role id.
            item.SecurityRoleId = snapshot.Id;
            list.Add(item);
        }

        foreach (var pair in dictionary)
        {
            list.Remove(pair.Value);
        }
    }

    #endregion

    #region Snapshot

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.AccountingCalendarLibrarySnapshot GetSnapshot(this AccountingCalendarLibraryData dto)
    {
        return new Data.Proposal.AccountingCalendarLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.CurveLibrarySnapshot GetSnapshot(CurveLibraryData dto)
    {
        return new Data.Proposal.CurveLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.IndirectPoolLibrarySnapshot GetSnapshot(this IndirectPoolLibraryData dto)
    {
        return new Data.Proposal.IndirectPoolLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.RateBandLibrarySnapshot GetSnapshot(RateBandLibraryData dto)
    {
        return new Data.Proposal.RateBandLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.ResourceFieldLibrarySnapshot GetSnapshot(this ResourceFieldLibraryData dto)
    {
        return new Data.Proposal.ResourceFieldLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.ResourceLibrarySnapshot GetSnapshot(this ResourceLibraryData dto)
    {
        return new Data.Proposal.ResourceLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.TravelExpenseLibrarySnapshot GetSnapshot(TravelExpenseDefinitionLibraryData dto)
    {
        return new Data.Proposal.TravelExpenseLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.DestinationLibrarySnapshot GetSnapshot(DestinationLibraryData dto)
    {
        return new Data.Proposal.DestinationLibrarySnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            LastSync = dto.LastSync
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.AccountingCalendarSnapshot GetSnapshot(this AccountingCalendarData dto)
    {
        return new Data.Proposal.AccountingCalendarSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description,
            AccountingHours = DeserializeCustomData<Data.Proposal.AccountingHourSnapshot>(dto.AccountingHours)
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.CurveSnapshot GetSnapshot(CurveData dto)
    {
        return new Data.Proposal.CurveSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description,
            Type = (Data.Proposal.CurveType)dto.Type,
            Weights = DeserializeJSONToData<double[]>(dto.WeightValues)
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.IndirectPoolSnapshot GetSnapshot(this IndirectPoolData dto)
    {
        return new Data.Proposal.IndirectPoolSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.RateBandSnapshot GetSnapshot(RateBandData dto)
    {
        return new Data.Proposal.RateBandSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description,
            InputType = dto.InputType
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.ResourceFieldSnapshot GetSnapshot(this ResourceFieldData dto)
    {
        return new Data.Proposal.ResourceFieldSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            DataType = dto.DataType,
            Position = dto.Position
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.ResourceFieldValueSnapshot GetSnapshot(this ResourceFieldValueData dto)
    {
        return new Data.Proposal.ResourceFieldValueSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.ResourceSnapshot GetSnapshot(this ResourceData dto)
    {
        return new Data.Proposal.ResourceSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description,
            Type = dto.Type,
            Class = dto.Class,
            InputType = dto.InputType
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.TravelExpenseDefinitionSnapshot GetSnapshot(TravelExpenseDefinitionData dto)
    {
        return new Data.Proposal.TravelExpenseDefinitionSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Position = dto.Position,
            Type = (Data.Proposal.TravelExpenseType)dto.Type,
            DefaultQuantityFormula = (Data.Proposal.TravelExpenseQtyFormula)dto.DefaultQuantityFormula
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.DestinationSnapshot GetSnapshot(DestinationData dto)
    {
        return new Data.Proposal.DestinationSnapshot
        {
            Id = dto.Id,
            Name = dto.Name,
            Description = dto.Description
        };
    }

    /// <summary>
    /// Gets the snapshot from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static Data.Proposal.DirectRateTableSnapshot GetSnapshot(DirectRateTableData dto)
    {
        return new Data.Proposal.DirectRateTableSnapshot
        {
            Id = dto.Id,
            ProposalId = dto.ProposalId,
            Name = dto.Name,
            Description = dto.Description,
            IsConflicted = dto.Conflicted,
            LastSync = dto.LastSync,
            Elements = GetSnapshots(dto)
        };
    }

    /// <summary>
    /// Gets the snapshots from the data transfer object.
    /// </summary>
    /// <param name="dto">The data.</param>
    /// <returns>The snapshot.</returns>
    public static IList<Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot> GetSnapshots(DirectRateTableData dto)
    {
        // A null or empty element collection yields a new empty list, never null, so callers can
        // enumerate Elements without a check.
        if (dto.Elements == null || dto.Elements.Count == 0)
        {
            return new List<Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot>();
        }

        return dto.Elements.Select(e => GetSnapshot(e)).ToList();
    }

    private static Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot GetSnapshot(DirectRateTableElementData dto)
    {
        return new Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot
        {
            Resource = new Data.Proposal.ResourceIdentitySnapshot.ResourceSnapshot
            {
                Id = dto.ResourceId,
                InputType = dto.Resource.InputType,
                Conflicted = dto.Resource.Conflicted
            },
            IndirectPool = new Data.Proposal.ResourceIdentitySnapshot.IndirectPoolSnapshot
            {
                Id = dto.IndirectPoolId,
                Conflicted = dto.IndirectPool?.Conflicted ?? false
            },
            RateBand = new Data.Proposal.ResourceIdentitySnapshot.RateBandSnapshot
            {
                Id = dto.RateBandId,
                InputType = dto.RateBand?.InputType,
                Conflicted = dto.RateBand?.Conflicted ?? false
            },
            AccountingCalendar = new Data.Proposal.ResourceIdentitySnapshot.AccountingCalendarSnapshot
            {
                Id = dto.AccountingCalendarId,
                Conflicted = dto.AccountingCalendar?.Conflicted ?? false
            },
            RateInfo = GetRateInfoSnapshot(dto),
            ResourceFields = GetSnapshots(dto.DefaultResourceFields),
            BTLPosition = dto.BTLPosition
        };
    }

    #endregion
}
