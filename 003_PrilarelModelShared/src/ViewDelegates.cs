/*
 * Static message-box callbacks; both start null, so callers must check before invoking them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Model.Shared;

public static class ViewDelegates
{
    [AllowNull]
    public static Action<string, string>? ShowMessageBox;

    [AllowNull]
    public static Action<string, string>? ShowNonModalMessageBox;
}
