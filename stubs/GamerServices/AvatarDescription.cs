/*
 * Stand-in for the console's AvatarDescription: what an avatar looks like. Here that is only a
 * colour. Asking for a gamer's avatar completes later, on the game thread, in the next
 * GamerServicesComponent.Update, never inside the Begin call.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Describes an avatar; the stand-in keeps only its colour.
    /// </summary>
    public class AvatarDescription
    {
        #region Fields

        static readonly Random random = new Random();
        static readonly List<AvatarRequest> pendingRequests = new List<AvatarRequest>();

        #endregion

        #region Initialization

        internal AvatarDescription(Color color)
        {
            Color = color;
        }

        /// <summary>
        /// Makes a description with a random colour.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(new Color(random.Next(256), random.Next(256), random.Next(256)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The colour the placeholder avatar is drawn in.
        /// </summary>
        internal Color Color { get; private set; }

        /// <summary>
        /// Whether the description can be drawn (always).
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        #endregion

        #region Asynchronous Request

        /// <summary>
        /// Starts asking for a gamer's avatar (the colour of the gamer's picture). The request
        /// completes in the next GamerServicesComponent.Update, which then calls the callback.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            AvatarRequest request = new AvatarRequest(new AvatarDescription(gamer.PictureColor), callback, state);
            pendingRequests.Add(request);
            return request;
        }

        /// <summary>
        /// Gets the description a finished request found.
        /// </summary>
        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((AvatarRequest)result).Description;
        }

        /// <summary>
        /// Completes the requests made so far, one at a time: each is marked completed and then
        /// its callback is called.
        /// </summary>
        internal static void CompletePendingRequests()
        {
            AvatarRequest[] requests = pendingRequests.ToArray();
            pendingRequests.Clear();

            foreach (AvatarRequest request in requests)
            {
                request.IsCompleted = true;
                if (request.Callback != null)
                    request.Callback(request);
            }
        }


        /// <summary>
        /// One pending avatar request.
        /// </summary>
        class AvatarRequest : IAsyncResult
        {
            public AvatarRequest(AvatarDescription description, AsyncCallback callback, object state)
            {
                Description = description;
                Callback = callback;
                AsyncState = state;
            }

            public AvatarDescription Description { get; private set; }
            public AsyncCallback Callback { get; private set; }
            public object AsyncState { get; private set; }
            public bool IsCompleted { get; set; }
            public bool CompletedSynchronously
            {
                get { return false; }
            }

            /// <summary>
            /// Not offered: requests finish on the game thread, so nobody waits on them.
            /// </summary>
            public WaitHandle AsyncWaitHandle
            {
                get { throw new NotSupportedException(); }
            }
        }

        #endregion
    }
}
