using System;

namespace ThridLibray
{
    public class GrabbedEventArgs : EventArgs, IGrabbedEventArg
    {
        GrabbedRawData grabResult;
        internal GrabbedEventArgs(GrabbedRawData data)
        {
            grabResult = data;
        }

        public virtual IGrabbedRawData GrabResult
        {
            get
            {
                return grabResult;
            }
        }

        /// <summary>
        /// Marks this instance, not the returned copy, as cloned; the copy reports IsClone false.
        /// </summary>
        public virtual IGrabbedEventArg Clone()
        {
            isClone = true;
            return new GrabbedEventArgs((grabResult.Clone() as GrabbedRawData));
        }

        bool isClone = false;
        public virtual bool IsClone
        {
            get
            {
                return isClone;
            }
        }
    }
}
