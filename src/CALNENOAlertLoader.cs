/*
 * Holds one CALNENOLimitRequest, built in the constructor from the session info and server
 * endpoint, and forwards every alert load, add, update and delete to it, returning its success
 * flag unchanged.
 */
using System.Collections.Generic;
using System.Net;

namespace GarteTia
{
    internal class CALNENOAlertLoader
    {
        private readonly CALNENOLimitRequest _request;

        private CALNENOLimitRequest Request
        {
            get { return _request; }
        }

        public CALNENOAlertLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        {
            _request = new CALNENOLimitRequest(sessionInfo, servEndPoint);
        }

        /// <summary>
        /// The list is passed by ref, so the request may fill or replace the caller's list.
        /// </summary>
        public bool LoadAll(ref CALNENOAlertList limitList)
        {
            return this.Request.LoadAll(ref limitList);
        }

        public bool Load4Symbol(int symbolNo, ref CALNENOAlertList limitList)
        {
            return this.Request.Load4Symbol(symbolNo, ref limitList);
        }

        public bool Load4SymbolList(List<int> symbolList, ref CALNENOAlertList limitList)
        {
            return this.Request.Load4SymbolList(symbolList, ref limitList);
        }

        /// <summary>
        /// Add takes the alert by ref, so the request may replace the caller's object, while Update
        /// takes it by value.
        /// </summary>
        public bool Add(ref CALNENOAlert limit)
        {
            return this.Request.Add(ref limit);
        }

        public bool Update(CALNENOAlert limit)
        {
            return this.Request.Update(limit);
        }

        public bool Delete(int limitId)
        {
            return this.Request.Delete(limitId);
        }

        /// <summary>
        /// Deletes several alerts by id in one request call.
        /// </summary>
        public bool Delete(List<int> limitIds)
        {
            return this.Request.Delete(limitIds);
        }
    }
}
