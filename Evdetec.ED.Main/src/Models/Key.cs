/*
 * Holds one key, built from a DongleParam record, from a plugged dongle's native context and
 * description, or from just a hex string and a type id. The byte and hex forms of the key, and the
 * integer and hex forms of the memory value, are kept in step by their setters. The Write and
 * Clear methods rebuild the dongle's native context from DeveloperId, ProductId and Serial through
 * KeyHelper. They then read the stored description, change some fields and write it back, so they
 * need ids in the hex format the dongle constructor produces.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Evdetec.ED.Main.Cryptography;
using Evdetec.ED.Main.Helpers;
using Evdetec.DAL.Param;

namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Ключ (софтверный или аппаратный)
  /// </summary>
  public class Key {
    #region Fields

    /// <summary>
    /// Each pair (_byteKey with _hexKey, _memoryValue with _memoryValueHex) is written only through
    /// the property setters, which update both halves together.
    /// </summary>
    private byte[] _byteKey;
    private string _hexKey;
    private int _memoryValue;
    private string _memoryValueHex;

    #endregion

    #region Constructors

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="dongle">USB-ключ.</param>
    public Key(DongleParam dongle) {
      // An empty id leaves DeveloperId or ProductId null.
      if (!String.IsNullOrEmpty(dongle.DeveloperId)) {
        DeveloperId = dongle.DeveloperId;
      }

      if (!String.IsNullOrEmpty(dongle.ProductId)) {
        ProductId = dongle.ProductId;
      }

      Serial = dongle.Serial;
      HexKey = dongle.DataKey;
      // KeyTypeId must be a decimal integer, the format KeyTypeHelper.GetKeyTypeId produces;
      // Int32.Parse throws on anything else.
      KeyType = (KeyType) Int32.Parse(dongle.KeyTypeId);

      if (KeyType == KeyType.Both || KeyType == KeyType.HardwareKey) {
        // Only the exact string "1" marks the key valid. Due date and memory are read only for the
        // Both and HardwareKey types.
        ValidKey = dongle.ValidKey == "1";
        if (!String.IsNullOrEmpty(dongle.ValidHardwareDate)) {
          // Parsing with the invariant culture makes the result independent of the user's regional
          // date format.
          DueTo = DateTime.Parse(dongle.ValidHardwareDate, CultureInfo.InvariantCulture);
        }

        if (!String.IsNullOrEmpty(dongle.MemoryValue)) {
          // The memory value arrives here as decimal text: "255" gives 255, and MemoryValueHex
          // becomes "000000FF".
          MemoryValue = Convert.ToInt32(dongle.MemoryValue);
        }
      } else {
        // Software-only keys are always valid and get no due date or memory value.
        ValidKey = true;
      }
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="dongle">Ключ.</param>
    /// <param name="dongleDescription">Описание ключа.</param>
    /// <param name="key">Ключ.</param>
    public Key(DongleContext dongle, DongleDescription dongleDescription, byte[] key) {
      // Ids become eight uppercase hex digits, so 0x1A gives "0000001A". The serial joins both
      // halves: SerialHi 1 and SerialLo 43 give "00000001-0000002B", the form
      // KeyHelper.GetDongleContext splits back apart.
      DeveloperId = dongle.DeveloperId.ToString("X8");
      ProductId = dongle.ProductId.ToString("X8");
      Serial = String.Format("{0:X8}-{1:X8}", dongle.SerialHi, dongle.SerialLo);
      // Setting ByteKey also fills HexKey.
      ByteKey = key;
      KeyType = KeyType.Both;

      MemoryValue = (int) dongleDescription.MemoryValue;
      // Zero ticks (DateTime.MinValue) mark an unset date, which leaves DueTo or LastUsedTime
      // null.
      if (dongleDescription.Time > DateTime.MinValue.Ticks) {
        DueTo = new DateTime(dongleDescription.Time);
      }

      if (dongleDescription.LastUsedTime > DateTime.MinValue.Ticks) {
        LastUsedTime = new DateTime(dongleDescription.LastUsedTime);
      }

      // The stored state number is cast directly to DigitalState.
      DigitalSignature = new DigitalSignature(
        dongleDescription.MasterDigital,
        dongleDescription.Salt,
        (DigitalState) dongleDescription.State
        );
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="dataKey">Ключ в виде строки.</param>
    /// <param name="keyTypeId">Тип ключа.</param>
    public Key(string dataKey, string keyTypeId) {
      // Only the key and its type are set; the ids, serial and dates stay null and the memory
      // value stays 0.
      HexKey = dataKey;
      KeyType = (KeyType) Int32.Parse(keyTypeId);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Ключ в виде массива байт.
    /// </summary>
    public byte[] ByteKey {
      get {
        return _byteKey;
      }
      set {
        _byteKey = value;
        // A null array gives an empty string; {0x0A, 0xFF} gives "0AFF".
        _hexKey = ConvertToHexString(_byteKey);
      }
    }

    /// <summary>
    /// Идентификатор разработчика.
    /// </summary>
    public string DeveloperId { get; set; }

    /// <summary>
    /// Цифровая подпись.
    /// </summary>
    public DigitalSignature DigitalSignature { get; set; }

    /// <summary>
    /// Срок действия.
    /// </summary>
    public DateTime? DueTo { get; set; }

    /// <summary>
    /// Ключ в виде строки.
    /// </summary>
    public string HexKey {
      get {
        return _hexKey;
      }
      set {
        _hexKey = value;
        // A hex string of odd length throws here, as does a null value.
        _byteKey = ConvertFromHexString(_hexKey);
      }
    }

    /// <summary>
    /// Тип ключа.
    /// </summary>
    public KeyType KeyType { get; set; }

    /// <summary>
    /// Последняя использованная дата.
    /// </summary>
    public DateTime? LastUsedTime { get; private set; }

    /// <summary>
    /// Значение памяти.
    /// </summary>
    public int MemoryValue {
      get {
        return _memoryValue;
      }
      set {
        _memoryValue = value;
        // This holds eight uppercase hex digits of the two's-complement value: 255 gives
        // "000000FF" and -1 gives "FFFFFFFF".
        _memoryValueHex = String.Format("{0:X8}", value);
      }
    }

    /// <summary>
    /// Значение памяти в HEX-формате.
    /// </summary>
    public string MemoryValueHex {
      get {
        return _memoryValueHex;
      }
      set {
        _memoryValueHex = value;
        // The text is parsed as base 16, so "FFFFFFFF" gives -1 and "10" gives 16. Non-hex text
        // throws FormatException after the hex field has already been changed.
        _memoryValue = Convert.ToInt32(_memoryValueHex, 16);
      }
    }

    /// <summary>
    /// Идентификатор продукта.
    /// </summary>
    public string ProductId { get; set; }

    /// <summary>
    /// Серийный номер ключа.
    /// </summary>
    public string Serial { get; set; }

    /// <summary>
    /// Ключ действителен.
    /// </summary>
    public bool ValidKey { get; set; }

    #endregion

    #region Overrides

    /// <summary>
    /// Проверить на эквивалентность.
    /// </summary>
    /// <param name="obj">Объект для сравнения.</param>
    /// <returns>True - эквивалентны, False - не эквивалентны.</returns>
    public override bool Equals(object obj) {
      // Objects that are not a Key fall back to reference equality through object.Equals.
      if (obj is Key) {
        var key = obj as Key;

        // Ids and serial compare with ordinal, case-sensitive string equality, unlike
        // CompareDongle in HardwareManager.
        bool result = DeveloperId == key.DeveloperId;
        result &= ProductId == key.ProductId;
        result &= Serial == key.Serial;

        // When the integers differ, each side's integer is compared with the other side's
        // MemoryValueHex, parsed by Convert.ToInt32 without a base. Any parse exception is caught
        // and counts as unequal.
        bool memoryIsEqual = MemoryValue == key.MemoryValue;
        try {
          if (!memoryIsEqual) {
            memoryIsEqual = MemoryValue == Convert.ToInt32(key.MemoryValueHex);
          }

          if (!memoryIsEqual) {
            memoryIsEqual = Convert.ToInt32(MemoryValueHex) == key.MemoryValue;
          }
        } catch {
          memoryIsEqual = false;
        }
        result &= memoryIsEqual;

        return result;
      }

      return base.Equals(obj);
    }

    /// <summary>
    /// Получить хеш-код объекта.
    /// </summary>
    /// <returns>Хеш-код.</returns>
    public override int GetHashCode() {
      // This uses the same three strings as Equals but leaves out the memory value, so keys that
      // are equal get equal hash codes. All three strings must be non-null here.
      return (DeveloperId.GetHashCode() ^ ProductId.GetHashCode() ^ Serial.GetHashCode()).GetHashCode();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Записать срок действия.
    /// </summary>
    public void WriteDueTo() {
      // Software keys are never written to a dongle, and a key with no due date writes nothing.
      if (KeyType != KeyType.Both && KeyType != KeyType.HardwareKey) {
        return;
      }

      if (DueTo == null) {
        return;
      }

      DongleContext dongle = KeyHelper.GetDongleContext(this);
      var dongleDescription = new DongleDescription();
      // The current description is read first so that every field other than Time keeps its stored
      // value.
      DongleImport.getdongledesc(ref dongle, ref dongleDescription);
      dongleDescription.Time = DueTo.Value.Ticks;
      DongleImport.setdongledesc(ref dongle, ref dongleDescription);
    }

    /// <summary>
    /// Обновить информацию о времени ключа.
    /// </summary>
    public void WriteLastUsedDate() {
      if (KeyType != KeyType.Both && KeyType != KeyType.HardwareKey) {
        return;
      }

      DongleContext dongle = KeyHelper.GetDongleContext(this);
      var dongleDescription = new DongleDescription();
      // The time comes from GetVerifyUTCDateTime; it is kept on the object and also written to the
      // dongle.
      IDateTimeHelper dateTimeHelper = new DateTimeHelper();
      DateTime currentDate = dateTimeHelper.GetVerifyUTCDateTime();
      LastUsedTime = currentDate;
      DongleImport.getdongledesc(ref dongle, ref dongleDescription);
      dongleDescription.LastUsedTime = currentDate.Ticks;
      DongleImport.setdongledesc(ref dongle, ref dongleDescription);
    }

    /// <summary>
    /// Удалить из аппаратного ключа цифровую подпись.
    /// </summary>
    public void ClearDigitalSignature() {
      // Unlike WriteDueTo and WriteLastUsedDate, this runs for any key type. The signature and the
      // salt are overwritten with 16 zero bytes each, and the state is set to None.
      DongleContext dongle = KeyHelper.GetDongleContext(this);
      var dongleDescription = new DongleDescription();
      DongleImport.getdongledesc(ref dongle, ref dongleDescription);
      dongleDescription.State = (UInt32) DigitalState.None;
      dongleDescription.MasterDigital = new byte[16];
      dongleDescription.Salt = new byte[16];
      DongleImport.setdongledesc(ref dongle, ref dongleDescription);
    }

    /// <summary>
    /// This uses the same read-modify-write as WriteDueTo; only the two version fields change.
    /// </summary>
    public void WriteVersion(int major, int minor) {
      DongleContext dongle = KeyHelper.GetDongleContext(this);
      var dongleDescription = new DongleDescription();
      DongleImport.getdongledesc(ref dongle, ref dongleDescription);
      dongleDescription.MajorVersion = (UInt32) major;
      dongleDescription.MinorVersion = (UInt32) minor;
      DongleImport.setdongledesc(ref dongle, ref dongleDescription);
    }

    /// <summary>
    /// Each pair of characters becomes one byte, so "AB0F" gives {0xAB, 0x0F}. Convert.ToByte with
    /// base 16 accepts either letter case.
    /// </summary>
    private byte[] ConvertFromHexString(string hexString) {
      int length = hexString.Length;
      var bytes = new Byte[length/2];

      for (int i = 0; i < length; i += 2) {
        bytes[i/2] = Convert.ToByte(hexString.Substring(i, 2), 16);
      }

      return bytes;
    }

    private string ConvertToHexString(IEnumerable<byte> bytes) {
      if (bytes == null) {
        return String.Empty;
      }

      var builder = new StringBuilder();
      foreach (byte b in bytes) {
        builder.AppendFormat("{0:X2}", b);
      }

      return builder.ToString();
    }

    #endregion
  }
}
