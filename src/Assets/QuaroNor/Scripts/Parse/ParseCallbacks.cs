/*
 * Callback signatures for server requests: a response, or a reason and error.
 */
namespace QuaroNor.Parse
{
    public delegate void OnSuccess(string response);
    public delegate void OnError(string reason, string error);
}
