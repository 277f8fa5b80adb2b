/*
 * The "How To Play" popup from the main menu: a message box (without the ok/cancel lines)
 * listing the gamepad controls the gameplay screen reads. Any select or cancel closes it.
 */
namespace AvatarRagdollsEngine
{
    /// <summary>
    /// A popup showing the game's goal and controls.
    /// </summary>
    class InstructionsBoxScreen : MessageBoxScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public InstructionsBoxScreen()
            : base("HOW TO PLAY\n\n" +
                   "Climb the crates to escape the rising water!\n\n" +
                   "Left stick: move\n" +
                   "Hold A: aim and charge a jump; release A to jump toward the left stick\n" +
                   "B: bomb - throws you up and pushes nearby crates (recharges in 5 s)\n" +
                   "Right stick: spin\n" +
                   "Triggers: zoom\n" +
                   "Start / Back: pause", false)
        {
        }
    }
}
