/*
 * Reports relocation as unavailable and throws NotSupportedException from both move methods, so
 * callers must check IsAvailable first to avoid the exception.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
	public class LorvinoRelocator : ILorvinoRelocator
	{
		public bool IsAvailable => false;

		public Task MoveToLocalAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			throw new System.NotSupportedException();
		}

		public Task MoveToSyncedAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			throw new System.NotSupportedException();
		}
	}
}
