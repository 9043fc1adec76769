/*
 * Gives the rest of the library one place to create, copy and release image buffers, forwarding
 * every request to PBuffer's factories. Every new buffer starts zero-filled. AllocManaged gets a
 * pinned array and the other allocators get unmanaged memory. ClonePBuffer pairs an allocation of
 * the same kind with CopyPBuffer. FreeMem releases one reference, so memory shared through
 * GetNewRef stays alive for the other holders.
 */
using System;
using System.Runtime.InteropServices;

namespace Photomatix.Misc
{
    /// <summary>Allocates and copies the image buffers.</summary>
    public static class MemoryManager
    {
        public static PBuffer AllocMem(long size)
        {
            return PBuffer.Allocate(size, false);
        }

        public static PBuffer AllocMem(long size, bool shareable)
        {
            return PBuffer.Allocate(size, shareable);
        }

        public static PBuffer AllocMem(Type type, long count, bool shareable)
        {
            // The size is count times the marshalled size of the type, so 1000 elements of float
            // (4 bytes each) give 4000 bytes.
            return PBuffer.Allocate(count * Marshal.SizeOf(type), shareable);
        }

        public static PBuffer AllocOptimal(long size, bool shareable)
        {
            return PBuffer.Allocate(size, shareable);
        }

        public static PBuffer AllocManaged(Type type, long count)
        {
            return PBuffer.AllocateManaged(count * Marshal.SizeOf(type));
        }

        public static PBuffer ClonePBuffer(PBuffer source)
        {
            if (source == null) return null;
            // The copy is the same kind as the source, managed or unmanaged with the same
            // Shareable flag. It holds its own reference count of one and shares nothing with the
            // source.
            PBuffer copy = source.IsManaged ? PBuffer.AllocateManaged(source.Length) : PBuffer.Allocate(source.Length, source.Shareable);
            CopyPBuffer(source, 0, copy, 0, source.Length);
            return copy;
        }

        public static unsafe void CopyPBuffer(PBuffer source, long sourceOffset, PBuffer destination, long destinationOffset, long length)
        {
            // Both ranges must fit. For example, copying 20 bytes from offset 90 of a 100-byte
            // source gives 110 > 100 and throws before any byte moves.
            if (sourceOffset < 0 || destinationOffset < 0 || length < 0
                || sourceOffset + length > source.Length || destinationOffset + length > destination.Length)
                throw new ArgumentOutOfRangeException("length");
            Buffer.MemoryCopy((byte*)source.Address + sourceOffset, (byte*)destination.Address + destinationOffset,
                destination.Length - destinationOffset, length);
        }

        public static void FreeMem(PBuffer buffer)
        {
            // A null buffer is skipped.
            if (buffer != null) buffer.Dispose();
        }

        public static void ClearMemAddressSpace()
        {
            // Forces a collection and then waits for pending finalizers. Buffers that were dropped
            // without Dispose are not freed here, because they still hold their pinned handle or
            // unmanaged block.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
