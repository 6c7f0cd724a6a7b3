namespace DirectConnect
{
    /// <summary>
    /// Represent DC Enviroment,  providers a set of Typed interfaces to access DCConfiguration file
    /// </summary>
    public interface IDCEnviroment
    {
        /// <summary>
        /// Returns fallback when the key is missing, so callers need not check for absence.
        /// </summary>
        T Get<T>(string key, T fallback);
    }
}
