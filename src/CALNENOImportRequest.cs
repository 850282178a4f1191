namespace GarteTia
{
    using System.Net;

    /// <summary>
    /// Data container class for importing
    /// </summary>
    internal class CALNENOImportRequest : CALNENORequest
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of the CALNENOImportRequest class.
        /// </summary>
        public CALNENOImportRequest(IPEndPoint servEndPoint)
            : base(servEndPoint)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CALNENOImportRequest class.
        /// </summary>
        public CALNENOImportRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {

        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Returns false without contacting the server when the session is invalid. Otherwise it
        /// succeeds only if the server answers with the Int64 value 1.
        /// </summary>
        public bool ImportWatchlists()
        {
            if (this.SessionInfo.Invalid)
            {
                return false;
            }
            
            this.OpenRequest(CALNENORequests.ServerCommand, (int)ImportRequestCommands.WatchlistsImport, false);
            this.WriteData();

            return (this.ReadInt64() == 1);
        }
        #endregion
    }
}
