/*
 * Abstract base for binary encoders over a stream. Close and explicit Dispose both end in the
 * derived CloseCore, and the internal constructor keeps subclasses inside this assembly.
 */
using System;
using System.IO;

namespace VALNOTEC.Core.IO
{
  public abstract class CoreBinaryEncoder
    : IDisposable
  {
    public abstract Stream Stream { get; }
    public abstract bool IsOpen { get; }

    public void Close()
    {
      CloseCore();
    }

    protected abstract void CloseCore();

    void IDisposable.Dispose()
    {
      Close();
    }

    protected enum TokenInfo : byte
    {
      Null = 0x00,
      Boolean = 0x01,
      Byte = 0x02,
      Int16 = 0x03,
      Int32 = 0x04,
      Int64 = 0x05,
      Single = 0x06,
      Double = 0x07,
      Decimal = 0x08,
      DateTime = 0x09,
      Guid = 0x0A,
      String = 0x0B,
      Type = 0x0C,
      KnownType = 0x0D,
      KnownTypeList = 0x0E,

      /// <summary>
      /// Masks the low five bits, which hold the kinds 0x00 to 0x0E; bits 0x20, 0x40 and 0x80 carry
      /// flags.
      /// </summary>
      TokenTypeMask = 0x1F,

      FlagValue = 0x80,
      FlagSign = 0x40,
      FlagIndex = 0x20,
      FlagPrimaryValue = FlagValue,
      FlagNegativeValue = FlagSign,
    }

    internal CoreBinaryEncoder()
    {
      // Empty
    }
  }
}
