/*
 * Starts a program or file through the operating system shell, optionally with arguments.
 * Disposing the Process object releases only its handle; the started process keeps running.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Evdetec.ED.Main.Models {
  public static class ProcessHelper {
    public static void StartProcess(string processPath, bool createNoWindow = false) {
      using (var process = new Process()) {
        process.StartInfo.FileName = processPath;
        process.StartInfo.CreateNoWindow = createNoWindow;
        process.StartInfo.UseShellExecute = true;
        process.Start();
      }
    }

    public static void StartProcess(string processPath, IEnumerable<string> args, bool createNoWindow = false) {
      using (var process = new Process()) {
        process.StartInfo.FileName = processPath;
        process.StartInfo.CreateNoWindow = createNoWindow;
        process.StartInfo.UseShellExecute = true;
        // Arguments are joined with single spaces and are not quoted, so an argument that contains
        // a space splits in two.
        process.StartInfo.Arguments = string.Join(" ", args);
        process.Start();
      }
    }
  }
}
