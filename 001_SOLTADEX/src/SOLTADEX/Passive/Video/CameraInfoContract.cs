/*
 * Holds a video frame size, an output flag and a machine type as three plain read-write
 * properties, with no checks or logic of its own.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
namespace SOLTADEX.Passive.Video {
    public class CameraInfoContract {
        private Size videoSize;
        private bool output;
        private MachineType machineType;
        /// <summary>
        /// NoInlining makes the JIT keep each getter and setter a real method call instead of
        /// inlining the field access.
        /// </summary>
        public Size VideoSize { [MethodImpl(MethodImplOptions.NoInlining)] get {return videoSize;} [MethodImpl(MethodImplOptions.NoInlining)]set{videoSize=value;} }
        public bool Output { [MethodImpl(MethodImplOptions.NoInlining)] get {return output;} [MethodImpl(MethodImplOptions.NoInlining)]set{output=value;} }
        public MachineType MachineType { [MethodImpl(MethodImplOptions.NoInlining)] get {return machineType;} [MethodImpl(MethodImplOptions.NoInlining)]set{machineType=value;} }
    }
}
