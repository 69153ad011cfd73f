/*
 * Carries the outcome of a template sync: how many templates to download, the existing template
 * list and a success flag. All three are set once in the constructor and then exposed read-only.
 */
using System.Collections.Generic;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils.TemplateUpdate
{
	public class PitchTemplateSyncResult
	{
		public PitchTemplateSyncResult(
			int numberOfTemplatesToDownload,
			IEnumerable<TemplateWithJson> existingTemplateList,
			bool isSuccessfulTemplateSync
			)
		{
			NumberOfTemplatesToDownload = numberOfTemplatesToDownload;
			ExistingTemplateList = existingTemplateList;
			IsSuccessfulTemplateSync = isSuccessfulTemplateSync;
		}

		public int NumberOfTemplatesToDownload { get; }

		/// <summary>
		/// The enumerable is stored as passed in, so a lazy sequence is evaluated again each time
		/// it is enumerated.
		/// </summary>
		public IEnumerable<TemplateWithJson> ExistingTemplateList { get; }

		public bool IsSuccessfulTemplateSync { get; }
	}
}
