/*
 * One link entry with its name, text, id and UTC generation time, plus copy, preview, analytics,
 * edit and revoke actions; RevokeAsync returns a RevokeStatus.
 */
using Lorvino.Pitch.Models.Enums;
using System;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchLinkDetailsViewModel : IDisposable
    {
        string Name { get; }

        string LinkText { get; } 
        
        bool VisibleOnAnalytics { get; }

        DateTime GeneratedAtUtc { get; }

        string LinkId { get; }

        void CopyLink();

        void ViewAnalytics();
        
        void Preview();

        Task EditAsync();

        Task<RevokeStatus> RevokeAsync();
    }
}
