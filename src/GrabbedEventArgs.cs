/*
 * Hands one grabbed frame to event handlers. Clone wraps the frame's own Clone result in a new
 * instance flagged through IsClone, so a handler can tell a copy it kept from the instance raised
 * with the frame.
 */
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
        /// Marks the returned copy, not this instance, as cloned.
        /// </summary>
        public virtual IGrabbedEventArg Clone()
        {
            // The as-cast yields a null GrabResult if the frame's Clone returns another type.
            GrabbedEventArgs copy = new GrabbedEventArgs((grabResult.Clone() as GrabbedRawData));
            copy.isClone = true;
            return copy;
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
