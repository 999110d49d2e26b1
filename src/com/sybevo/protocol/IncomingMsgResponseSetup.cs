using System;
using Sybevo.EVLADEX.Jci;
using System.Text;

namespace com.sybevo.protocol
{
    /** The response setup mesage has most of the data that was in the old OmProtocol.
    */
    public class IncomingMsgResponseSetup : IncomingMessage
    {
        private const sbyte T_PAGEID = 1;
        private const sbyte T_CONTENTID = 2;
        private const sbyte T_PAGEPARAMS = 3;
        private const sbyte T_APPVERSION = 4;
        private const sbyte T_LITEFONT = 5;
        private const sbyte T_ANIMLOADING = 6;
        private const sbyte T_TRANSITION = 7;
        private const sbyte T_NEEDHANDSETDATA = 8;
        private const sbyte T_STORAGELOCATION = 9;
        private const sbyte T_MEMCACHESIZE = 10;
        private const sbyte T_BREWSOUNDTYPE = 11;
        private const sbyte T_SPECIALVIDEOPAINT = 12;

        private Int32 _pageId;
        private Int32 _contentId;
        /// <summary>
        /// Text fields start empty, not null, so getters return a string when the server leaves
        /// them out.
        /// </summary>
        private String _pageParams = "";
        private String _appVersion = "";
        private bool _liteFont;
        /// <summary>
        /// Loading animation and transitions default to on; a message must send false to turn them
        /// off.
        /// </summary>
        private bool _animLoading = true;
        private bool _transition = true;
        private bool _needHandsetData;
        private string _storageLocation = "";
        private Int32 _memCacheSize;
        private sbyte _brewSoundType;
        private bool _specialVideoPaint;


        public IncomingMsgResponseSetup(DataInputStream _in, Int32 type)
            : base(_in, type, false)
        {
        }

        public override void read()
        {
            while (_length > 0)
            {

                Int32 type = readType();

                switch (type)
                {
                    case T_PAGEID:
                        _pageId = readInt();
                        break;
                    case T_CONTENTID:
                        // The content id is the only zigzag-signed field here, so it may be
                        // negative; the page id is read unsigned.
                        _contentId = readSInt();
                        break;
                    case T_PAGEPARAMS:
                        _pageParams = readString();
                        break;
                    case T_APPVERSION:
                        _appVersion = readString();
                        break;
                    case T_LITEFONT:
                        _liteFont = readBool();
                        break;
                    case T_ANIMLOADING:
                        _animLoading = readBool();
                        break;
                    case T_TRANSITION:
                        _transition = readBool();
                        break;
                    case T_NEEDHANDSETDATA:
                        _needHandsetData = readBool();
                        break;
                    case T_STORAGELOCATION:
                        _storageLocation = readString();
                        break;
                    case T_MEMCACHESIZE:
                        _memCacheSize = readInt();
                        break;
                    case T_BREWSOUNDTYPE:
                        _brewSoundType = readSbyte();
                        break;
                    case T_SPECIALVIDEOPAINT:
                        _specialVideoPaint = readBool();
                        break;
                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public Int32 getPageid()
        {
            return this._pageId;
        }
        public Int32 getContentid()
        {
            return this._contentId;
        }

        public String getPageparams()
        {
            return this._pageParams;
        }

        public String getAppversion()
        {
            return this._appVersion;
        }

        public Boolean getLitefont()
        {
            return this._liteFont;
        }

        public Boolean getAnimloading()
        {
            return this._animLoading;
        }

        public Boolean getTransition()
        {
            return this._transition;
        }

        public Boolean getNeedhandsetdata()
        {
            return this._needHandsetData;
        }

        public String getStoragelocation()
        {
            return this._storageLocation;
        }

        public Int32 getMemcachesize()
        {
            return this._memCacheSize;
        }

        public sbyte getBrewsoundtype()
        {
            return this._brewSoundType;
        }

        public bool getSpecialvideopaint()
        {
            return this._specialVideoPaint;
        }

        public String toString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("ResponseSetup:{");
            ret.Append("pageId=");
            ret.Append(_pageId);
            ret.Append(",");
            ret.Append("contentId=");
            ret.Append(_contentId);
            ret.Append(",");
            ret.Append("pageParams=");
            ret.Append(_pageParams);
            ret.Append(",");
            ret.Append("appVersion=");
            ret.Append(_appVersion);
            ret.Append(",");
            ret.Append("liteFont=");
            ret.Append(_liteFont);
            ret.Append(",");
            ret.Append("animLoading=");
            ret.Append(_animLoading);
            ret.Append(",");
            ret.Append("transition=");
            ret.Append(_transition);
            ret.Append(",");
            ret.Append("needHandsetData=");
            ret.Append(this._needHandsetData);
            ret.Append(",");
            ret.Append("storageLocation=");
            ret.Append(this._storageLocation);
            ret.Append(",");
            ret.Append("memCacheSize=");
            ret.Append(this._memCacheSize);
            ret.Append(",");
            ret.Append("brewSoundType=");
            ret.Append(this._brewSoundType);
            ret.Append(",");
            ret.Append("specialVideoPaint=");
            ret.Append(this._specialVideoPaint);
            ret.Append("} ");
            return ret.ToString();
        }
    }
}
