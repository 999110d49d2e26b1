/*
 * Parses an error response by reading tagged fields until the message length is used up. Tag 1
 * holds the error text, and any other tag is skipped. Without tag 1 the text stays empty.
 */
using System;
using System.Text;


using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol {
    public class IncomingMsgResponseError : IncomingMessage {
		private const sbyte T_ERRORMSG = 1;
		private string _errorMsg = "";

		public IncomingMsgResponseError(DataInputStream _in , int type) : base(_in , type , false) {}

		public override void read() {
			while (_length > 0) {
				int t = readType();
				switch (t) {
					case T_ERRORMSG:
						_errorMsg = readString();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}

		public string getErrormsg() {
			return _errorMsg;
		}

		public String toString() {
			StringBuilder buf = new StringBuilder();
			buf.Append("ResponseError:{");
			buf.Append("errorMsg=");
			buf.Append(_errorMsg);
			buf.Append("} ");
			return buf.ToString();
		}
    }
}
