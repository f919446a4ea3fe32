using core;
using player;

namespace ui.mainMenu
{
    /// <summary>
    /// One step of the setup menu. It reports the chosen value through howToConfirmSetting, or
    /// backs out through howToCancel.
    /// </summary>
    public interface ISetupSubmenu
    {
        /// <summary>
        /// resourcesPath is the step's data under Resources; players are the ones who may choose.
        /// </summary>
        void Initialize(string resourcesPath, Callbacks.VInt howToConfirmSetting, Callbacks.Void howToCancel, params PlayerProfile[] players);

        /// <summary>
        /// Shows the step and takes input.
        /// </summary>
        void Display();

        /// <summary>
        /// Takes input again after a later step was cancelled back to this one.
        /// </summary>
        void Deselect();
    }
}
