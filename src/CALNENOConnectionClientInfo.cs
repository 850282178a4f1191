using System;

namespace GarteTia;

/// <summary>
///     Provides connection infos from the server
/// </summary>
public struct CALNENOConnectionClientInfo
{
    public string InfoText;
    public bool bUpdateAvailable;
    public bool bForceUpdate;
    public string StoreLink;
    public string InfoLink;
    public string InfoLinkLabel;
    public Int64 InfoIcon;
}

/// <summary>
///     Provides static status infos from the server
/// </summary>
public struct CALNENOStruct
{
    /// <summary>
    /// Same status fields as CALNENOConnectionClientInfo, without the three link strings.
    /// </summary>
    public string InfoText;
    public bool bUpdateAvailable;
    public bool bForceUpdate;
    public Int64 InfoIcon;
}
