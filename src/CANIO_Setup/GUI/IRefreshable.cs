/*
 * The constraint ties T to the implementing type, so Refresh takes another instance of that same
 * kind.
 */
namespace CANIO_Setup.GUI
{
    interface IRefreshable<T> where T : IRefreshable<T>
    {
        void Refresh(T Refresher);
    }
}
