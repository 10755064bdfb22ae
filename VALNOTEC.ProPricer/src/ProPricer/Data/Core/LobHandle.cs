/*
 * Represents a large-object reference as a Guid plus one info byte. The low two bits (TypeMask)
 * hold the LobType, and the bit with value 4 (RemoteFlag) marks a handle produced by ReadContent.
 * The default value is the null handle, and equality, hashing and the DBNull operators treat info
 * 0 as null whatever the Guid.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.General;
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Data.Core
{
  /// <summary>
  /// LOB value reference
  /// </summary>
  [DebuggerDisplay("{HasValue ? (Guid?)Value : null}")]
  internal struct LobHandle : IDataUnit, IEquatable<LobHandle>
  {
    #region Constants
    private const byte TypeMask = 3;
    private const byte RemoteFlag = 4;
    #endregion
    #region Fields
    private Guid value;
    private byte info;
    public static readonly LobHandle Null = default(LobHandle);
    #endregion
    #region Properties
    private LobType type => (LobType)(info & TypeMask);
    #endregion
    #region Initialization
    private LobHandle(Guid value, LobType type)
    {
      this.value = value;
      this.info = (byte)type;
    }
    #endregion
    #region Enumerations
    private enum LobType : byte
    {
      None,
      Persistent,
      Temporary,
    }
    #endregion
    #region Properties
    public bool IsRemote => (info & RemoteFlag) != 0;
    public bool IsPersistent => type == LobType.Persistent;
    public bool IsTemporary => type == LobType.Temporary;
    /// <summary>
    /// Tests the whole byte, so the remote flag must be clear: info 2 is local temporary, while
    /// info 6 is temporary and remote, with IsTemporary true but this false.
    /// </summary>
    public bool IsLocalTemporary => info == (byte)LobType.Temporary;
    public bool HasValue => info != (byte)LobType.None;
    public Guid Value
    {
      get
      {
        if (this.info != (byte)LobType.None)
          return this.value;
        throw new InvalidOperationException();
      }
    }
    #endregion
    #region Object Members
    public override int GetHashCode()
    {
      // Every null handle hashes to 0, matching Equals, which ignores value when info is 0.
      return info != (byte)LobType.None ? value.GetHashCode() : 0;
    }
    public override bool Equals(object obj)
    {
      return obj is LobHandle && Equals((LobHandle)obj);
    }
    #endregion
    #region IEquatable<LobHandle> Members
    public bool Equals(LobHandle other)
    {
      // info includes the remote flag, so a remote and a local handle with the same type and Guid
      // are not equal.
      return info == other.info && (info == (byte)LobType.None || value == other.value);
    }
    #endregion
    #region IDataUnit Members
    public void WriteContent(DataUnitWriter writer)
    {
      // The remote flag is dropped on write and set again on read, so a local temporary handle
      // written as 2 reads back as 6.
      if (this.info == (byte)LobType.None)
        writer.Write(info);
      else
      {
        // NOTE - @ID is never a remote LOB handle 7/8/2011
        writer.Write((byte)(info & ~RemoteFlag));
        writer.Write((EntityId)value);
      }
    }
    public void ReadContent(DataUnitReader reader)
    {
      // On a zero byte, value keeps whatever it held before; Value, Equals and GetHashCode ignore
      // it because info is 0.
      if ((this.info = reader.ReadByte()) != (byte)LobType.None)
      {
        reader.Read(out this.value);
        this.info |= RemoteFlag;
      }
    }
    #endregion
    #region Operators
    public static bool operator ==(LobHandle x, LobHandle y)
    {
      return x.Equals(y);
    }
    public static bool operator !=(LobHandle x, LobHandle y)
    {
      return !x.Equals(y);
    }
    public static implicit operator LobHandle(DBNull x)
    {
      return Null;
    }
    public static bool operator ==(LobHandle x, DBNull y)
    {
      return x.info == (byte)LobType.None;
    }
    public static bool operator !=(LobHandle x, DBNull y)
    {
      return x.info != (byte)LobType.None;
    }
    #endregion
    #region Operations
    /// <summary>
    /// Both factories create local handles; only ReadContent sets the remote flag.
    /// </summary>
    public static LobHandle Persistent(Guid value)
    {
      return new LobHandle(value, LobType.Persistent);
    }
    public static LobHandle Temporary(Guid value)
    {
      return new LobHandle(value, LobType.Temporary);
    }
    #endregion
  }
}
