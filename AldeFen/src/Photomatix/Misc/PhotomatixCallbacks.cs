namespace Photomatix.Misc
{
    /// <summary>Callbacks that the imaging engine calls back into.</summary>
    public static class PhotomatixCallbacks
    {
        /// <summary>Progress as a fraction of the work; setting cancel to non-zero asks the engine to stop.</summary>
        public delegate void ProgressCallback(float progress, ref int cancel);
    }
}
