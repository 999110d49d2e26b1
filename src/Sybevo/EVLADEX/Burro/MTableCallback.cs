/*
 * Callback that paints one table cell at x, y with an alignment.
 */
namespace Sybevo.EVLADEX.Burro
{
    internal interface MTableCallback
    {
        int paint(Graphics g, int x, int y, int row, int col, int align);
    }
}
