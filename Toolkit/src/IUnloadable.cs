namespace Pritebex.Toolkit
{
    /// <summary>
    /// A view model that releases its subscriptions when its view goes away.
    /// </summary>
    public interface IUnloadable
    {
        void Unload();
    }
}
