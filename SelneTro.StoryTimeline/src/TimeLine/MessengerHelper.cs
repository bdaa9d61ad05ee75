using System;
using MVVMLight.Messaging;

namespace SelneTro.StoryTimeline.TimeLine
{
    /// <summary>
    /// The timeline's messages, sent and received through the default messenger with the token first.
    /// </summary>
    public static class MessengerHelper
    {
        #region Methods
        /// <summary>
        /// Sends <paramref name="message"/> to the recipients registered for <paramref name="token"/> and its type.
        /// </summary>
        public static void Send<T>(object token, T message)
        {
            Messenger.Default.Send(message, token);
        }

        /// <summary>
        /// Registers <paramref name="action"/> of <paramref name="recipient"/> for the messages of type T sent with <paramref name="token"/>.
        /// </summary>
        public static void Register<T>(object recipient, object token, Action<T> action)
        {
            Messenger.Default.Register(recipient, token, action);
        }
        #endregion
    }
}
