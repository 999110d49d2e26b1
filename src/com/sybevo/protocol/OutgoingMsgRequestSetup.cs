/*
 * Builds the setup request message. Each setter writes its tagged string only when it is non-null
 * and differs from that field's skip value, which is the empty string for most fields.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using System;

    /// <summary>
    ///  MsgRequestSetup adapter class.
    /// </summary>
    public class OutgoingMsgRequestSetup : OutgoingMessage
    {
        private const sbyte T_MIDLETVERSION = 1;
        private const sbyte T_PLATFORM = 2;
        private const sbyte T_PROTOCOL = 3;
        private const sbyte T_BILLINGMODEL = 4;
        private const sbyte T_ORIGIN = 5;
        private const sbyte T_SUBSCRIPTIONTYPE = 6;
        private const sbyte T_SMSWAKEUPTEXT = 7;
        private const sbyte T_NETWORKTYPE = 8;

        public OutgoingMsgRequestSetup(sbyte type)
        : base(type, false)

        {
        }

        public void setMidletversion(string v)
        {
            if (v != null && !v.Equals(""))
            {
                writeString(T_MIDLETVERSION, v);
            }
        }

        public void setPlatform(string v)
        {
            if (v != null && !v.Equals(""))
            {
                writeString(T_PLATFORM, v);
            }
        }

        public void setProtocol(string v)
        {
            // The exact string 2.0.0 is not written, but an empty string is; any other value is
            // sent as is.
            if (v != null && !v.Equals("2.0.0"))
            {
                writeString(T_PROTOCOL, v);
            }
        }

        public void setBillingmodel(string v)
        {
            if (v != null && !v.Equals(""))
            {
                writeString(T_BILLINGMODEL, v);
            }
        }

        public void setOrigin(string v)
        {
            if (v != null && !v.Equals(""))
            {
                writeString(T_ORIGIN, v);
            }
        }

        public void setSubscriptiontype(string v)
        {
            // The string full is skipped the same way, while an empty string is written.
            if (v != null && !v.Equals("full"))
            {
                writeString(T_SUBSCRIPTIONTYPE, v);
            }
        }

        public void setSmswakeuptext(string v)
        {
            // Any non-null text is written, including an empty one.
            if (v != null && !v.Equals(null))
            {
                writeString(T_SMSWAKEUPTEXT, v);
            }
        }

        public void setNetworktype(string v)
        {
            // An empty network type is left out, like most fields here.
            if (v != null && !v.Equals(""))
            {
                writeString(T_NETWORKTYPE, v);
            }
        }
    }
}
