/*
 * Declares a text input field: setting and reading its string, hidden and numeric modes,
 * auto-complete and auto-fill by id, word lists, painting with a bottom limit, key and pointer
 * handling, cursor movement by direction and width wrapping.
 */
namespace Sybevo.EVLADEX.GenericReader
{
    public interface InputBox
    {
        void hideString();
        int size();
        void setNumeric();
        void setAutoComplete(int id);
        void setAutoFill(int id);
        int getMaxSize();
        void setString(string s);
        string getString();
        bool tick();
        void done();
        bool clearChar();
        int paint(Sybevo.EVLADEX.Burro.Graphics g, int x, int y, int bottom, bool focused);
        bool keyPressed(int keyCode, int gameAction);
        void setWordList(WordList wl, bool dropdown);
        bool isNative();
        void resize();
        void pointerPressed(int x, int y);
        Sybevo.EVLADEX.Burro.MLink getCursor(int direction);
        void setWidth(int width);
        void wrapString();
        int getWidth();
    }
}
