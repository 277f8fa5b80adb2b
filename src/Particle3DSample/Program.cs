/*
 * Entry point that creates the particle sample game, runs its loop, and disposes the game when Run
 * returns.
 */
namespace Particle3DSample
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            using (AvatarRagdollsEngine.GameStateManagementGame game = new AvatarRagdollsEngine.GameStateManagementGame())
            {
                game.Run();
            }
        }
    }
}
