using System;

namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// The "new presentation" item; disposing it ends its availability subscriptions.
    /// </summary>
    public interface IPitchNewLorvinoMenuItem : IPitchMenuItem, IDisposable
    {
    }
}
