/*
 * Provides one client GUID per machine session: each instance creates a random GUID, then, through
 * a named memory-mapped file guarded by a named mutex, either publishes it as the first one or
 * adopts the GUID already stored there. The constructor must call BuildGUID before
 * OpenGlobalFileMap, since the latter writes or replaces that value.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;

namespace GarteTia.Utilities
{
    internal class CALNENOClientID
    {
        private MemoryMappedFile mmf;
        private const string CALNENOGlobalClientIDFileName = "CALNENOClientID" ;
        private Guid CALNENOGuid;

        public CALNENOClientID()
        {
            BuildGUID();
            OpenGlobalFileMap();
        }

        public override string ToString()
        {
            return CALNENOGuid.ToString("B");
        }

        private void BuildGUID()
        {
            CALNENOGuid = Guid.NewGuid();
        }

        private void OpenGlobalFileMap()
        {
            // Create or open a memory-mapped file
            try
            {
                // Where named maps are unsupported, the instance keeps its own GUID.
                mmf = MemoryMappedFile.CreateOrOpen(CALNENOGlobalClientIDFileName, 4096);
            }
            catch (PlatformNotSupportedException)
            {
                return; // keine benannten Maps (Linux): GUID aus BuildGUID bleibt
            }
            using MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor();
            using Mutex mutex = new Mutex(false, CALNENOGlobalClientIDFileName + "Mutex");
            mutex.WaitOne();
            var strData = CALNENOGuid.ToString("B");

            // 76 bytes are the UTF-16 length of a braced GUID string (38 chars).
            var readVal = new Byte[76];
            accessor.ReadArray(0, readVal, 0, 76);
            var i = 76;
            // Two zero leading bytes mean no GUID has been written yet, so the read is treated as
            // empty.
            if (readVal[0] == 0 && readVal[1] == 0)
                i = 0;
            var strValRead = Encoding.Unicode.GetString(readVal, 0, i);
            if (strValRead == "")
            {
                var guidBytes = Encoding.Unicode.GetBytes(strData);
                accessor.WriteArray(0, guidBytes, 0, guidBytes.Length);
            }
            else if (Guid.TryParse(strValRead, out Guid sharedGuid))
            {
                CALNENOGuid = sharedGuid;
            }
            mutex.ReleaseMutex();
        }
    }
}
