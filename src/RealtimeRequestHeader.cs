/*
 * Builds the header for realtime requests from two version bytes, a 32-bit session ID and a
 * 16-byte session GUID. It follows the same Set, optional Swap and then Buffer sequence as the
 * general request header, but has no request number or command.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GarteTia
{
    internal class RealtimeRequestHeader
    {
        #region Constructor ----------------------------------

        public RealtimeRequestHeader() {
            _versionHigh = _versionLow = 0;
            _SessionID = 0;
            _buffer = new byte[HeaderByteLen];
            Array.Clear(_buffer, 0, _buffer.Length);
            _sessionSignature = Guid.Empty;
        }

        #endregion

        #region Properties -----------------------------------

        /// <summary>
        /// Bytes 2 and 3 are written as zero, 4–7 carry the session ID and 8–23 the GUID; byte 24
        /// of the 25-byte array is never written here and holds zero from construction or whatever
        /// the setter copied in.
        /// </summary>
        public byte[] Buffer {
            get {
                _buffer[0] = _versionHigh;
                _buffer[1] = _versionLow;
                byte[] temp = System.BitConverter.GetBytes(_SessionID);
                _buffer[2] = 0;
                _buffer[3] = 0;
                _buffer[4] = temp[0];
                _buffer[5] = temp[1];
                _buffer[6] = temp[2];
                _buffer[7] = temp[3];
                temp = this._sessionSignature.ToByteArray();
                System.Buffer.BlockCopy(temp, 0, _buffer, 8, temp.Length);

                return _buffer;
            }
            set {
                value.CopyTo(_buffer, 0);
            }
        }

        #endregion

        #region Public Methods -------------------------------

        public void Set(byte sysVersion, byte verHigh, byte verLow, Int32 sessionID, Guid sessionSignature) {
            _versionHigh = verHigh;
            // sysVersion fills the high nibble of the first byte, so 1 with verHigh 5 gives 0x15;
            // values of 16 or more overflow and throw.
            _versionHigh |= Convert.ToByte((sysVersion << 4));
            _versionLow = verLow;
            _SessionID = sessionID;
            _sessionSignature = sessionSignature;
        }

        /// <summary>
        /// Reverses the session ID's byte order in place; applying it twice restores the original
        /// value.
        /// </summary>
        public void Swap() {
            byte[] temp = System.BitConverter.GetBytes(_SessionID);
            Byte byteTemp1 = temp[0];
            temp[0] = temp[3];
            temp[3] = byteTemp1;
            byteTemp1 = temp[1];
            temp[1] = temp[2];
            temp[2] = byteTemp1;
            _SessionID = System.BitConverter.ToInt32(temp, 0);
        }

        #endregion

        #region Private and Protected Members ----------------
        private const int HeaderByteLen = 25;

        private byte _versionHigh;
        private byte _versionLow;
        private Int32 _SessionID;
        private Guid _sessionSignature;

        private readonly byte[] _buffer;
        #endregion
    }
}
