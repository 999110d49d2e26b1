using System;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// Takes a picture with the phone's camera and sends it to the server.
    /// </summary>
    public class CameraComp : Component
    {
        public CameraComp(IncomingMsgComponent comp) : base(comp)
        {
        }

        public override Request keyPressed(Int32 gameAction, Int32 key)
        {
            return null;
        }
    }
}
