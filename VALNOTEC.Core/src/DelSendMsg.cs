/*
 * Delegate for handlers that take one string, json_msg_array, and return nothing.
 */
namespace VALNOTEC
{
    public delegate void DelSendMsg(string json_msg_array);
}
