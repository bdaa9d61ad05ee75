using System;
using System.Collections.Generic;
using System.Linq;

namespace MVVMLight.Messaging
{
    /// <summary>
    /// Hands messages between the parts of the program: a recipient registers an action for a
    /// message type and a token, and every message of that type sent with an equal token runs it,
    /// on the sender's thread.
    /// </summary>
    public class Messenger
    {
        #region Nested
        private class Registration
        {
            public object Recipient;
            public object Token;
            public Type MessageType;
            public Delegate Action;
        }
        #endregion

        #region Fields
        private static readonly Messenger _default = new Messenger();
        private readonly object _lock = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        #endregion

        #region Properties
        /// <summary>
        /// The messenger the whole program shares.
        /// </summary>
        public static Messenger Default => _default;
        #endregion

        #region Register
        /// <summary>
        /// Runs <paramref name="action"/> for each message of type <typeparamref name="TMessage"/> sent
        /// with a token equal to <paramref name="token"/>.
        /// </summary>
        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_lock)
            {
                _registrations.Add(new Registration { Recipient = recipient, Token = token, MessageType = typeof(TMessage), Action = action });
            }
        }
        #endregion

        #region Send
        /// <summary>
        /// Delivers <paramref name="message"/> to the actions registered for its type and an equal token.
        /// </summary>
        public void Send<TMessage>(TMessage message, object token)
        {
            List<Registration> targets;
            lock (_lock)
            {
                targets = _registrations.Where(r => r.MessageType == typeof(TMessage) && Equals(r.Token, token)).ToList();
            }
            foreach (var registration in targets)
            {
                ((Action<TMessage>)registration.Action)(message);
            }
        }
        #endregion

        #region Unregister
        /// <summary>
        /// Removes every registration of <paramref name="recipient"/>.
        /// </summary>
        public void Unregister(object recipient)
        {
            lock (_lock)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient));
            }
        }

        /// <summary>
        /// Removes the registrations of <paramref name="recipient"/> for this message type and token;
        /// with an action given, only those that run it.
        /// </summary>
        public void Unregister<TMessage>(object recipient, object token, Action<TMessage> action = null)
        {
            lock (_lock)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient) && r.MessageType == typeof(TMessage)
                    && Equals(r.Token, token) && (action == null || Equals(r.Action, action)));
            }
        }
        #endregion
    }
}
