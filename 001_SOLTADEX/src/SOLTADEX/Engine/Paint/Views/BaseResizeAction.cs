/*
 * Abstract base for resize actions that holds the ID of the view being stretched, which is
 * serialized, and the view object in Target, which serialization skips and so must be set again.
 */
using System;


namespace SOLTADEX.Engine.Paint.Views
{
    //拉伸操作
    [Serializable]
    public abstract class BaseResizeAction : IResizeAction
    {
        string viewID;
        [NonSerializedAttribute]
        IView target;

        public string ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }

        /// <summary>
        /// 拉伸的目标对象
        /// </summary>
        [MarkerAttributes.CapabilityAttribute]
        public IView Target
        {
            get { return target; }
            set { target = value; }
        }

    }
}
