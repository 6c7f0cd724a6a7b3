namespace DirectConnect.Wizard.Pages
{
    /// <summary>
    /// Represent start display completed notification
    /// </summary>
    public delegate void StartDisplayCompletedEventHandler(object sender, StartDisplayCompletedEventArgs e);

    /// <summary>
    /// Represent start display status
    /// </summary>
    public enum StartDisplayStatus
    {
        /// <summary>
        /// Result of starting a display, reported through StartDisplayCompletedEventHandler.
        /// </summary>
        SessionStarted,
        SessionFailed,
        PlayFailed,
        Playing,
        Timeout,
        Failed,
    }
}
