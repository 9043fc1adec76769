/*
 * Each PBuffer is a handle onto a shared Block, and the Block owns one of three kinds of memory:
 * zeroed unmanaged memory, a pinned managed array, or a view onto a named memory-mapped file.
 * Block.Free releases whichever kind it holds. The count decides when Free runs, and every handle
 * made by GetNewRef counts once. After Dispose, the plain properties report zero, null or false,
 * while the accessors that go through Live throw ObjectDisposedException.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace Photomatix.Misc
{
    /// <summary>
    /// A block of image memory shared by reference count. GetNewRef hands out another reference to
    /// the same block; each reference is disposed once, and the block is freed with the last one.
    /// Managed blocks keep a pinned byte array, so Address is valid for every kind of block.
    /// </summary>
    public class PBuffer : IDisposable
    {
        private sealed class Block
        {
            public IntPtr Address;
            public byte[] Array;
            public GCHandle Handle;
            public MemoryMappedFile Map;
            public MemoryMappedViewAccessor View;
            public long Length;
            public bool Shareable;
            /// <summary>
            /// Starts at one for the handle returned by the factory that creates the block.
            /// </summary>
            public int RefCount = 1;

            public unsafe void Free()
            {
                // The array is checked before Address because managed blocks also set Address, to
                // the pinned array. Testing Address first would pass that pointer to FreeHGlobal.
                if (Array != null)
                    Handle.Free();
                else if (View != null)
                {
                    // Releases the pointer taken with AcquirePointer when the mapping was opened,
                    // before the view and the map are closed.
                    View.SafeMemoryMappedViewHandle.ReleasePointer();
                    View.Dispose();
                    Map.Dispose();
                }
                else if (Address != IntPtr.Zero)
                    Marshal.FreeHGlobal(Address);
                Address = IntPtr.Zero;
                Array = null;
            }
        }

        private Block block;

        private PBuffer(Block block)
        {
            this.block = block;
        }

        internal static PBuffer Allocate(long length, bool shareable)
        {
            var b = new Block { Length = length, Shareable = shareable };
            // At least one byte is allocated, so a zero-length buffer still has a non-zero Address
            // while Length stays 0.
            b.Address = Marshal.AllocHGlobal(new IntPtr(Math.Max(length, 1)));
            ZeroMemory(b.Address, length);
            return new PBuffer(b);
        }

        internal static PBuffer AllocateManaged(long length)
        {
            var b = new Block { Length = length, Array = new byte[length] };
            b.Handle = GCHandle.Alloc(b.Array, GCHandleType.Pinned);
            b.Address = b.Handle.AddrOfPinnedObject();
            return new PBuffer(b);
        }

        /// <summary>A buffer over a named shared-memory mapping that another process created.</summary>
        public static unsafe PBuffer MakeExternalBuffer(long size, string mappingName)
        {
            var b = new Block { Length = size, Shareable = true };
            // CreateOrOpen attaches to a mapping of that name if one exists, or creates one
            // otherwise. The capacity is kept at one or more.
            b.Map = MemoryMappedFile.CreateOrOpen(mappingName, Math.Max(size, 1));
            b.View = b.Map.CreateViewAccessor(0, size);
            byte* p = null;
            b.View.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
            // PointerOffset is added because the view's base pointer can lie before the requested
            // start.
            b.Address = new IntPtr(p + b.View.PointerOffset);
            return new PBuffer(b);
        }

        private static unsafe void ZeroMemory(IntPtr address, long length)
        {
            byte* p = (byte*)address;
            for (long i = 0; i < length; i++) p[i] = 0;
        }

        private Block Live
        {
            get
            {
                if (block == null) throw new ObjectDisposedException("PBuffer");
                return block;
            }
        }

        /// <summary>
        /// These properties read the field directly, so after Dispose they report 0, IntPtr.Zero,
        /// false or null instead of throwing.
        /// </summary>
        public long Length { get { return block == null ? 0 : block.Length; } }

        public long FullLength { get { return Length; } }

        public IntPtr Address { get { return block == null ? IntPtr.Zero : block.Address; } }

        public bool IsManaged { get { return block != null && block.Array != null; } }

        public bool Shareable { get { return block != null && block.Shareable; } }

        public object ManagedArray { get { return block == null ? null : block.Array; } }

        public byte[] GetByteArray()
        {
            Block b = Live;
            // A managed block returns its own array, so writes to it change the buffer. Unmanaged
            // memory is copied, so writes to the result leave the buffer unchanged.
            if (b.Array != null) return b.Array;
            byte[] copy = new byte[b.Length];
            Marshal.Copy(b.Address, copy, 0, (int)b.Length);
            return copy;
        }

        public unsafe byte this[long index]
        {
            get { return GetByte(index); }
            set { SetByte(index, value); }
        }

        public unsafe byte GetByte(long index)
        {
            Block b = Live;
            // The index is checked against Length, not against the one byte kept behind a
            // zero-length block, so every index throws there.
            if (index < 0 || index >= b.Length) throw new IndexOutOfRangeException();
            return ((byte*)b.Address)[index];
        }

        public unsafe void SetByte(long index, byte value)
        {
            Block b = Live;
            if (index < 0 || index >= b.Length) throw new IndexOutOfRangeException();
            ((byte*)b.Address)[index] = value;
        }

        public void Clear()
        {
            // Live throws first if the handle is disposed, so block is non-null when its Length is
            // read.
            ZeroMemory(Live.Address, block.Length);
        }

        /// <summary>Commits the memory; blocks here are committed when allocated.</summary>
        public void ForceAllocation()
        {
            // Throws only for a disposed handle, which it reports as OutOfMemoryException.
            if (block == null) throw new OutOfMemoryException();
        }

        /// <summary>Brings a paged-out block back; blocks here are never paged out.</summary>
        public void Reallocate()
        {
        }

        public PBuffer GetNewRef()
        {
            Block b = Live;
            // Interlocked keeps the count right when handles to one block are created or disposed
            // on different threads.
            System.Threading.Interlocked.Increment(ref b.RefCount);
            return new PBuffer(b);
        }

        public static PBuffer GetNewRef(PBuffer buffer)
        {
            return buffer == null ? null : buffer.GetNewRef();
        }

        public void Dispose()
        {
            // The field is cleared before the count drops, so a second Dispose on the same handle
            // finds null and does nothing. For example, after B = A.GetNewRef() the count is 2,
            // A.Dispose() brings it to 1, and B.Dispose() brings it to 0 and frees the block.
            Block b = block;
            block = null;
            if (b != null && System.Threading.Interlocked.Decrement(ref b.RefCount) == 0)
                b.Free();
        }
    }
}
