/*
 * Extension methods that end a StringBuilder message with a line break and a fixed contact
 * instruction, returning the same builder so calls can be chained.
 */
using System.Text;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
  internal static class Extensions
  {
    #region Internal Methods
    internal static StringBuilder AppendCallAdministrator(this StringBuilder message)
    {
      return message.AppendLine("").Append("Please contact your system administrator.");
    }

    internal static StringBuilder AppendCallSupport(this StringBuilder message)
    {
      return message.AppendLine("").Append("Please contact VALNOTEC support.");
    }
    #endregion
  }
}
