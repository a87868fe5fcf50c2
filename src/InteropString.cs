/*
 * Holds UTF-16 strings in COM task memory for native calls: InteropString copies a managed string
 * out, and InteropStringBuffer allocates a sized block for native code to fill and reads it back.
 * Each frees its block on Dispose.
 */
namespace LvConverter {
    using System;
    using System.Runtime.InteropServices;


    internal class InteropString : IDisposable
    {
        public InteropString(string str)
        {
            // A null string gives a zero pointer, which Dispose then skips.
            this.Pointer = ((str != null) ? Marshal.StringToCoTaskMemUni(str) : IntPtr.Zero);
        }

        public IntPtr Pointer { get; set; }


        public void Dispose()
        {
            if (this.Pointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.Pointer);
            }
        }
    }


    internal class InteropStringBuffer : IDisposable
    {
        public InteropStringBuffer()
        {
            this.Pointer = IntPtr.Zero;
        }

        public InteropStringBuffer(int bufferSize)
        {
            // The size is in bytes, and GetString stops at the first null character, not at
            // BufferSize.
            this.Pointer = Marshal.AllocCoTaskMem(this.BufferSize = bufferSize);
        }

        public IntPtr Pointer { get; set; }
        public int BufferSize { get; set; }


        public string GetString()
        {
            return ((this.Pointer != IntPtr.Zero) ? Marshal.PtrToStringUni(this.Pointer) : null);
        }

        /// <summary>
        /// The old block is freed first, so its contents are discarded rather than copied.
        /// </summary>
        public void Realloc(int bufferSize)
        {
            if (this.Pointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.Pointer);
            }
            this.Pointer = Marshal.AllocCoTaskMem(this.BufferSize = bufferSize);
        }

        public void Dispose()
        {
            if (this.Pointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.Pointer);
            }
        }
    }
}
