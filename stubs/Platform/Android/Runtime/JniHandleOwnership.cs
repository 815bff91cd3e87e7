/*
 * Part of the plain Android stand-in (see README): how a wrapper owns the Java object handle it is
 * created from. There are no Java objects here; the handle constructors ignore it.
 */
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}
