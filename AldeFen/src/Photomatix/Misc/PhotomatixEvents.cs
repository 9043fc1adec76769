/*
 * Declares delegate signatures only: batch progress text and counts, batch end with a cancel flag,
 * and settings changes flagged as manual or not.
 */
namespace Photomatix.Misc
{
    /// <summary>Handlers of the batch and settings events.</summary>
    public static class PhotomatixEvents
    {
        public delegate void BatchProgressHandler(string message, ELoggingType messageType);

        public delegate void BatchProgressNumberHandler(int current, int maximum);

        public delegate void BatchFinishedHandler(bool cancelled);

        public delegate void SettingsChangedHandler(bool manual);
    }
}
