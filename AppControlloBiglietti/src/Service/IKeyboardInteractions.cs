/*
 * Hides the on-screen keyboard through a single void call.
 */
namespace AppControlloBiglietti.Service
{
    public interface IKeyboardInteractions
    {
        void HideKeyboard();
    }
}
