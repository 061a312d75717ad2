/*
 * Holds a native handle and treats a status word as success only when its high byte is zero.
 */
using System;

namespace Solvimex.BIOS
{
	internal partial class TVald : IDisposable
	{
		private unsafe void* Handle;

		protected unsafe bool CheckAXStatus(uint ax)
		{
			return ((ax & 0xFF00) == 0);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
