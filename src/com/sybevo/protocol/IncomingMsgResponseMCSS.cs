/*
 * Parses the MCSS response. A tag loop fills default items, component and page entries, a color
 * table, a total font size, font entries and a string, each only if its tag appears. The four list
 * tags carry a count followed by that many embedded messages, each preceded by its type, which
 * must match the expected kind or the parse stops with an ApplicationException. Each embedded
 * message reads itself from the shared stream, and its length is taken off this message's
 * remaining length so the outer loop ends in the right place.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using System;
    using Sybevo.EVLADEX.Jci;

    /// <summary>
    ///  MsgResponseMCSS parser class.
    /// </summary>
    public class IncomingMsgResponseMCSS : IncomingMessage
    {
        public IncomingMsgResponseMCSS(DataInputStream _in,
                                        int type)
        : base(_in, type, false)

        {
        }

        /// <summary>
        ///  This method is called to read the message data.
        /// </summary>
        public override void read()
        {
            while (_length > 0)
            {
                int t = readType();
                switch (t)
                {
                    case T_DEFAULTS:
                        // A count of 0 gives an empty array, and a repeated tag replaces the
                        // earlier array.
                        int nb_t_defaults = readItemCount("T_DEFAULTS");
                        _defaults = new IncomingMsgMCSSItem[nb_t_defaults];
                        for (int i = 0; i < nb_t_defaults; i++)
                        {
                            int msg_type = readMsgType();
                            // A mismatched type aborts the whole parse, leaving this slot and
                            // every later slot null.
                            if (msg_type != M_MCSSITEM)
                            {
                                throw new System.ApplicationException(
                                    "Invalid embedded type: MCSSITEM  " + msg_type);
                            }

                            _defaults[i] = new IncomingMsgMCSSItem(_in, M_MCSSITEM);
                            // The embedded message reads its own bytes from the shared stream, so
                            // its length is taken off this message's remaining count. Without
                            // this, the outer loop would keep reading tags from bytes that are not
                            // part of this message.
                            _length -= _defaults[i].getLength();
                            _defaults[i].read();
                        }

                        break;

                    case T_COMPS:
                        // Same count check, type check and length bookkeeping as T_DEFAULTS,
                        // applied to component entries.
                        int nb_t_comps = readItemCount("T_COMPS");
                        _comps = new IncomingMsgMCSSComp[nb_t_comps];
                        for (int i = 0; i < nb_t_comps; i++)
                        {
                            int msg_type = readMsgType();
                            if (msg_type != M_MCSSCOMP)
                            {
                                throw new System.ApplicationException(
                                    "Invalid embedded type: MCSSCOMP  " + msg_type);
                            }

                            _comps[i] = new IncomingMsgMCSSComp(_in, M_MCSSCOMP);
                            _length -= _comps[i].getLength();
                            _comps[i].read();
                        }

                        break;

                    case T_PAGES:
                        // Same pattern again for page entries.
                        int nb_t_pages = readItemCount("T_PAGES");
                        _pages = new IncomingMsgMCSSPage[nb_t_pages];
                        for (int i = 0; i < nb_t_pages; i++)
                        {
                            int msg_type = readMsgType();
                            if (msg_type != M_MCSSPAGE)
                            {
                                throw new System.ApplicationException(
                                    "Invalid embedded type: MCSSPAGE  " + msg_type);
                            }

                            _pages[i] = new IncomingMsgMCSSPage(_in, M_MCSSPAGE);
                            _length -= _pages[i].getLength();
                            _pages[i].read();
                        }

                        break;

                    case T_COLORS:
                        // The color table is read as a single int array.
                        _colors = readSIntArray();
                        break;

                    case T_TOTALFONTSIZE:
                        // The total font size is a short and stays 0 if the tag is absent.
                        _totalFontSize = readShort();
                        break;

                    case T_FONTS:
                        // Same pattern for font entries.
                        int nb_t_fonts = readItemCount("T_FONTS");
                        _fonts = new IncomingMsgMCSSFont[nb_t_fonts];
                        for (int i = 0; i < nb_t_fonts; i++)
                        {
                            int msg_type = readMsgType();
                            if (msg_type != M_MCSSFONT)
                            {
                                throw new System.ApplicationException(
                                    "Invalid embedded type: MCSSFONT  " + msg_type);
                            }

                            _fonts[i] = new IncomingMsgMCSSFont(_in, M_MCSSFONT);
                            _length -= _fonts[i].getLength();
                            _fonts[i].read();
                        }

                        break;

                    case T_THREETAP:
                        // The string defaults to empty when the tag is absent.
                        _threeTap = readString();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        private int readItemCount(string name)
        {
            // The count must fit in what remains of this message. 100000 items with 40 bytes left,
            // or any negative count, throws before an array is allocated.
            int nb = readNbItems();
            if (nb < 0 || nb > _length)
            {
                throw new System.ApplicationException(
                    "(" + name + "):Invalid number of items (" + nb + ")");
            }

            return nb;
        }

        public IncomingMsgMCSSItem[] getDefaults()
        {
            return (_defaults);
        }

        public IncomingMsgMCSSComp[] getComps()
        {
            return (_comps);
        }

        public IncomingMsgMCSSPage[] getPages()
        {
            return (_pages);
        }

        public int[] getColors()
        {
            return (_colors);
        }

        public short getTotalfontsize()
        {
            return (_totalFontSize);
        }

        public IncomingMsgMCSSFont[] getFonts()
        {
            return (_fonts);
        }

        public string getThreetap()
        {
            return (_threeTap);
        }

        public string toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("ResponseMCSS:{");
            buff.Append("defaults=");
            buff.Append(_defaults);
            buff.Append(",");
            buff.Append("comps=");
            buff.Append(_comps);
            buff.Append(",");
            buff.Append("pages=");
            buff.Append(_pages);
            buff.Append(",");
            buff.Append("colors=");
            buff.Append(_colors);
            buff.Append(",");
            buff.Append("totalFontSize=");
            buff.Append(_totalFontSize);
            buff.Append(",");
            buff.Append("fonts=");
            buff.Append(_fonts);
            buff.Append(",");
            buff.Append("threeTap=");
            buff.Append(_threeTap);
            buff.Append("} ");
            return buff.ToString();
        }

        #region Fields
        private const sbyte T_DEFAULTS = 1;

        private const sbyte T_COMPS = 2;

        private const sbyte T_PAGES = 3;

        private const sbyte T_COLORS = 4;

        private const sbyte T_TOTALFONTSIZE = 5;

        private const sbyte T_FONTS = 6;

        private const sbyte T_THREETAP = 7;

        private IncomingMsgMCSSItem[] _defaults;

        private IncomingMsgMCSSComp[] _comps;

        private IncomingMsgMCSSPage[] _pages;

        private int[] _colors;

        private short _totalFontSize;

        private IncomingMsgMCSSFont[] _fonts;

        /// <summary>
        /// Only this field has a non-null default. The arrays stay null if their tags are absent,
        /// so callers of the getters must check for null.
        /// </summary>
        private string _threeTap = "";
        #endregion
    }
}
