/*
 * Plain friend record with ids, name, signature and avatar ImageSource; its setters raise no
 * change notifications.
 */
using System.Windows.Media;

namespace VALNOTEC.Core.Models
{
    public class UserFriendsInformation
    {
        public string Conv_Id { get; set; }

        public string Id { get; set; }

        public string UserName { get; set; }

        public ImageSource UserImageSource { get; set; }

        public string UserSignature {get;set;}
    }
}
