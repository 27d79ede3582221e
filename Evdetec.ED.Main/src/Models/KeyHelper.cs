/*
 * Converts a Key back into the native dongle structures: a context built from its hex ids and
 * serial, and a description built from its dates, memory value and signature.
 */
using System;
using Evdetec.ED.Main.Cryptography;

namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Вспомогательный класс ключа
  /// </summary>
  public static class KeyHelper {
    /// <summary>
    /// Преобразовать <paramref name="key" /> в <see cref="DongleContext" />.
    /// </summary>
    /// <param name="key">Преобразуемый объект.</param>
    /// <returns>Результирующий объект.</returns>
    public static DongleContext GetDongleContext(this Key key) {
      // Serial must be two hex halves joined by '-': "00000001-0000002B" gives SerialHi 1 and
      // SerialLo 43. Non-hex text throws FormatException, and a serial without '-' throws
      // IndexOutOfRangeException.
      string[] serialParts = key.Serial.Split('-');
      uint serialHi = Convert.ToUInt32(serialParts[0], 16);
      uint serialLo = Convert.ToUInt32(serialParts[1], 16);

      return new DongleContext {
        DeveloperId = Convert.ToUInt32(key.DeveloperId, 16),
        ProductId = Convert.ToUInt32(key.ProductId, 16),
        SerialHi = serialHi,
        SerialLo = serialLo
      };
    }

    /// <summary>
    /// Получить <see cref="DongleDescription" /> из <paramref name="key" />.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns><see cref="DongleDescription" />.</returns>
    public static DongleDescription GetDongleDescription(this Key key) {
      // Null dates become zero ticks, which the Key dongle constructor reads back as no date.
      long lastUsedTime = (key.LastUsedTime != null) ? key.LastUsedTime.Value.Ticks : 0;
      long dueTo = (key.DueTo != null) ? key.DueTo.Value.Ticks : 0;
      DigitalSignature signature = key.DigitalSignature;

      var result = new DongleDescription {
        LastUsedTime = lastUsedTime,
        MemoryValue = (UInt32) key.MemoryValue,
        Time = dueTo
      };

      // Without a signature, the signature, salt and state fields keep their default values.
      if (signature != null) {
        result.MasterDigital = signature.Bytes;
        result.Salt = signature.Salt;
        result.State = (UInt32) signature.State;
      }

      return result;
    }
  }
}
