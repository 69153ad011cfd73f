using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Utils
{
    public static class ContributionTypeHelper
    {
        /// <summary>
        /// The highest role the user may invite with: editor, then commenter, else viewer.
        /// </summary>
        public static ContributionType GetContributionType(bool canInviteForEdit, bool canInviteForComment)
        {
            if (canInviteForEdit)
            {
                return ContributionType.Editor;
            }

            return canInviteForComment ? ContributionType.Commenter : ContributionType.Viewer;
        }

        /// <summary>
        /// The role's name in the share service's JSON and in the logs.
        /// </summary>
        public static string JsonValue(this ContributionType contributionType)
        {
            switch (contributionType)
            {
                case ContributionType.Editor:
                    return "editor";
                case ContributionType.Commenter:
                    return "commenter";
                default:
                    return "viewer";
            }
        }
    }
}
