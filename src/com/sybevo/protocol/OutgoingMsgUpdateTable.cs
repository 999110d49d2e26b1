namespace com.sybevo.protocol
{
    /// <summary>
    /// The table's size, embedded in a RequestUpdate when a table asks to be refreshed.
    /// </summary>
    public class OutgoingMsgUpdateTable : OutgoingMessage
    {
        private const sbyte T_NUMOFROWS = 1;
        private const sbyte T_NUMOFCOLS = 2;

        public OutgoingMsgUpdateTable(sbyte type) : base(type, false) { }

        public void setNumofrows(sbyte v)
        {
            writeSbyte(T_NUMOFROWS, v);
        }

        public void setNumofcols(sbyte v)
        {
            writeSbyte(T_NUMOFCOLS, v);
        }
    }
}
