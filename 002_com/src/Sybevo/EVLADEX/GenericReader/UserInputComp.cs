using System;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// A text field of a form.
    /// </summary>
    public class UserInputComp : Component
    {
        public UserInputComp(IncomingMsgComponent comp) : base(comp)
        {
        }

        public override Request keyPressed(Int32 gameAction, Int32 key)
        {
            return null;
        }

        /// <summary>
        /// Deletes the last character; false when there was none, so back may leave the page.
        /// </summary>
        public bool clearChar()
        {
            return false;
        }
    }
}
