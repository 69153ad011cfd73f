// Stand-in for the WPF platform part of Caliburn.Micro (not served here): shows view models in windows (Caliburn.Micro 3.x shape).
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
