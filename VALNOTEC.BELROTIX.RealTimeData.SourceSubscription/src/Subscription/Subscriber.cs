/*
 * Pairs a socket with an optional session id. Identity comes only from the socket's Id, so two
 * subscribers on the same socket are equal whatever their session ids.
 */
using System;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription
{
    public class Subscriber : IEquatable<Subscriber>
    {
        public Subscriber(Socket item, Guid? sessionId)
        {
            Socket = item;
            SessionId = sessionId;
        }

        public Socket Socket { get; private set; }
        public Guid Id => Socket.Id;
        public Guid? SessionId { get; private set; }

        public override string ToString()
        {
            // A null SessionId prints as the socket id followed by " : " and nothing after it.
            return Socket.Id + " : " + SessionId;
        }

        public override int GetHashCode()
        {
            return Socket.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Subscriber);
        }

        public bool Equals(Subscriber other)
        {
            return other != null && Socket.Id == other.Socket.Id;
        }
    }
}
