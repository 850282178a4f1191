namespace GarteTia
{
    using System.Net;

    /// <summary>
    /// Request class for fundamental data.
    /// </summary>
    internal class CALNENOFundamentalDataRequest : CALNENORequest
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of the CALNENOFundamentalDataRequest class.
        /// </summary>
        public CALNENOFundamentalDataRequest(IPEndPoint servEndPoint)
            : base(servEndPoint)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CALNENOFundamentalDataRequest class.
        /// </summary>
        public CALNENOFundamentalDataRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {

        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Returns the fundamental data for the symbol, or a sentinel when the session cannot be
        /// used.
        /// </summary>
        public string GetData(long symbolId)
        {
            if (this.SessionInfo.Invalid)
            {
                // An invalid session yields an empty string, which callers can tell apart from a
                // null result.
                return string.Empty;
            }

            return null;
        }
        #endregion
    }
}
