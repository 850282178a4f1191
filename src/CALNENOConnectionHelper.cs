/*
 * Resolves the feed server host names to IP addresses and probes them to choose an endpoint for
 * the caller. BuildCALNENOServerIPList resolves the primary host, or the host named by the
 * CALNENO_SERVER environment variable, and then the backup host into one ordered list of address
 * strings. TestConnectionAndSetServEndPoint walks that list with a single CALNENORequest, trying
 * each address on port 5000 and then on 443, and copies the first endpoint that connects into the
 * caller's IPEndPoint. IsServEndPointOnBackup resolves the backup host again to tell whether a
 * given endpoint belongs to it.
 */
using System;
using System.Net;
using System.Collections.Generic;


namespace GarteTia
{
	class CALNENOConnectionHelper
	{
		const string FirstServerName = "rtime.feedserver.example";
		const string BackupServerName = "rtimebackup.feedserver.example";

		public enum ServerEndPointResult
		{
			/// <summary>
			/// Members count from 1, so IPListEmpty is 2 and ConnectTestFail is 3; a
			/// default-initialized value of 0 matches none of them.
			/// </summary>
			OK = 1,
			IPListEmpty,
			ConnectTestFail
		};

		public static bool IsServEndPointOnBackup(IPEndPoint servEndPoint)
		{
			bool result = false;

			string backupAddressText = "";
			try
			{
				IPHostEntry host = Dns.GetHostEntry(BackupServerName);
				if (host != null && host.AddressList != null && host.AddressList.Length > 0)
				{
					// The loop stops at the first matching address. Without a match,
					// backupAddressText ends up holding the last backup address, and that address
					// then fails the comparison below. So the result is true only for an address
					// the backup name resolves to.
					foreach (IPAddress hAdd in host.AddressList)
					{
						backupAddressText = hAdd.ToString();
						if (servEndPoint.Address.Equals(hAdd))
							break;
					}
				}
			}
			catch(Exception)
			{
			}

			// A DNS failure leaves backupAddressText empty, so TryParse fails and the method
			// returns false.
			IPAddress backUpAddress;
			if (IPAddress.TryParse(backupAddressText, out backUpAddress))
			{
				result = (servEndPoint.Address.Equals(backUpAddress));
			}
			
			return result;
		}

		public static List<string> BuildCALNENOServerIPList()
		{
            var allRuntimeDnsList = new List<string>();

			try
			{
				// An unset CALNENO_SERVER falls back to FirstServerName. A resolution failure here
				// is swallowed, so the backup addresses below are still added.
				IPHostEntry host = Dns.GetHostEntry(Environment.GetEnvironmentVariable("CALNENO_SERVER") ?? FirstServerName);
				if (host != null && host.AddressList != null && host.AddressList.Length > 0)
				{
					foreach (IPAddress hAdd in host.AddressList)
					{
						allRuntimeDnsList.Add(hAdd.ToString());
					}
				}
			}
			catch(Exception)
			{
			}

			try
			{
				IPHostEntry host = Dns.GetHostEntry(BackupServerName);
				if (host != null && host.AddressList != null && host.AddressList.Length > 0)
				{
					foreach (IPAddress hAdd in host.AddressList)
					{
						allRuntimeDnsList.Add(hAdd.ToString());
					}
				}
			}
			catch(Exception)
			{
			}

		    // Primary addresses come before backup ones, and this order is the probe order in
		    // TestConnectionAndSetServEndPoint. An empty list means neither name resolved.
		    return allRuntimeDnsList;
		}

	    public static ServerEndPointResult TestConnectionAndSetServEndPoint(ref IPEndPoint servEndPoint)
		{
		    var allRuntimeDnsList = BuildCALNENOServerIPList();
            if (allRuntimeDnsList.Count == 0)
                return ServerEndPointResult.IPListEmpty;

			string addressText = allRuntimeDnsList[0];
			int portNumber = 5000;

            bool isConnectionSet = false;
            IPEndPoint servEndPointTest = null;
            try
            {
                int ipListIndex = 0;
                // One request object is reused for every probe; its ConnectToServer closes the
                // previous socket before opening the next one.
                var testRequest = new CALNENORequest(null);
                while (isConnectionSet == false && ipListIndex < allRuntimeDnsList.Count)
                {
                    IPAddress ServAdress;
                    if (!IPAddress.TryParse(addressText, out ServAdress))
                    {
                        return ServerEndPointResult.ConnectTestFail;
                    }

                    servEndPointTest = new IPEndPoint(ServAdress, portNumber);
                    testRequest.ServerEndPoint = servEndPointTest;
                    if (testRequest.ConnectToServer() == false)
                    {
                        ipListIndex++;
                    }
                    else
                        isConnectionSet = true;

                    // Trace with addresses A and B. A:5000 fails, so index goes to 1, the port
                    // switches to 443 and index steps back to 0, and A:443 is tried next. When
                    // that fails, index goes to 1 and the port returns to 5000, giving B:5000 and
                    // then B:443. After that, index reaches 2 and the loop ends.
                    if (isConnectionSet == false)
                    {
                        if (portNumber == 5000)
                        {
                            portNumber = 443;
                            ipListIndex--;
                        }
                        else
                        {
                            portNumber = 5000;
                        }
                        if (ipListIndex < allRuntimeDnsList.Count)
                            addressText = allRuntimeDnsList[ipListIndex];
                    }
                }
            }
            catch(Exception)
            {
                return ServerEndPointResult.ConnectTestFail;
            }

            if (isConnectionSet)
            {
                // The caller's endpoint object is changed in place rather than replaced, so it
                // must be non-null on entry.
                servEndPoint.Address = servEndPointTest.Address;
                servEndPoint.Port = servEndPointTest.Port;
            }

            return isConnectionSet ? ServerEndPointResult.OK : ServerEndPointResult.ConnectTestFail;
        }
    }
}
