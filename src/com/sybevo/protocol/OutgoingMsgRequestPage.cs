/*
 * Builds a page request as tagged fields, with one tag number per setter. Each setter writes its
 * field only for a non-zero or non-empty value, so zero, null and empty values are left out of the
 * message.
 */
using System;
using Sybevo.EVLADEX.Jci;


namespace com.sybevo.protocol {
	public class OutgoingMsgRequestPage : OutgoingMessage {
		private const sbyte T_PAGEID = 1;
        private const sbyte T_CONTENTINT = 2;
		private const sbyte T_PARAMS = 3;
        private const sbyte T_TIMESHOWING = 4;
		private const sbyte T_LINKIDXSELECTED = 5;
		private const sbyte T_SCROLLVAL = 6;
        
        public OutgoingMsgRequestPage(sbyte type) : base(type , false) {
        }

        public void setPageid(int v) {
            if (v != 0) { writeInt(T_PAGEID, v); }
        }

        public void setContentint(int v) {
            // The only field written with writeSInt instead of writeInt.
            if (v != 0) { writeSInt(T_CONTENTINT , v); }
        }

        public void setParams(String v) {
            if (v != null && !v.Equals("")) { writeString(T_PARAMS, v); }
        }
        public void setTimeshowing(int v) {
            if (v != 0) { writeInt(T_TIMESHOWING, v); }
        }

        public void setLinkidxselected(sbyte v) {
            if (v != 0) { writeSbyte(T_LINKIDXSELECTED, v); }
        }

        public void setScrollval(short v) {
            if (v != 0) { writeShort(T_SCROLLVAL, v); }
        }
	}
}
