/*
 * Mutable holder for a user name, full name and token.
 */
namespace Quabenor.Outlook.AddIn.Authentication
{
    public class WardenAuth
    {
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Token { get; set; }
    }
}
