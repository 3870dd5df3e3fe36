/*
 * Base for resize actions: it stores the view being resized, the cursor to show while resizing,
 * and a view ID string, each behind a plain get/set property with no checks or side effects.
 */
namespace SOLTADEX.Paint
{
    using SOLTADEX.Passive;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public abstract class BaseResizeAction : IResizeAction
    {
        /// <summary>
        /// Cursor and Target are not serialized, so after binary deserialization only ViewID
        /// survives and the other two read null until they are assigned again.
        /// </summary>
        [NonSerialized]
        private SoltadexCursor _Cursor;
        private string _ViewID;
        [NonSerialized]
        private IView _Target;

        [Annotations.Bindable]
        public SoltadexCursor Cursor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._Cursor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._Cursor = value;
            }
        }

        public string ViewID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._ViewID;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._ViewID = value;
            }
        }

        [Annotations.Bindable]
        public IView Target
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._Target;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._Target = value;
            }
        }
    }
}
