using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// A user to notify by e-mail and the address line (To, CC or BCC) the user goes on.
    /// </summary>
    public struct EmailTarget
    {
        public EmailTarget(User user, NotificationAddressBarType addressBarType)
        {
            User = user;
            AddressBarType = addressBarType;
        }

        public User User { get; }

        public NotificationAddressBarType AddressBarType { get; }
    }

    /// <summary>
    /// The users to notify of a workflow step. With distinct set, a user listed more than once is
    /// kept only on the first line found for the user.
    /// </summary>
    public sealed class EmailTargetSet : IEnumerable<EmailTarget>
    {
        public static readonly EmailTargetSet Empty = new EmailTargetSet(Enumerable.Empty<EmailTarget>(), false);

        private readonly EmailTarget[] items;

        public EmailTargetSet(IEnumerable<EmailTarget> items, bool distinct)
        {
            this.items = distinct ? items.GroupBy(item => item.User).Select(group => group.First()).ToArray() : items.ToArray();
        }

        public int Count => items.Length;

        public IEnumerator<EmailTarget> GetEnumerator() => ((IEnumerable<EmailTarget>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
