/*
 * Collects the text titles of the top-level windows a process owns and of all their descendant
 * windows, through Windows user32 calls. EnumWindows visits each top-level window. A window whose
 * owning process id matches adds its own title, then the title of each descendant found through
 * EnumChildWindows. All titles go into one list in enumeration order, and empty or whitespace
 * titles are skipped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Prilarel.Model.Shared;

public static class UtilityProcess
{
  private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

  [DllImport("user32.dll")] 
  private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

  [DllImport("user32.dll")]
  private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

  [DllImport("user32.dll")]
  private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

  [DllImport("user32.dll")]
  private static extern int GetWindowTextLength(IntPtr hWnd);

  [DllImport("user32.dll")]
  private static extern bool IsWindowVisible(IntPtr hWnd);

  [DllImport("user32.dll")]
  private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

  public static IEnumerable<string> GetWindowTitlesForProcess(int processId)
  {
    var titles = new List<string>();

    // Returning true keeps the enumeration going. EnumWindows runs synchronously, so the list is
    // complete when the method returns.
    EnumWindows((hWnd, _) =>
    {
      GetWindowThreadProcessId(hWnd, out var windowProcessId);

      if (windowProcessId != processId)
        return true;

      AddWindowAndChildrenTitles(hWnd, titles);
      return true;
    }, IntPtr.Zero);

    return titles;
  }

  private static void AddWindowAndChildrenTitles(IntPtr hWnd, List<string> titles, bool withChildren = true)
  {
    var length = GetWindowTextLength(hWnd);

    if (length > 0)
    {
      // The extra slot holds the terminating null that GetWindowText counts in its maximum.
      var builder = new StringBuilder(length + 1);
      GetWindowText(hWnd, builder, builder.Capacity);

      var title = builder.ToString().Trim('\0');

      if (!string.IsNullOrWhiteSpace(title))
        titles.Add(title);
    }

    // EnumChildWindows visits every descendant, not only the direct children, so each one adds
    // just its own title.
    if (!withChildren) return;

    EnumChildWindows(hWnd, (childHwnd, _) =>
    {
      AddWindowAndChildrenTitles(childHwnd, titles, false);
      return true;
    }, IntPtr.Zero);
  }
}
