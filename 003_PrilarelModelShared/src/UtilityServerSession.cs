/*
 * Holds process-wide session values as static settable properties that every caller shares without
 * synchronization. It also turns a raw permissions string into DataPermissions entries.
 */
using System.Collections.Generic;

namespace Prilarel.Model.Shared;

public static class UtilityServerSession
{
  public static long DataAvailable { get; set; }

  public static DataPermissions[] DataPermissions { get; set; }

  public static string DxFeedAuthenticationToken { get; set; }
  public static string DxFeedAuthenticationDelayedToken { get; set; }

  public static DxFeedAccountType DxFeedAccountType { get; set; }
  public static string DxFeedApiKeyStaging { get; set; }
  public static string DxFeedApiKeyProd { get; set; }

  public static PlatformEdition PlatformEdition { get; set; }

  public static long SessionId { get; set; }

  public static string SessionKey { get; set; }

  public static string SecretAccessKey { get; set; }

  public static string Email { get; set; }

  public static string ZendeskAPIToken { get; set; }
  public static string DropboxAccessToken { get; set; }

  /// <summary>
  /// Tokens are matched as case-sensitive substrings, so a token may appear anywhere in the string.
  /// The result always follows the order days, minutes, ticks, whatever the input order. For
  /// example, "US_HISTORICAL_EQUITIES_TICKS,US_HISTORICAL_EQUITIES_EOD" gives [Days, Ticks], and an
  /// empty string gives an empty array.
  /// </summary>
  public static void ParseDataPermissions(string rawDataPermissionsString)
  {
    if (rawDataPermissionsString == null)
    {
      DataPermissions = [];
      return;
    }

    var dataPermissionsList = new List<DataPermissions>();

    if (rawDataPermissionsString.Contains("US_HISTORICAL_EQUITIES_EOD"))
    {
      // The type is fully qualified because the DataPermissions property hides the type name
      // inside this class.
      dataPermissionsList.Add(Prilarel.Model.Shared.DataPermissions.US_HistoricalEquitiesDays);
    }

    if (rawDataPermissionsString.Contains("US_HISTORICAL_EQUITIES_MINUTES"))
    {
      dataPermissionsList.Add(Prilarel.Model.Shared.DataPermissions.US_HistoricalEquitiesMinutes);
    }

    if (rawDataPermissionsString.Contains("US_HISTORICAL_EQUITIES_TICKS"))
    {
      dataPermissionsList.Add(Prilarel.Model.Shared.DataPermissions.US_HistoricalEquitiesTicks);
    }

    DataPermissions = dataPermissionsList.ToArray();
  }
}
