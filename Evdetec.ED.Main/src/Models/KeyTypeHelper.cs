/*
 * Gives the decimal id string of a key type, or of the software or hardware type when given a
 * flag.
 */
namespace Evdetec.ED.Main.Models {
  public static class KeyTypeHelper {
    public static string GetKeyTypeId(KeyType keyType) {
      return ((int) keyType).ToString();
    }

    public static string GetKeyTypeId(bool isSoftwareKey) {
      return GetKeyTypeId(isSoftwareKey ? KeyType.SoftwareKey : KeyType.HardwareKey);
    }
  }
}
