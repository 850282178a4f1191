/*
 * Streams the list of underlying assets of one kind, derivatives or Eurex, from the server.
 * BeginLoadUnderlyingAssets stores the kind and opens an OSSearch request with the matching
 * command. GetNextUnderlayingAsset then decodes one asset per call and stamps it with the stored
 * kind. It returns null when the list ends or a record cannot be read, so Begin must run before
 * any reads.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace GarteTia;

/// <summary>
/// Class: CALNENOUnderlyingAssetRequest
/// </summary>
internal class CALNENOUnderlyingAssetRequest : CALNENORequest
{
    #region private Typen

    /// <summary>
    /// Command codes sent with the OSSearch request, used only inside this class.
    /// </summary>
    private enum CALNENOUnderlyingAssetRequestCommands
    {
        LoadOS = 1,
        LoadEurex = 2
    }

    #endregion private Typen

    #region private Felder

    /// <summary>
    /// The kind chosen by the last BeginLoadUnderlyingAssets call, copied onto every asset read
    /// after it.
    /// </summary>
    private CALNENOUnderlyingAssetTypes _calnenoUnderlyingAssetType;
    #endregion private Felder

    #region ctor

    /// <param name="servEndPoint">Endpunkt des Messengerservers</param>
    public CALNENOUnderlyingAssetRequest(IPEndPoint servEndPoint)
        : base(servEndPoint)
    { }

    /// <param name="servEndPoint">Endpunkt des Messengerservers</param>
    public CALNENOUnderlyingAssetRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        : base(sessionInfo, servEndPoint)
    { }

    #endregion ctor

    #region Methoden (fuer Client zugaenglich)
    public bool BeginLoadUnderlyingAssets(CALNENOUnderlyingAssetTypes calnenoUnderlyingAssetType)
    {
        if (SessionInfo.Invalid)
        {
            return false;
        }

        // The kind is stored before the switch. An unsupported kind therefore still replaces it,
        // even though false is returned and no request is opened.
        this._calnenoUnderlyingAssetType = calnenoUnderlyingAssetType;
        switch (calnenoUnderlyingAssetType)
        {
            case CALNENOUnderlyingAssetTypes.Derivates:                
                return OpenRequest(CALNENORequests.OSSearch, (int)CALNENOUnderlyingAssetRequestCommands.LoadOS, false);
            case CALNENOUnderlyingAssetTypes.Eurex:
                return OpenRequest(CALNENORequests.OSSearch, (int)CALNENOUnderlyingAssetRequestCommands.LoadEurex, false);
            default:
                return false;
        }
    }

    public CALNENOUnderlyingAsset GetNextUnderlayingAsset()
    {
        CALNENOUnderlyingAsset returned = null;
        if (!DataIn.DataAvailable())
        {
            ReadData();
        }

        if (DataIn.DataAvailable())
        {
            try
            {
                returned = new CALNENOUnderlyingAsset();
                returned.UnderlyingAssetType = _calnenoUnderlyingAssetType;
                returned.BasisWPK = DataIn.ReadString(CALNENOConstant.WPKSize);
                returned.BasisUSAWPK = DataIn.ReadString(CALNENOConstant.WPKSize);
                returned.BasisName = DataIn.ReadString(CALNENOConstant.NameSize);
                returned.Land = DataIn.ReadShort();
                returned.dwFlagsOSEmittenten = DataIn.ReadUInt64();
                returned.dwFlagsZertifikateEmittenten = DataIn.ReadUInt64();
                uint dwFlagsZertifikateArt = DataIn.ReadUInt32();
                returned.Zertifikateart = new List<long>();

                // The 32-bit certificate-type flag word is handed to the helper, which fills the
                // Zertifikateart list from it; the raw word is not kept.
                BitFieldConverter.FillListFromBitNumbers(returned.Zertifikateart, dwFlagsZertifikateArt, 5, 0L);
                // These three float values are read and discarded only to move past them to WPArt.
                DataIn.ReadFloat();
                DataIn.ReadFloat();
                DataIn.ReadFloat();
                returned.WPArt = DataIn.ReadShort();
            }
            catch (Exception)
            {
                returned = null;
            }
        }

        return returned;
    }
    #endregion Methoden (fuer Client zugaenglich)
}//class CALNENOUnderlyingAssetRequest
