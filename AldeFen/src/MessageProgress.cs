/*
 * Delegate for handlers that receive a sender and ProgressEventArgs progress updates.
 */
namespace AldeFen
{
    public delegate void MessageProgress(object o, ProgressEventArgs e);
}
