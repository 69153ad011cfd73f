/*
 * Holds one template together with three settable flags: IsNewTemplate, IsUpdateAvailable and
 * IsOrgUser.
 */
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils.TemplateUpdate
{
	public class PitchTemplateSyncInfo
	{
		public bool IsNewTemplate { get; set; }

		public bool IsUpdateAvailable { get; set; }

		public bool IsOrgUser { get; set; }

		public TemplateWithJson Template { get; set; }
	}
}
