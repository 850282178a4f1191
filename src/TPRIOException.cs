/*
 * Declares an internal exception type whose constructor only passes its message to Exception.
 */
using System;

namespace GarteTia
{
	class TPRIOException : Exception
	{
		public TPRIOException(string message)
			: base(message)
		{
		}
	}
}
