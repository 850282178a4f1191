/*
 * A two-byte header holding the request number and then the command, filled with Set and
 * serialised by the Buffer getter into one reused array.
 */
using System;
using System.Collections.Generic;

namespace GarteTia
{
    internal class CALNENOUpdateRequestHeader
    {
        #region Constructor ----------------------------------

        public CALNENOUpdateRequestHeader() {
            _requestNr = _cmd = 0;
            _buffer = new byte[2];
            System.Array.Clear(_buffer, 0, _buffer.Length);
        }

        #endregion

        #region Properties -----------------------------------

        public byte[] Buffer {
            get {
                _buffer[0] = _requestNr;
                _buffer[1] = _cmd;

                return _buffer;
            }
            // Copies raw bytes in without changing the fields, so the next get overwrites both
            // bytes; a shorter value replaces only its own length, and a longer one throws.
            set {
                value.CopyTo(_buffer, 0);
            }
        }

        #endregion

        #region Public Methods -------------------------------

        public void Set(byte reqNr, byte cmd) {
            _requestNr = reqNr;
            _cmd = cmd;
        }

        #endregion

        #region Private and Protected Members ----------------
        private byte _requestNr;
        private byte _cmd;

        private readonly byte[] _buffer;
        #endregion
    }
}
