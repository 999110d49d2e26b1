/*
 * Declares a disposable holder of a normal and a selected image, each loaded from a slice of a
 * signed byte array, with size, id and caching queries.
 */
namespace Sybevo.EVLADEX.GenericReader
{
    public interface Image2Pass : System.IDisposable
    {
        void Dispose();
        void swapWith(Image2Pass img);
        Sybevo.EVLADEX.Burro.Image getPic();
        Sybevo.EVLADEX.Burro.Image getSelPic();
        bool isLoaded();
        void loadImage(sbyte[] b, int start, int len);
        void loadSelImage(sbyte[] b, int start, int len);
        int getHeight();
        int getWidth();
        int getId();
        bool alwaysRefresh();
        bool cacheImage();
    }
}
