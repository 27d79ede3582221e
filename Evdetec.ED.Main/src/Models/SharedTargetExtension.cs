namespace Evdetec.ED.Main.Models {
  /// <summary>
  /// Тип назначения файла (Пользователю или группе)
  /// </summary>
  public static class SharedTargetExtension {
    /// <summary>
    /// Проверить, является ли <paramref name="target" /> группой.
    /// </summary>
    /// <param name="target">Назначение файла.</param>
    /// <returns>True - группа, False - пользователь.</returns>
    public static bool IsGroupTarget(this SharedTarget target) {
      return target == SharedTarget.Group;
    }

    /// <summary>
    /// Проверить, является ли <paramref name="target" /> пользователем.
    /// </summary>
    /// <param name="target">Назначение файла.</param>
    /// <returns>True - пользователь, False - группа.</returns>
    public static bool IsUserTarget(this SharedTarget target) {
      return target == SharedTarget.User;
    }
  }
}
