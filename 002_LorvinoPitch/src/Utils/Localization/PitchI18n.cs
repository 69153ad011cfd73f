/*
 * Wraps an I18n instance, exposes it along with its all-prezis filter name, and disposes it when
 * this wrapper is disposed.
 */
using JalleRio.Windows.Core.Interfaces.Localization;

namespace Lorvino.Pitch.Utils.Localization
{
	public class PitchI18n : IAppDependentI18n
	{
		private readonly I18n i18n;

		public PitchI18n(I18n i18n)
		{
			this.i18n = i18n;
		}

		public I18n I18n => i18n;

		public I18nString SyncedPrezisFilterName => i18n.AllPrezisFilter;

		public void Dispose()
		{
			i18n.Dispose();
		}
	}
}
