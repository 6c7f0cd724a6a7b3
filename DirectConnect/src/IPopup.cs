/*
 * Contracts for popup views: entry with arguments, a boolean exit check, and registration by name.
 */
using System;

namespace DirectConnect
{
    public interface IPopup
    {
        void OnPopupEnter(object args);
        bool OnPopupExiting();
    }

    public interface IPopupRegistration
    {
        string Name { get; }
        Type ViewType { get; }
    }
}
