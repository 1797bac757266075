/*
 * Mutable pair of a meetings token and a numeric user id.
 */
namespace Quabenor.Outlook.AddIn.Authentication
{
    public class MeetingsSession
    {
        public string Token { get; set; }
        public long UserId { get; set; }
    }
}
