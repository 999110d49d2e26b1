/*
 * Parses a sound component message. The read method loops over tagged fields until _length is used
 * up, storing the source string, the config byte and the loop count, and skipping unknown tags.
 * Getters expose the fields, and toString renders them as text.
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol{
    public class IncomingMsgSoundComp : IncomingMessage
    {

        private const SByte T_SOURCE = 1;
        private const SByte T_CONFIG = 2;
        private const SByte T_LOOPS = 3;

        private String _source;

        /// <summary>
        /// Config is 1 unless a config tag is read; loops stays 0 without its tag.
        /// </summary>
        private SByte _config = 1;

        private SByte _loops;

        public IncomingMsgSoundComp(DataInputStream _in, Int32 type)
            : base(_in, type, false){

        }

        public override void read()
        {
            while (_length > 0)
            {
                Int32 t = readType();
                // A repeated tag overwrites the value read before it.
                switch (t)
                {
                    case T_SOURCE:
                        _source = readString();
                        break;

                    case T_CONFIG:
                        _config = readSbyte();
                        break;

                    case T_LOOPS:
                        _loops = readSbyte();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public String getSource()
        {
            return _source;
        }

        public SByte getConfig()
        {
            return _config;
        }

        public SByte getLoops()
        {
            return _loops;
        }

        /// <summary>
        /// Declared with new, so it hides any base toString rather than overriding it.
        /// </summary>
        public new String toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SoundComp:{");
            sb.Append("source=");
            sb.Append(_source);
            sb.Append(",");
            sb.Append("config=");
            sb.Append(_config);
            sb.Append(",");
            sb.Append("loops=");
            sb.Append(_loops);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
