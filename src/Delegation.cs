/*
 * Decides whether the calendar shown in Outlook's active explorer belongs to someone other than
 * the signed-in user and, if so, returns that owner's SMTP address. IsSharedCalendar decodes the
 * folder's hex store ID with HexToString and pulls an email-shaped owner account from it with
 * GetAccount. It then resolves both the owner and the current user to primary SMTP addresses
 * through GetEmail. Each helper reports failure as an empty string, which the caller turns into a
 * logged false result.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// This class provides helper functions for the calendar delegation checks used during the meeting creation process.
    /// </summary> 
    internal static class Delegation
    {
        /// <summary>
        /// Finds the first email-shaped token: one to 64 word, hyphen, dot or plus characters, then
        /// "@", then a domain holding at least one dot. The lookarounds require a non-matching
        /// character or the start or end of the text on each side.
        /// </summary>
        private static Regex regex = new Regex(@"(?<=[^\w-.+]|^)([\w-.+]){1,64}@[\w-+]+?\.[\w-.+]+(?=[^\w-.+]|$)");

        /// <summary>
        /// Get calendar delegation status for the currently active view/folder.
        /// </summary> 
        /// <param name="host">Email of the calendar owner when the calendar is shared.</param>
        public static bool IsSharedCalendar(out string host)
        {
            // The out parameter is assigned before any return, so every false path, including the
            // catch, leaves host empty.
            host = String.Empty;

            // Any COM or casting exception in this chain is logged by the catch and ends as false.
            try
            {
                // calendar view is required to get the host email reliably
                if (((View)Globals.ThisAddIn.Application.ActiveExplorer().CurrentView).ViewType != OlViewType.olCalendarView)
                {
                    ThisAddIn.Log.Debug("<Delegation> calendar view required to get the delegate email");
                    return false;
                }

                MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (folder == null)
                {
                    ThisAddIn.Log.Warn("<Delegation> failed to get calendar folder");
                    return false;
                }

                // The store ID is a hex string; decoding it exposes readable ASCII text, and the
                // owner's address is searched for in that text.
                string hexStoreID = HexToString(folder.StoreID);
                if (String.IsNullOrEmpty(hexStoreID))
                {
                    ThisAddIn.Log.Warn("<Delegation> failed to get and parse calendar folder store ID");
                    return false;
                }

                ThisAddIn.Log.Debug($"<Delegation> current folder \"{folder.Name}\" store ID \"{folder.StoreID}\"");

                string owner = GetAccount(hexStoreID);
                if (String.IsNullOrEmpty(owner))
                {
                    ThisAddIn.Log.Warn("<Delegation> failed to get calendar owner account");
                    return false;
                }

                ThisAddIn.Log.Debug($"<Delegation> calendar owner account \"{owner}\"");

                // The current user's address is taken as it is: an Exchange mailbox's is a directory
                // path with no "@" for the regex to find, and GetEmail resolves either form.
                string user = Globals.ThisAddIn.Application.Session.CurrentUser.AddressEntry.Address;
                if (String.IsNullOrEmpty(user))
                {
                    ThisAddIn.Log.Warn("<Delegation> failed to get current user account");
                    return false;
                }

                ThisAddIn.Log.Debug($"<Delegation> current user account \"{user}\"");

                string ownerEmail = GetEmail(owner);
                if (String.IsNullOrEmpty(ownerEmail))
                {
                    ThisAddIn.Log.Warn($"<Delegation> failed to get Exchange account email for {owner}");
                    return false;
                }

                ThisAddIn.Log.Debug($"<Delegation> calendar owner email \"{ownerEmail}\"");

                string userEmail = GetEmail(user);
                if (String.IsNullOrEmpty(userEmail))
                {
                    ThisAddIn.Log.Warn($"<Delegation> failed to get Exchange account email for {user}");
                    return false;
                }

                ThisAddIn.Log.Debug($"<Delegation> current user email \"{userEmail}\"");

                // Matching addresses mean the user is viewing their own calendar, so it is not
                // treated as shared. The comparison ignores case.
                if (userEmail.Equals(ownerEmail, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }

                host = ownerEmail;

                ThisAddIn.Log.Debug($"<Delegation> return host email \"{host}\"");

                return true;
            }
            catch (Exception ex)
            {
                ThisAddIn.Log.Warn($"<Delegation> get delegate email exception: {ex}");
            }
            return false;
        }

        private static string GetAccount(string data)
        {
            try
            {
                int start = data.LastIndexOf("=", StringComparison.OrdinalIgnoreCase) + 1;
                int end = data.Length - start - 4;
                if (data.Length <= end)
                {
                    ThisAddIn.Log.Warn("<Delegation> failed to parse account name from calendar folder store ID");
                    return String.Empty;
                }

                // Searches the whole decoded ID, not just the text after the last "="; when
                // nothing matches, Value is empty and the caller reports a failure.
                return regex.Match(data).Value;
            }
            catch (Exception ex)
            {
                ThisAddIn.Log.Warn($"<Delegation> failed to get account from {data} - {ex}");
            }

            return String.Empty;
        }

        private static string GetEmail(string account)
        {
            string value = String.Empty;

            try
            {
                // A raw address or a directory path can both be resolved here; non-Exchange
                // entries yield no ExchangeUser and so an empty result.
                Recipient user = Globals.ThisAddIn.Application.GetNamespace("MAPI").CreateRecipient(account);
                ExchangeUser exu = user.AddressEntry.GetExchangeUser();
                if (exu != null)
                {
                    value = exu.PrimarySmtpAddress;
                    // Only the ExchangeUser object is released here; the Recipient and
                    // AddressEntry are not released explicitly.
                    Marshal.ReleaseComObject(exu);
                }
            }
            catch (Exception ex)
            {
                ThisAddIn.Log.Warn($"<Delegation> failed to get smtp address for {account} - {ex}");
                return String.Empty;
            }

            return value;
        }

        private static string HexToString(string value)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Reads two hex digits per byte, so "41004200" decodes to "AB". An odd-length
                // input makes Substring throw, and invalid digits make Parse throw. Either way the
                // catch returns an empty string.
                for (int i = 0; i < value.Length; i += 2)
                {
                    int v = int.Parse(value.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);

                    // Keeps only bytes 1 to 127, dropping NUL padding and non-ASCII bytes so the
                    // result is plain text for the regex.
                    if (v > 0 && v <= 127)
                    {
                        sb.Append(Convert.ToChar(v));
                    }
                }

                return sb.ToString().Trim();
            }
            catch (Exception ex)
            {
                ThisAddIn.Log.Error($"<Delegation> HexToString exception {ex}");
            }

            return String.Empty;
        }
    }
}
