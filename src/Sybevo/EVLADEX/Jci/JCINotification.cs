/*
 * Callback contracts for dialog messages, for errors with a code and text, and for commands read
 * from a data stream.
 */
namespace Sybevo.EVLADEX.Jci
{
    public interface JCIDialogNotification
    {
        void processMessage(int category, int type, string data);
    }

    public interface JCINotification
    {
        void processError(int type, int nError, string message);
        void processCommand(int type, DataInputStream data);
    }
}
