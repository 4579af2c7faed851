using System;

/// <summary>
/// This static class contains build constants.
/// </summary>
static class RhinoBuildConstants
{
    #region version
    /// <summary>
    /// The major/minor strings and integers below must agree with this version string.
    /// </summary>
    public const string VERSION_STRING = "9.3.26326.06001";
    public const string MAJOR_MINOR_VERSION_STRING = "9.3";
    public const string MAJOR_VERSION_STRING = "9";
    public const int MAJOR_VERSION = 9;
    public const int MINOR_VERSION = 3;
    #endregion

    #region build date
    public const int YEAR = 2026;
    public const int MONTH = 11;
    public const int DAY_OF_MONTH = 22;
    #endregion

    #region build time
    public const int HOUR = 6;
    public const int MINUTE = 0;
    #endregion

    #region build aspects
    /// <summary>
    /// Build aspect flags read by other code; they are compile-time constants, so changing them
    /// needs a rebuild.
    /// </summary>
    public const bool PRE_RELEASE = false;
    public const bool USE_COMMERCIAL_LICENSE = true;
    #endregion

    #region Analytics
    public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-0";
    #endregion

    #region Licensing

    public static string RegistryRoot
    {
        // The major version is formatted into the key, e.g. MAJOR_VERSION 9 gives a key ending in
        // "9.0". Changing MAJOR_VERSION moves the registry root.
        get { return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", MAJOR_VERSION); }
    }

    /// <summary>
    /// GUID that identifies a commercial Rhino 7 license.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");

    /// <summary>
    /// GUID that identifies a commercial Rhino 8 license.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");

    /// <summary>
    /// GUID that identifies a commercial Rhino 9 license.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953A29B7-895D-4389-9374-F5106F10D17D");

    /// <summary>
    /// GUID that identifies a commercial Rhino 6 WIP license.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// The current and previous licence IDs must move together with MAJOR_VERSION. Here current is
    /// the version 9 ID and previous is the version 8 ID.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
    #endregion

}
