namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// The native text box: its text is edited in a Burro.InputForm.
    /// </summary>
    public class MTextBox
    {
        public GenericReader _parent;
        private string text = "";

        public MTextBox(GenericReader parent)
        {
            _parent = parent;
        }

        public void setString(string s)
        {
            text = s;
        }

        public string getString()
        {
            return text;
        }
    }
}
