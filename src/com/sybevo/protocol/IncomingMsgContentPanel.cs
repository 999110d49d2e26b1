/*
 * Decodes a content-panel message from the input stream as a series of tagged fields, read until
 * the message's remaining length reaches zero. The fields are a background-image flag, a group id,
 * one embedded request for the selectable link and three scrolling values. The getters hand these
 * to the component that draws the panel. Fields that are absent keep their defaults, so the group
 * id stays -1 and the link stays null.
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;
/**
 * Class that represents an embedded message for a content panel.
 **/
namespace com.sybevo.protocol
{
    public class IncomingMsgContentPanel : IncomingMessage
    {
        /// <summary>
        /// Field tags as they appear in the stream; any other tag is skipped.
        /// </summary>
        private const sbyte T_HASBGIMAGE=1,
            T_GROUPID=2,
            T_SELECTABLELINK=3,
            T_SCROLLABLE=4,
            T_SCROLLVIEWHEIGHT=5,
            T_SCROLLTOTALCOMPS=6;

        private bool _hasBGImage;
        private IncomingMsgRequest _selectableLink;
        private bool _scrollable;
        private short _scrollViewHeight;
        private short _scrollTotalComps;
        private sbyte _groupId = -1;

        public IncomingMsgContentPanel(DataInputStream _in, int type):base(_in, type, false){}

        public override void read(){
            int type,nb;
            // Each pass reads one tag and then its value, until _length reaches zero.
            while(_length>0){
                type=readType();

                switch(type){
                    case T_HASBGIMAGE:
                        _hasBGImage=readBool();
                        break;
                    case T_GROUPID:
                        _groupId=readSbyte();
                        break;
                    case T_SELECTABLELINK:
                        // The link must be a list of exactly one embedded message of type
                        // M_REQUEST. Any other count or type throws ApplicationException and ends
                        // the read.
                        nb=readNbItems();
                        if(nb!=1){
                            throw new ApplicationException("(T_SELECTABLELINK):Invalid number of items ("+nb+")");
                        }
                        int t=readMsgType();
                        if(t!=M_REQUEST) {
                            throw new ApplicationException("Invalid embedded type: REQUEST  "+t);
                        }
                        _selectableLink=new IncomingMsgRequest(_in, M_REQUEST);
                        // The nested message reads its bytes from the same stream, so its length
                        // is taken off this message's remaining length before it is read.
                        _length-=_selectableLink.getLength();
                        _selectableLink.read();
                        break;
                    case T_SCROLLABLE:
                        _scrollable=readBool();
                        break;
                    case T_SCROLLVIEWHEIGHT:
                        _scrollViewHeight=readShort();
                        break;
                    case T_SCROLLTOTALCOMPS:
                        _scrollTotalComps=readShort();
                        break;
                    default:
                        // Unknown tags are skipped so that the fields after them are still read.
                        unknownSkip();
                        break;
                }

            }
        }

        public bool getHasbgimage(){
            return _hasBGImage;
        }

        public sbyte getGroupid(){
            return _groupId;
        }

        public IncomingMsgRequest getSelectablelink(){
            return _selectableLink;
        }

        public bool getScrollable(){
            return _scrollable;
        }

        public short getScrollviewheight(){
            return _scrollViewHeight;
        }

        public short getScrolltotalcomps(){
            return _scrollTotalComps;
        }

        /// <summary>
        /// Builds a one-line text of all fields, e.g.
        /// ContentPanel:{hasBGImage=True,groupId=-1,...}. A null link adds nothing after
        /// selectableLink=.
        /// </summary>
        public string toString(){
            StringBuilder sb=new StringBuilder();
            sb.Append("ContentPanel:{");
            sb.Append("hasBGImage=");                       sb.Append(_hasBGImage);                       sb.Append(",");
            sb.Append("groupId=");                          sb.Append(_groupId);                          sb.Append(",");
            sb.Append("selectableLink=");                   sb.Append(_selectableLink);        sb.Append(",");
            sb.Append("scrollable=");                       sb.Append(_scrollable);                       sb.Append(",");
            sb.Append("scrollViewHeight=");                 sb.Append(_scrollViewHeight);                 sb.Append(",");
            sb.Append("scrollTotalComps=");                 sb.Append(_scrollTotalComps);                 sb.Append("} ");                    
            return sb.ToString();
        }
    }
}
