using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The chat of the workspace's current user with the other users logged on to the data
    /// server: who is online, and the messages sent and received.
    /// </summary>
    public sealed class Chat
    {
        private readonly Workspace workspace;
        internal ChatUserList users;

        internal Chat(Workspace workspace)
        {
            this.workspace = workspace;
        }

        public event EventHandler<ChatMessageEventArgs> MessageReceived;

        /// <summary>
        /// The users now online. The session is opened on first use.
        /// </summary>
        public IEnumerable<User> OnlineUsers
        {
            get
            {
                EnsureIsOpen();
                foreach (var id in users.Online)
                {
                    var user = workspace.Users.Find(id);
                    if (user != null)
                        yield return user;
                }
            }
        }

        /// <summary>
        /// Sends a message to one user, or with no recipient to every user in the chat.
        /// </summary>
        public void SendMessage(string message, User to = null)
        {
            EnsureIsOpen();
            workspace.DataManager.SendChatMessage(new ChatMessageData
            {
                FromUserId = workspace.CurrentUser.Id,
                Message = message,
                TimeSent = DateTime.UtcNow,
                ToUserId = to?.Id,
            });
        }

        internal void OnMessageReceived(ChatMessageData data)
        {
            MessageReceived?.Invoke(this, new ChatMessageEventArgs(workspace.Users.Find(data.FromUserId), data.Message, data.TimeSent));
        }

        private void EnsureIsOpen()
        {
            if (users == null)
                users = new ChatUserList(workspace.DataManager.OpenChatSession());
        }

        /// <summary>
        /// The ids of the users online, kept up to date by the data server's notices.
        /// </summary>
        internal sealed class ChatUserList
        {
            private readonly HashSet<EntityId> online;

            internal ChatUserList(DequeBuffer<EntityId> online)
            {
                this.online = new HashSet<EntityId>(online);
            }

            internal IEnumerable<EntityId> Online => online;

            internal void Update(EntityId userId, ChatUserStatus status)
            {
                if (status == ChatUserStatus.Online)
                    online.Add(userId);
                else
                    online.Remove(userId);
            }

            /// <summary>
            /// A user removed from the workspace leaves the chat.
            /// </summary>
            internal void OnUserCollectionChanged(CoreCollectionChangedEventArgs e)
            {
                if (e.Reason == CoreCollectionChangeReason.ItemRemoved && e.Item is User user)
                    online.Remove(user.Id);
            }
        }
    }

    public sealed class ChatMessageEventArgs : EventArgs
    {
        internal ChatMessageEventArgs(User from, string message, DateTime timeSent)
        {
            From = from;
            Message = message;
            TimeSent = timeSent;
        }

        public User From { get; }

        public string Message { get; }

        public DateTime TimeSent { get; }
    }
}
