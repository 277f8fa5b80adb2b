/*
 * Stand-in for the console's avatar animation types: AvatarAnimation (71 bones, all at rest: the
 * placeholder avatar has no moves), its preset, the expression with mouth and eyes, and the bones
 * the game turns.
 */
#region Using Statements
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Built-in animations.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Stand0,
    }


    /// <summary>
    /// Mouth shapes.
    /// </summary>
    public enum AvatarMouth
    {
        Neutral,
        Happy,
    }


    /// <summary>
    /// Eye shapes.
    /// </summary>
    public enum AvatarEye
    {
        Neutral,
        Happy,
    }


    /// <summary>
    /// An avatar's face.
    /// </summary>
    public struct AvatarExpression
    {
        public AvatarMouth Mouth { get; set; }
        public AvatarEye LeftEye { get; set; }
        public AvatarEye RightEye { get; set; }
    }


    /// <summary>
    /// The avatar bones the game turns, as indices into the 71 bone transforms.
    /// </summary>
    public enum AvatarBone
    {
        Root = 0,
        LegLeft = 2,
        LegRight = 3,
        KneeLeft = 6,
        KneeRight = 8,
        Head = 19,
        ArmUpperLeft = 20,
        ArmUpperRight = 22,
        ElbowLeft = 25,
        ElbowRight = 28,
        HandLeft = 31,
        HandRight = 33,
    }


    /// <summary>
    /// An avatar animation. The stand-in holds every bone at rest.
    /// </summary>
    public class AvatarAnimation
    {
        readonly ReadOnlyCollection<Matrix> boneTransforms =
            Enumerable.Repeat(Matrix.Identity, 71).ToList().AsReadOnly();

        /// <summary>
        /// Creates the animation of a preset.
        /// </summary>
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        /// <summary>
        /// The 71 bone transforms of the current frame.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// Advances the animation (nothing moves).
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }
}
