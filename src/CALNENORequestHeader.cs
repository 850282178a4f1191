/*
 * Builds the fixed 24-byte header that precedes a request: version bytes, request number, command,
 * a 32-bit session ID and a 16-byte session GUID. Callers fill the fields with Set, may reverse
 * the session ID's byte order with Swap, and then read Buffer, which serialises the fields into
 * one reused array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GarteTia
{
    internal class CALNENORequestHeader
    {
        #region Constructor ----------------------------------

        public CALNENORequestHeader() {
            _versionHigh = _versionLow = _requestNr =  _cmd = 0;
            _sessionID = 0;
            _buffer = new byte[HeaderByteLen];
            Array.Clear(_buffer, 0, _buffer.Length);
            _sessionSignature = Guid.Empty;
        }

        #endregion

        #region Properties -----------------------------------

        /// <summary>
        /// Bytes 0–3 take the version, request and command bytes, 4–7 the session ID in this
        /// machine's byte order, and 8–23 the GUID in Guid.ToByteArray layout. The same array comes
        /// back on every get. The setter copies raw bytes in without changing the fields, so the
        /// next get overwrites them.
        /// </summary>
        public byte[] Buffer {
            get {
                _buffer[0] = _versionHigh;
                _buffer[1] = _versionLow;
                _buffer[2] = _requestNr;
                _buffer[3] = _cmd;

                byte[] temp = System.BitConverter.GetBytes(_sessionID);
                _buffer[4] = temp[0];
                _buffer[5] = temp[1];
                _buffer[6] = temp[2];
                _buffer[7] = temp[3];
                temp = this._sessionSignature.ToByteArray();
                System.Buffer.BlockCopy(temp,0, _buffer, 8, temp.Length);

                return _buffer;
            }
            set {
                value.CopyTo(_buffer, 0);
            }
        }

        #endregion

        #region Public Methods -------------------------------

        public void Set(byte sysVersion, byte verHigh, byte verLow, byte reqNr, byte cmd,
            Int32 sessionID, Guid sessionSignature) {
            _versionHigh = verHigh;
            // sysVersion goes into the high nibble, so sysVersion 2 with verHigh 3 gives 0x23; a
            // sysVersion of 16 or more makes Convert.ToByte throw OverflowException.
            _versionHigh |= Convert.ToByte((sysVersion << 4));
            _versionLow = verLow;
            _requestNr = reqNr;
            _cmd = cmd;
            _sessionID = sessionID;
            _sessionSignature = sessionSignature;
        }

        /// <summary>
        /// Reverses the session ID's bytes, so 0x01020304 becomes 0x04030201; calling it a second
        /// time restores the original.
        /// </summary>
        public void Swap() {
            byte[] temp = System.BitConverter.GetBytes(_sessionID);

            Byte byteTemp1 = temp[0];
            temp[0] = temp[3];
            temp[3] = byteTemp1;
            byteTemp1 = temp[1];
            temp[1] = temp[2];
            temp[2] = byteTemp1;
            _sessionID = System.BitConverter.ToInt32(temp, 0);
        }

        #endregion

        #region Private and Protected Members ----------------
        internal const int HeaderByteLen = 24;

        private byte _versionHigh;
        private byte _versionLow;
        private byte _requestNr;
        private byte _cmd;
        private Int32 _sessionID;
        private Guid _sessionSignature;

        private readonly byte[] _buffer;
        #endregion
    }
}
