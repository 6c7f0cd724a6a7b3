namespace DirectConnect
{
    /// <summary>
    /// Represent DC Event.
    /// </summary>
    public interface IDCEvent
    {
        /// <summary>
        /// Called once with the owning context before Enter.
        /// </summary>
        void Initialize(IDCContext context);
        void Enter(object eventArgs);
    }
}
