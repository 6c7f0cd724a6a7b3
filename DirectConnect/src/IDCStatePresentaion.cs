/*
 * Contracts for registering events by type and firing them with an argument, plus a registration
 * naming the state it belongs to.
 */
using System;


namespace DirectConnect
{
    public interface IDCStatePresentaion
    {
        void AddEvent<TEvent>(TEvent ev)
            where TEvent : IDCEvent;

        void AddEvent(Type eventType, IDCEvent ev);

        bool FireEvent<TEvent>(object args)
            where TEvent : IDCEvent;
    }

    /// <summary>
    /// Represent state registration
    /// </summary>
    public interface IDCStateRegistration
    {
        DCState State { get; }
    }
}
