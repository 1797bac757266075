/*
 * Marks whether a dumped HTTP message is a request (0) or a response (1).
 */
#region

using System.Net.Http;

#endregion

namespace Quabenor.Outlook.AddIn.Util
{
	internal enum DumpType
	{
		Request = 0,
		Response = 1
	} ;
}
