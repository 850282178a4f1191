using System;

namespace GarteTia;

/// <summary>
///     Provides the session data
/// </summary>
internal class CALNENOSessionInfo
{
    /// <summary>
    ///     The constructor
    /// </summary>
    public CALNENOSessionInfo()
    {
    }

    /// <summary>
    ///     Gets the validation state of this session data
    /// </summary>
    public bool Valid
    {
        // Validity depends on SessionID alone. A non-zero ID counts as valid even when
        // SessionSignature is Guid.Empty.
        get { return SessionID != 0; }
    }

    /// <summary>
    ///     Gets the invalidation state of this session data
    /// </summary>
    public bool Invalid
    {
        get { return SessionID == 0; }
    }

    /// <summary>
    ///     Resets the session data into initial state
    /// </summary>
    internal void Reset()
    {
        // Only SessionID and SessionSignature are cleared. UserNr and LoginStatus keep their
        // previous values.
        SessionID = 0;
        SessionSignature = Guid.Empty;
    }

    public int UserNr;
    public int SessionID;
    public Guid SessionSignature;
    public int LoginStatus;
}
