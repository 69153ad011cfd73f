/*
 * Receives key and modifier pairs forwarded from the pitch editor and answers each with a bool;
 * disposable.
 */
using System;
using System.Windows.Input;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPithLorvinoWindowInputBindingManager : IDisposable
    {
        bool HandleKeyDownFromPitchEditor(Key key, ModifierKeys modifier);
    }
}
