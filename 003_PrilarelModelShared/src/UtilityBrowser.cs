/*
 * Opens help pages and other addresses in the system's default browser, choosing the launch
 * command by operating system and logging failures instead of throwing them.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Prilarel.Model.Shared;

public static class UtilityBrowser
{

    public static void OpenHelp(string pageId = null)
    {
        try
        {
            var url = "https://www.prilarel.example/docs/guide/PrilarelUsersGuide.html";
            // The first three characters of pageId are dropped to form the page name, so
            // "abcIntro" opens Intro.html; a pageId shorter than three characters throws, and the
            // failure is logged.
            if (!string.IsNullOrWhiteSpace(pageId))
                url = "https://www.prilarel.example/docs/guide/" + pageId[3..] + ".html";
            OpenURL(url);
        }
        catch
        {
            UtilityLog.WriteMessage(LogLevel.Error, "UtilityBrowser", "Failed opening section " + pageId, null, nameof(OpenHelp));
        }
    }

    public static void OpenHelpUsersGuide() => OpenHelp();

    public static void OpenURL(string url)
    {
        try
        {
            // On Windows the address is opened through the shell, while Linux and macOS hand it to
            // xdg-open and open respectively; on any other platform nothing happens.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", url);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", url);
            }
        }
        catch
        {
            UtilityLog.WriteMessage(LogLevel.Error, "UtilityBrowser", "Failed opening " + url, null, nameof(OpenURL));
        }
    }

    /// <summary>
    /// Unlike the other methods, this has no catch, so launch failures reach the caller.
    /// </summary>
    public static void OpenHelpLink(string helpLink) => Process.Start(new ProcessStartInfo { FileName = helpLink, UseShellExecute = true });

}
